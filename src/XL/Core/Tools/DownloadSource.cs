/*
 * Chooses the official download hosts or one of two mirrors.
 */
namespace XL.Core.Tools
{
    public enum DownloadSource
    {
        Mojang,
        BMCPAPI,
        Mcbbs
    }
}
