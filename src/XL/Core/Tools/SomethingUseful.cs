/*
 * Static helpers for a launcher: extracting archives into the selected version's natives folder,
 * emptying directories, turning strings into Guids, and reading version manifests and mod version
 * lists over HTTP. The three host properties are shared settable state, and each manifest query
 * picks one by DownloadSource, using the official host for any source other than the two mirrors.
 * JsonUrl builds on GetVersionsListAll, and the parameterless overloads call the sourced ones with
 * DownloadSource.Mojang. Several methods catch every exception and return null or an empty result,
 * while GetLatestVersion and ToGuid let exceptions reach the caller.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace XL.Core.Tools {
    /// <summary>
    /// 后期添加的实用工具类
    /// </summary>
    public class SomethingUseful {

        /// <summary>
        /// 官方版本列表地址
        /// </summary>
        public static string MojangHost { get; set; } = "https://launchermeta.mojang.com/";

        /// <summary>
        /// BMCLAPI镜像地址
        /// </summary>
        public static string BMCPAPIHost { get; set; } = "https://bmclapi2.bangbang93.com/";

        /// <summary>
        /// MCBBS镜像地址
        /// </summary>
        public static string McbbsHost { get; set; } = "https://download.mcbbs.net/";

        /// <summary>
        /// 解压并保存至缓存目录
        /// </summary>
        /// <param name="zips">压缩包资源</param>
        public static void ZipExtract(List<string> zips) {
            // 创建natvies
            string nativesPath = Launcher.LaunchInfo.Game.GamePath + string.Format("\\versions\\{0}\\{0}-natives", Launcher.LaunchInfo.Game.Selected_Version);
            // An existing natives folder is emptied, not recreated, so extraction starts from an
            // empty directory; e.g. selected version 1.12.2 uses versions\1.12.2\1.12.2-natives.
            if (Directory.Exists(nativesPath))
                DelectDir(nativesPath);
            else
                Directory.CreateDirectory(nativesPath);
            foreach (string z in zips) {
                // All archives go into the same folder; ExtractToDirectory throws when a file
                // already exists, and the empty catch then skips the rest of that archive,
                // including its META-INF removal.
                try {
                    ZipFile.ExtractToDirectory(z, nativesPath);
                    // DelectDir empties META-INF but leaves the folder itself in place.
                    DelectDir(nativesPath + "\\META-INF");
                } catch {
                }
            }
        }

        /// <summary>
        /// Deletes everything inside srcPath but keeps srcPath: subdirectories recursively and
        /// files one by one. Any exception, including a missing srcPath, silently ends the loop and
        /// leaves the remaining entries.
        /// </summary>
        public static void DelectDir(string srcPath) {
            try {
                DirectoryInfo dir = new DirectoryInfo(srcPath);
                FileSystemInfo[] fileinfo = dir.GetFileSystemInfos();
                foreach (FileSystemInfo i in fileinfo) {
                    if (i is DirectoryInfo) {
                        DirectoryInfo subdir = new DirectoryInfo(i.FullName);
                        subdir.Delete(true);
                    } else {
                        File.Delete(i.FullName);
                    }
                }
            } catch {
            }
        }

        /// <summary>
        /// The 16 MD5 bytes of the input become the Guid directly, so equal strings give equal
        /// Guids; Encoding.Default can differ between systems, so non-ASCII input may hash
        /// differently elsewhere.
        /// </summary>
        public static Guid ToGuid(string input) {
            using (MD5 md5 = MD5.Create()) {
                byte[] hash = md5.ComputeHash(Encoding.Default.GetBytes(input));
                return new Guid(hash);
            }
        }

        /// <summary>
        /// 获取受指定下载源支持的Minecraft版本
        /// </summary>
        /// <returns></returns>
        public static List<string> GetVersionsListAll(DownloadSource api) {
            // Each manifest entry is flattened to id,type,url,releaseTime,id.json, e.g. id 1.12.2
            // of type release becomes 1.12.2,release,<url>,<time>,1.12.2.json. Any download or
            // parse failure returns null, not an empty list.
            try {
                string str = "";
                WebClient web = new WebClient();
                if (api == DownloadSource.BMCPAPI) {
                    str = web.DownloadString(BMCPAPIHost + "mc/game/version_manifest.json");
                } else if (api == DownloadSource.Mcbbs) {
                    str = web.DownloadString(McbbsHost + "mc/game/version_manifest.json");
                } else {
                    str = web.DownloadString(MojangHost + "mc/game/version_manifest.json");
                }
                List<string> list = new List<string>();
                JObject jsonObject = JObject.Parse(str);
                JArray versions = JArray.Parse(jsonObject["versions"].ToString());
                for (int i = 0; i < versions.Count(); i++) {
                    JObject version = JObject.Parse(versions[i].ToString());
                    // Callers split these strings on commas, and JsonUrl reads field 2 as the url.
                    list.Add(version["id"].ToString() + "," + version["type"].ToString() + "," + version["url"].ToString() + "," + version["releaseTime"].ToString() + "," + version["id"].ToString() + ".json");
                }
                return list;
            } catch {
                return null;
            }
        }

        /// <summary>
        /// 获取储存的所有游戏版本
        /// </summary>
        /// <param name="basePath">游戏目录</param>
        /// <returns></returns>
        public static string[] GetVersions(string basePath) {
            // The versions folder is created when it is missing, so a new game directory yields an
            // empty array; null comes only from an exception.
            try {
                List<string> Versions = new List<string>();
                if (Directory.Exists(basePath + @"\versions")) {
                } else {
                    Directory.CreateDirectory(basePath + @"\versions");
                }
                string[] dirs = Directory.GetDirectories(basePath + @"\versions");
                for (int i = 0; i < dirs.Length; i++) {
                    // Strips the versions prefix to get the folder name: with basePath C:\g the
                    // prefix C:\g\versions\ is 14 characters, so C:\g\versions\1.8 gives 1.8.
                    int l = (basePath + @"\versions\").Length;
                    string s = dirs[i].Substring(l, dirs[i].Length - l);
                    // A folder counts as a version only if it holds a JSON file named after the
                    // folder.
                    if (File.Exists(dirs[i] + @"\" + s + ".json"))
                        Versions.Add(s);
                }
                return Versions.ToArray();
            } catch {
                return null;
            }
        }

        /// <summary>
        /// 当前游戏下载地址
        /// </summary>
        /// <param name="version"></param>
        /// <param name="downloadSource"></param>
        /// <returns></returns>
        public static string JsonUrl(string version, DownloadSource downloadSource) {
            // Each call downloads the whole manifest again; the url of the first entry whose id
            // matches exactly is returned, or null when the fetch fails or no id matches.
            List<string> versionList = GetVersionsListAll(downloadSource);
            if (versionList == null)
                return null;
            for (int i = 0; i < versionList.Count; i++) {
                string ver = versionList[i].Split(',')[0];
                if (ver == version)
                    return versionList[i].Split(',')[2];
            }
            return null;
        }

        /// <summary>
        /// 获取最新版本地址
        /// </summary>
        /// <returns></returns>
        public static string GetLatestVersion(DownloadSource api) {
            // Unlike GetVersionsListAll, download and parse errors are not caught here and reach
            // the caller.
            WebClient web = new WebClient();
            string str;
            if (api == DownloadSource.BMCPAPI) {
                str = web.DownloadString(BMCPAPIHost + "mc/game/version_manifest.json");
            } else if (api == DownloadSource.Mcbbs) {
                str = web.DownloadString(McbbsHost + "mc/game/version_manifest.json");
            } else {
                str = web.DownloadString(MojangHost + "mc/game/version_manifest.json");
            }
            JObject jsonObject = JObject.Parse(str);
            JArray versions = JArray.Parse(jsonObject["versions"].ToString());
            string latestRelease = jsonObject["latest"]["release"].ToString();
            string latestSnapshot = jsonObject["latest"]["snapshot"].ToString();
            // The result is the template release,{0};snapshot,{1} with each placeholder replaced
            // by the matching entry's url; an id never found leaves its placeholder in the
            // returned string.
            string returns = latestRelease + ",{0};" + latestSnapshot + ",{1}";
            for (int i = 0; i < versions.Count; i++) {
                JObject version = JObject.Parse(versions[i].ToString());
                // The loop stops once both placeholders are filled; when the release and snapshot
                // ids are equal, one entry fills both.
                if (!returns.Contains("{0}") && !returns.Contains("{1}")) {
                    break;
                }
                if (version["id"].ToString() == latestRelease)
                    returns = returns.Replace("{0}", version["url"].ToString());
                if (version["id"].ToString() == latestSnapshot)
                    returns = returns.Replace("{1}", version["url"].ToString());
            }
            // For a mirror, the official url prefix is replaced with that mirror's host; for any
            // other source the urls stay as the manifest gave them.
            if (api == DownloadSource.BMCPAPI) {
                returns = returns.Replace("https://launchermeta.mojang.com/", BMCPAPIHost);
            } else if (api == DownloadSource.Mcbbs) {
                returns = returns.Replace("https://launchermeta.mojang.com/", McbbsHost);
            }
            return returns;
        }

        /// <summary>
        /// 获取最新版本地址
        /// </summary>
        /// <returns></returns>
        public static string GetLatestVersion() {
            return GetLatestVersion(DownloadSource.Mojang);
        }

        /// <summary>
        /// 获取受官方支持的Minecraft版本
        /// </summary>
        /// <returns></returns>
        public static List<string> GetVersionsListAll() {
            return GetVersionsListAll(DownloadSource.Mojang);
        }

        /// <summary>
        /// 获取可用的MOD版本
        /// </summary>
        /// <param name="kind">forge or optifine or liteloader</param>
        /// <param name="version"></param>
        /// <returns></returns>
        public static List<JObject> GetVersionsMod(string kind, string version) {
            // The list url is built by filling {kind}, {version} and the kind-specific {??}
            // segment, e.g. forge with 1.12.2 gives <McbbsHost>forge/minecraft/1.12.2, and
            // liteloader gives <McbbsHost>liteloader/list?mcversion=1.12.2. Any failure returns an
            // empty list.
            try {
                string url = McbbsHost + "{kind}{??}{version}";
                url = url.Replace("{kind}", kind).Replace("{version}", version);
                if (kind == "forge") {
                    url = url.Replace("{??}", @"/minecraft/");
                } else if (kind == "optifine") {
                    url = url.Replace("{??}", @"/");
                } else if (kind == "liteloader") {
                    url = url.Replace("{??}", @"/list?mcversion=");
                }
                List<JObject> list = new List<JObject>();
                JArray versions = new JArray();
                if (kind == "liteloader") {
                    // The liteloader response is wrapped in brackets so a single JSON value parses
                    // as a one-element array and the loop below can handle every kind alike.
                    versions = JArray.Parse("[" + new WebClient().DownloadString(url) + "]");
                } else {
                    versions = JArray.Parse(new WebClient().DownloadString(url));
                }
                // Each element becomes {kind, FileName, info}; foreach casts every element to
                // JObject, so a non-object element throws and the whole call returns an empty
                // list.
                foreach (JObject j in versions) {
                    JObject ret = new JObject();
                    JObject info = new JObject();
                    if (kind == "forge") {
                        ret.Add("kind", "forge");
                        // For example, mcversion 1.12.2 and version 14.23 give
                        // forge-1.12.2-14.23-installer.jar; ?. turns a missing field into an empty
                        // segment, while info still requires build and version.
                        ret.Add("FileName", "forge-" + j["mcversion"]?.ToString() + "-" + j["version"]?.ToString() + "-installer.jar");
                        info.Add("build", j["build"].ToString());
                        info.Add("version", j["version"].ToString());
                        ret.Add("info", info);
                        list.Add(ret);
                    } else if (kind == "optifine") {
                        ret.Add("kind", "optifine");
                        ret.Add("FileName", j["filename"]);
                        info.Add("patch", j["patch"].ToString());
                        info.Add("type", j["type"].ToString());
                        ret.Add("info", info);
                        list.Add(ret);
                    } else if (kind == "liteloader") {
                        ret.Add("kind", "liteloader");
                        ret.Add("FileName", j["build"]["file"]);
                        info.Add("version", j["version"].ToString());
                        ret.Add("info", info);
                        list.Add(ret);
                    }
                }
                return list;
            } catch {
                return new List<JObject>();
            }
        }
    }
}
