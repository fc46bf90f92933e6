/*
 * Holds one library entry as parsed by Libraries.Get: path parts, download URL, expected size,
 * native flags.
 */
namespace XL.Core.LaunchCore
{
    public class Library
    {
        public string Path { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        public string Version { get; set; }
        public int Size { get; set; }
        public bool IsNatives { get; set; }
        public string OperatingSystem { get; set; }
    }
}
