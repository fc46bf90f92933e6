/*
 * Holds the player's identity and tokens, plus the login mode that UserArguments uses to decide
 * how Name, UUID and AccessToken are filled.
 */
namespace XL.Core
{
    public class Player
    {
        public string Name { get; set; }
        public string UUID { get; set; }
        public string AccessToken { get; set; }
        public string ClientToken { get; set; }
        public Authentication Mode { get; set; }
        public string Password { get; set; }
        public string LoginName { get; set; }

        public enum Authentication
        {
            Authenticate,
            Validate,
            Offline
        }
    }
}
