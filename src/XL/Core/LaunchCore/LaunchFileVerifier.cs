/*
 * Works out which game files are missing or have the wrong size and returns them as DownloadFile
 * entries with a name, local path and URL; nothing is downloaded here. It checks the client jar
 * against the size in Launcher.JsonInfo.Downloads, optionally every asset object in the version's
 * asset index, and then each library left after Repeat, which also shrinks the list passed in. For
 * a mirror source, official URL prefixes are rewritten onto the mirror's base. Missing folders for
 * assets and libraries are created along the way.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.IO;
using XL.Core.Tools;

namespace XL.Core.LaunchCore
{
    public class LaunchFileVerifier
    {
        /// <summary>
        /// 默认Mojang源
        /// </summary>
        /// <returns></returns>
        public List<DownloadFile> Verifier() => Verifier(DownloadSource.Mojang);

        /// <summary>
        /// 自定义源
        /// </summary>
        /// <param name="downloadSource"></param>
        /// <returns></returns>
        public List<DownloadFile> Verifier(DownloadSource downloadSource) => Verifier(downloadSource, Libraries.Get());

        /// <summary>
        /// 自定义源
        /// </summary>
        /// <param name="downloadSource"></param>
        /// <param name="libraries"></param>
        /// <returns></returns>
        public List<DownloadFile> Verifier(DownloadSource downloadSource, List<Library> libraries)
        {
            List<Library> uniqueLibraries = LaunchArguments.Repeat(libraries);
            List<DownloadFile> Files = new List<DownloadFile>();

            // api is the mirror base that every rewrite below uses; for the official source no
            // rewrite runs.
            string api = "";
            if (downloadSource == DownloadSource.BMCPAPI) api = "https://bmclapi2.bangbang93.com/";
            else if (downloadSource == DownloadSource.Mcbbs) api = "https://download.mcbbs.net/";

            // The two branches differ only in which version name forms the jar path, matching the
            // jar that ToArguments puts on the classpath.
            if (Launcher.JsonInfo.InheritsFrom)
            {
                //验证主Json
                string JarPath = Launcher.LaunchInfo.Game.GamePath + string.Format("\\versions\\{0}\\{1}.jar", Launcher.JsonInfo.Id, Launcher.JsonInfo.Id);
                DownloadFile clientJar = new DownloadFile();
                clientJar.Name = Launcher.JsonInfo.Id + ".jar";
                clientJar.Path = JarPath;
                clientJar.Url = Launcher.JsonInfo.Downloads["url"].ToString();
                if (downloadSource != DownloadSource.Mojang) clientJar.Url = clientJar.Url.Replace("https://launcher.mojang.com/", api);
                if (File.Exists(JarPath))
                {
                    // A present jar is queued only when its length differs from the recorded size;
                    // no hash is compared, so a jar of the right size counts as good.
                    if (!(new FileInfo(JarPath).Length == (int)Launcher.JsonInfo.Downloads["size"])) Files.Add(clientJar);
                }
                else Files.Add(clientJar);
            }
            else
            {
                //验证主Json
                string JarPath = Launcher.LaunchInfo.Game.GamePath + string.Format("\\versions\\{0}\\{1}.jar", Launcher.LaunchInfo.Game.Selected_Version, Launcher.LaunchInfo.Game.Selected_Version);
                DownloadFile clientJar = new DownloadFile();
                clientJar.Name = Launcher.JsonInfo.Id + ".jar";
                clientJar.Path = JarPath;
                clientJar.Url = Launcher.JsonInfo.Downloads["url"].ToString();
                if (downloadSource != DownloadSource.Mojang) clientJar.Url = clientJar.Url.Replace("https://launcher.mojang.com/", api);
                if (File.Exists(JarPath))
                {
                    if (!(new FileInfo(JarPath).Length == (int)Launcher.JsonInfo.Downloads["size"])) Files.Add(clientJar);
                }
                else Files.Add(clientJar);
            }
            // Assets are checked only when ComplementaryResources is set, and the index file named
            // by JsonInfo.Assets must already be on disk.
            if (Launcher.LaunchInfo.Game.ComplementaryResources)
            {
                //验证资源
                string indexPath = Launcher.LaunchInfo.Game.GamePath + string.Format("\\assets\\indexes\\{0}.json", Launcher.JsonInfo.Assets);
                var objects = JObject.Parse(File.ReadAllText(indexPath))["objects"];

                foreach (JToken token in objects)
                {
                    // Each entry under objects is a property keyed by the asset name, whose value
                    // carries the hash; the name itself is not used.
                    JProperty property = (JProperty)token;
                    var asset = JObject.Parse(property.Value.ToString());
                    var hash = asset["hash"].ToString();
                    // Objects live in a folder named by the first two hex characters of their
                    // hash; for example, hash ab12cd goes to objects\ab\ab12cd.
                    if (!Directory.Exists(Launcher.LaunchInfo.Game.GamePath + "\\assets\\objects\\" + hash.Substring(0, 2))) Directory.CreateDirectory(Launcher.LaunchInfo.Game.GamePath + "\\assets\\objects\\" + hash.Substring(0, 2));
                    string ResourceUrl = string.Format(@"http://resources.download.minecraft.net/{0}/{1}", hash.Substring(0, 2), hash);
                    if (downloadSource != DownloadSource.Mojang) ResourceUrl = ResourceUrl.Replace("http://resources.download.minecraft.net/", api + "assets/");
                    string ResourcesPath = Launcher.LaunchInfo.Game.GamePath + "\\assets\\objects\\" + hash.Substring(0, 2) + "\\" + hash;
                    // Assets are queued only when absent; an existing object is neither
                    // size-checked nor hash-checked.
                    if (!File.Exists(ResourcesPath))
                    {
                        DownloadFile DownloadFile = new DownloadFile();
                        DownloadFile.Name = hash;
                        DownloadFile.Path = ResourcesPath;
                        DownloadFile.Url = ResourceUrl;
                        Files.Add(DownloadFile);
                    }
                }
            }

            //验证依赖
            foreach (Library library in uniqueLibraries)
            {
                string LibraryPath;
                if (!library.IsNatives) LibraryPath = Launcher.LaunchInfo.Game.GamePath + string.Format("\\libraries\\{0}\\{1}\\{2}\\{3}-{4}.jar", library.Path, library.Name, library.Version, library.Name, library.Version);
                else
                {
                    if (library.OperatingSystem != null) LibraryPath = Launcher.LaunchInfo.Game.GamePath + string.Format("\\libraries\\{0}\\{1}\\{2}\\{3}-{4}-natives-windows-{5}.jar", library.Path, library.Name, library.Version, library.Name, library.Version, library.OperatingSystem);
                    else LibraryPath = Launcher.LaunchInfo.Game.GamePath + string.Format("\\libraries\\{0}\\{1}\\{2}\\{3}-{4}-natives-windows.jar", library.Path, library.Name, library.Version, library.Name, library.Version);
                }
                // The library folder is ensured for every library, whether the file exists or not.
                if (!Directory.Exists(Launcher.LaunchInfo.Game.GamePath + string.Format("\\libraries\\{0}\\{1}\\{2}\\", library.Path, library.Name, library.Version))) Directory.CreateDirectory(Launcher.LaunchInfo.Game.GamePath + string.Format("\\libraries\\{0}\\{1}\\{2}\\", library.Path, library.Name, library.Version));
                if (File.Exists(LibraryPath))
                {
                    // A Size of 0 means Libraries found no size, so an existing file is accepted
                    // without a check.
                    if (library.Size != 0)
                    {
                        if (new FileInfo(LibraryPath).Length != library.Size)
                        {
                            DownloadFile DownloadFile = new DownloadFile();
                            DownloadFile.Path = LibraryPath;
                            DownloadFile.Url = library.Url;
                            if (downloadSource != DownloadSource.Mojang) DownloadFile.Url = ApiReplace(DownloadFile.Url, api);
                            if (library.Version != null) DownloadFile.Name = Path.GetFileName(LibraryPath);
                            else DownloadFile.Name = Path.GetFileName(LibraryPath);
                            Files.Add(DownloadFile);
                        }
                    }
                }
                else
                {
                    DownloadFile DownloadFile = new DownloadFile();
                    DownloadFile.Path = LibraryPath;
                    DownloadFile.Url = library.Url;
                    if (downloadSource != DownloadSource.Mojang)
                    {
                        // If the replace fails, for example on a null Url, the catch leaves Url as
                        // it was.
                        try
                        {
                            DownloadFile.Url = ApiReplace(DownloadFile.Url, api);
                        }
                        catch
                        {

                        }
                    }
                    // Missing libraries are named Name-Version.jar, while wrong-sized ones take
                    // the file name from the path on disk.
                    if (library.Version != null) DownloadFile.Name = string.Format("{0}-{1}.jar", library.Name, library.Version);
                    else DownloadFile.Name = string.Format("{0}.jar", library.Name);

                    Files.Add(DownloadFile);
                }
            }
            return Files;
        }

        /// <summary>
        /// URL检测替换
        /// </summary>
        /// <param name="Url"></param>
        /// <param name="Api"></param>
        /// <returns></returns>
        private static string ApiReplace(string Url, string Api)
        {
            // Maps each official library and loader host onto a path under the mirror: maven hosts
            // go to maven/ and the metadata host to fabric-meta/. A URL that matches none is
            // returned unchanged.
            return Url.Replace("https://libraries.minecraft.net/", Api + "maven/")
                .Replace("https://files.minecraftforge.net/maven/", Api + "maven/")
                .Replace("http://files.minecraftforge.net/maven/", Api + "maven/")
                .Replace("https://meta.fabricmc.net/", Api + "fabric-meta/")
                .Replace("https://maven.fabricmc.net/", Api + "maven/")
                ;
        }
    }
}
