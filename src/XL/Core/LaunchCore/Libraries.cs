/*
 * Turns the libraries array in Launcher.JsonInfo into Library records for the classpath builder
 * and the file verifier. Each entry's group:name:version coordinate is split. An entry with
 * natives is kept only when they mention a Windows classifier, and then it takes that classifier's
 * URL and size. Other entries take the artifact download. Missing URL or size fields are
 * tolerated: natives keep the defaults, and other entries get a null URL and size 0.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace XL.Core.LaunchCore
{
    public class Libraries
    {
        /// <summary>
        /// 获得当前版本应加载的Json
        /// </summary>
        /// <returns></returns>
        public static List<Library> Get() => Get(Launcher.LaunchInfo.Game.GamePath + "\\versions\\" + Launcher.LaunchInfo.Game.Selected_Version + "\\" + Launcher.LaunchInfo.Game.Selected_Version + ".json");
        
        /// <summary>
        /// 获得ToArguments中的Libraries参数
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public static List<Library> Get(string json)
        {
            List<Library> plist = new List<Library>();
            foreach (var token in Launcher.JsonInfo.Libraries)
            {
                var libraryJson = (JObject)token;
                Library library = new Library();
                // For example, "org.lwjgl:lwjgl:3.2.2" gives Path org\lwjgl, Name lwjgl and
                // Version 3.2.2. A coordinate with no third part falls back to 1.0.0 through the
                // catch.
                var set = libraryJson["name"].ToString().Split(':');
                library.Path = set[0].Replace(".", @"\");
                library.Name = set[1];
                try
                {
                    library.Version = set[2];
                }
                catch
                {
                    library.Version = "1.0.0";
                }
                if (libraryJson.ContainsKey("natives"))
                {
                    // The natives object is searched as text for "windows"; entries without it are
                    // dropped by the continue at the end of this block.
                    if (libraryJson["natives"].ToString().Contains("windows"))
                    {
                        // A classifier containing -${arch} picks natives-windows-64 or
                        // natives-windows-32 by OS bitness and records the bitness in
                        // OperatingSystem for the file name.
                        if (libraryJson["natives"]["windows"].ToString().Contains("-${arch}"))
                        {
                            string arch;
                            if (Environment.Is64BitOperatingSystem) arch = "64";
                            else arch = "32";

                            try
                            {
                                library.Url = (string)libraryJson["downloads"]["classifiers"]["natives-windows-" + arch]["url"];
                            }
                            catch
                            {
                            }

                            try
                            {
                                library.Size = (int)libraryJson["downloads"]["classifiers"]["natives-windows-" + arch]["size"];
                            }
                            catch
                            {
                            }

                            library.OperatingSystem = arch;

                            library.IsNatives = true;
                            plist.Add(library);
                            continue;
                        }
                        else
                        {
                            try
                            {
                                library.Url = (string)libraryJson["downloads"]["classifiers"]["natives-windows"]["url"];
                            }
                            catch
                            {
                            }

                            try
                            {
                                library.Size = (int)libraryJson["downloads"]["classifiers"]["natives-windows"]["size"];
                            }
                            catch
                            {
                            }
                        }
                        
                        library.IsNatives = true;
                        plist.Add(library);
                        continue;
                    }
                    continue;
                }
                // For an ordinary artifact, a missing URL or size becomes null or 0, and the
                // verifier reads 0 as an unknown size.
                library.IsNatives = false;
                try
                {
                    library.Url = (string)libraryJson["downloads"]["artifact"]["url"];
                }
                catch
                {
                    library.Url = null;
                }
                try
                {
                    library.Size = (int)libraryJson["downloads"]["artifact"]["size"];
                }
                catch
                {
                    library.Size = 0;
                }
                plist.Add(library);
            }
            return plist;
        }
    }
}
