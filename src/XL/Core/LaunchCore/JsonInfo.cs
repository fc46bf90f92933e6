/*
 * Reads a version JSON file into the properties below: id, type, assets, main class, a library
 * array, the client download, the asset index and two argument strings. When the file has
 * inheritsFrom, it is merged with the parent JSON under Launcher.LaunchInfo.Game.GamePath. In that
 * case id, type, assets, downloads and assetIndex come from the parent and mainClass from the
 * child, and the child's libraries come first, each with a download url filled in where needed.
 * All work happens in the constructor, and ${...} placeholders in the argument strings are left
 * unsubstituted.
 */
using Newtonsoft.Json.Linq;
using System.IO;
using System.Text;

namespace XL.Core.LaunchCore {

    public class JsonInfo {

        /// <summary>
        /// Throws if JSON_Path or the parent file cannot be read, or if keys such as libraries,
        /// downloads.client or assetIndex are missing, because each is indexed and converted
        /// without a check.
        /// </summary>
        public JsonInfo(
            string JSON_Path
            ) {
            string jsonStr = File.ReadAllText(JSON_Path);
            JObject jsonObj = JObject.Parse(jsonStr);
            JArray libraries = new JArray();
            Arguments arguments = new Arguments();
            StringBuilder sb_Game = new StringBuilder();
            StringBuilder sb_JVM = new StringBuilder();

            // Every append to sb_JVM and sb_Game starts with a space, so fragments join without
            // extra separators and each non-empty result begins with a space.
            sb_JVM.Append(" -XX:HeapDumpPath=MojangTricksIntelDriversForPerformance_javaw.exe_minecraft.exe.heapdump");
            // The os.name and os.version properties are added only when the reported major OS
            // version is exactly 10.
            if (System.Environment.OSVersion.Version.Major == 10) {
                sb_JVM.Append(" -Dos.name=Windows 10 -Dos.version=10.0");
            }
            if (jsonObj.ContainsKey("inheritsFrom")) {
                InheritsFrom = true;
                // The inheritsFrom value is used as both folder and file name, e.g. inheritsFrom
                // 1.12.2 reads GamePath\versions\1.12.2\1.12.2.json.
                JObject parentJson = JObject.Parse(File.ReadAllText(Launcher.LaunchInfo.Game.GamePath + string.Format(@"\versions\{0}\{1}.json", (string)jsonObj["inheritsFrom"], (string)jsonObj["inheritsFrom"])));
                Id = (string)parentJson["id"];
                Type = (string)parentJson["type"];
                Assets = (string)parentJson["assets"];
                // mainClass is the only top-level field taken from the child instead of the
                // parent.
                MainClass = (string)jsonObj["mainClass"];
                JArray libraryArray = JArray.Parse(jsonObj["libraries"].ToString());
                foreach (var x in libraryArray) {
                    JObject library = (JObject)x;
                    // strings holds the colon-separated parts of the name; the url formats below
                    // read [0] to [2], so a name with fewer than three parts throws.
                    string[] strings = library["name"].ToString().Split(':');
                    // A library without downloads gets one added here, so every child library
                    // leaves this loop with a downloads.artifact object, possibly without a url.
                    if (!library.ContainsKey("downloads")) {
                        JObject artifact = new JObject();
                        string url = null;
                        // The url is built only when the whole child JSON text, lower-cased,
                        // contains forge; e.g. name a.b:c:1.0 gives .../maven/a/b/c/1.0/c-1.0.jar.
                        if (jsonObj.ToString().ToLower().Contains("forge"))
                            url = "http://files.minecraftforge.net/maven/" + string.Format(@"{0}/{1}/{2}/{3}-{4}.jar", strings[0].Replace(".", "/"), strings[1], strings[2], strings[1], strings[2]);
                        if (url != null)
                            artifact.Add("url", url);
                        JObject download = new JObject();
                        download.Add("artifact", artifact);
                        library.Add("downloads", download);
                    } else {
                        // A missing artifact indexes as null, and ?? supplies an empty object so
                        // the check below treats it as having no url.
                        JObject artifact = (JObject)library["downloads"]["artifact"] ?? new JObject();
                        // When the artifact has no url or an empty one, downloads is replaced by an
                        // artifact holding only the built url, or nothing.
                        if (!artifact.ContainsKey("url") || artifact["url"].ToString().Length == 0) {
                            JObject newArtifact = new JObject();
                            string url = null;
                            if (jsonObj.ToString().ToLower().Contains("forge"))
                                url = "http://files.minecraftforge.net/maven/" + string.Format(@"{0}/{1}/{2}/{3}-{4}.jar", strings[0].Replace(".", "/"), strings[1], strings[2], strings[1], strings[2]);
                            if (url != null)
                                newArtifact.Add("url", url);
                            JObject download = new JObject();
                            download.Add("artifact", newArtifact);
                            library.Remove("downloads");
                            library.Add("downloads", download);
                        }
                    }
                    // Child libraries are added before any parent library, so they come first in
                    // Libraries.
                    libraries.Add(library);
                }
                // Parent libraries are appended as they are, without the url handling applied to
                // the child's.
                libraryArray = JArray.Parse(parentJson["libraries"].ToString());
                foreach (var x in libraryArray) {
                    libraries.Add(x);
                }
                // minecraftArguments is read from the child only; it also adds JVM flags ending in
                // -cp plus a space, so text appended next to JVM follows -cp directly.
                if (jsonObj.ContainsKey("minecraftArguments")) {
                    sb_Game.Append(" " + jsonObj["minecraftArguments"].ToString());
                    sb_JVM.Append(" -Djava.library.path=${natives_directory} -Dminecraft.launcher.brand=${launcher_name} -Dminecraft.launcher.version=${launcher_version} -cp ");
                }
                // When the child has arguments, game arguments come from the parent first and then
                // from the child, while JVM arguments come from the parent only; the parent must
                // have arguments.game or this throws.
                if (jsonObj.ContainsKey("arguments")) {
                    JArray ag = JArray.Parse(parentJson["arguments"]["game"].ToString());
                    foreach (var x in ag) {
                        // Entries that parse as JSON objects are skipped; a plain string such as
                        // --username makes JObject.Parse throw, and the catch is what appends it.
                        try {
                            JObject.Parse(x.ToString());
                        } catch {
                            sb_Game.Append(" " + x.ToString());
                        }
                    }
                    if (((JObject)parentJson["arguments"]).ContainsKey("jvm")) {
                        ag = JArray.Parse(parentJson["arguments"]["jvm"].ToString());
                        foreach (var x in ag) {
                            try {
                                JObject.Parse(x.ToString());
                            } catch {
                                sb_JVM.Append(" " + x.ToString());
                            }
                        }
                    }
                    if (((JObject)jsonObj["arguments"]).ContainsKey("game")) {
                        ag = JArray.Parse(jsonObj["arguments"]["game"].ToString());
                        foreach (var x in ag) {
                            try {
                                JObject.Parse(x.ToString());
                            } catch {
                                sb_Game.Append(" " + x.ToString());
                            }
                        }
                    }
                }
                // Both the client download and the asset index come from the parent, so the child
                // needs neither.
                Downloads = JObject.Parse(parentJson["downloads"]["client"].ToString());
                AssetIndex = JObject.Parse(parentJson["assetIndex"].ToString());
            } else {
                //基础参数
                InheritsFrom = false;
                // Without inheritsFrom, every value comes from this file alone and its libraries
                // are copied unchanged.
                Id = (string)jsonObj["id"];
                Type = (string)jsonObj["type"];
                Assets = (string)jsonObj["assets"];
                MainClass = (string)jsonObj["mainClass"];
                //base 库
                JArray libraryArray = JArray.Parse(jsonObj["libraries"].ToString());
                foreach (var x in libraryArray) {
                    libraries.Add(x);
                }
                if (jsonObj.ContainsKey("minecraftArguments")) {
                    sb_Game.Append(" " + jsonObj["minecraftArguments"].ToString());
                    sb_JVM.Append(" -Djava.library.path=${natives_directory} -Dminecraft.launcher.brand=${launcher_name} -Dminecraft.launcher.version=${launcher_version} -cp ");
                }
                // This uses the same filter as the inherited branch: only non-object entries of
                // arguments.game and, if present, arguments.jvm are appended.
                if (jsonObj.ContainsKey("arguments")) {
                    JArray ag = JArray.Parse(jsonObj["arguments"]["game"].ToString());
                    foreach (var x in ag) {
                        try {
                            JObject.Parse(x.ToString());
                        } catch {
                            sb_Game.Append(" " + x.ToString());
                        }
                    }
                    if (((JObject)jsonObj["arguments"]).ContainsKey("jvm")) {
                        ag = JArray.Parse(jsonObj["arguments"]["jvm"].ToString());
                        foreach (var x in ag) {
                            try {
                                JObject.Parse(x.ToString());
                            } catch {
                                sb_JVM.Append(" " + x.ToString());
                            }
                        }
                    }
                }
                //Minecraft
                Downloads = JObject.Parse(jsonObj["downloads"]["client"].ToString());
                AssetIndex = JObject.Parse(jsonObj["assetIndex"].ToString());
            }
            // An empty builder gives an empty string, e.g. a JSON with neither minecraftArguments
            // nor arguments leaves Game empty, while JVM always keeps at least the heap dump flag.
            arguments.Game = sb_Game.ToString();
            arguments.JVM = sb_JVM.ToString();
            this.Libraries = libraries;
            this.Arguments = arguments;
        }

        public string Id { get; set; }
        public Arguments Arguments { get; set; }
        public string MainClass { get; set; }
        public JObject AssetIndex { get; set; }
        public string Assets { get; set; }
        public JArray Libraries { get; set; }
        public JObject Downloads { get; set; }
        public JObject Logging { get; set; }
        public string Type { get; set; }
        public bool InheritsFrom { get; set; }
        public System.Collections.Generic.List<string> natives { get; set; }
    }

    /// <summary>
    /// Holds the two command-line fragments that JsonInfo assembles; both are set only by its
    /// constructor in the shown code.
    /// </summary>
    public class Arguments {
        public string JVM { get; set; }
        public string Game { get; set; }
    }
}
