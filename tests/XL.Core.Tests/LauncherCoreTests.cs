/*
 * Exercises the launch core against throwaway game folders. Each test writes version JSON, and
 * sometimes library or asset files, through GameFolder and selects a version with Use. It then
 * reads what Launcher.JsonInfo, Libraries.Get, LaunchArguments and LaunchFileVerifier compute from
 * that selection. These members take no folder or version parameter and read the static selection,
 * so every check must follow a Use, and a later Use changes what the next read returns. Expected
 * paths are joined with backslashes. The last tests call the offline sign-in, natives unpacking
 * and version listing helpers directly.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Newtonsoft.Json.Linq;
using XL.Core.Authentication;
using XL.Core.LaunchCore;
using XL.Core.Tools;
using Xunit;

namespace XL.Core.Tests
{
    public class LauncherCoreTests
    {
        [Fact]
        public void JsonInfoReadsTheLegacyAndTheArgumentsForm()
        {
            // The using declaration disposes the folder when the method returns, so nothing it
            // created is shared with another test.
            using var g = new GameFolder();
            g.Write(@"\versions\1.12.2\1.12.2.json", GameFolder.Legacy);
            g.Write(@"\versions\1.14\1.14.json", GameFolder.Modern);

            // The legacy form flattens to a Game string with a leading space, and its JVM string
            // ends in a bare -cp so the classpath can be appended after it.
            g.Use("1.12.2");
            var json = Launcher.JsonInfo;
            Assert.False(json.InheritsFrom);
            Assert.Equal(("1.12.2", "release", "1.12", "net.minecraft.client.main.Main"), (json.Id, json.Type, json.Assets, json.MainClass));
            Assert.Equal(" --username ${auth_player_name} --version ${version_name} --gameDir ${game_directory} --assetsDir ${assets_root} --assetIndex ${assets_index_name} --versionType ${version_type} --userProperties ${user_properties}", json.Arguments.Game);
            Assert.EndsWith(" -Djava.library.path=${natives_directory} -Dminecraft.launcher.brand=${launcher_name} -Dminecraft.launcher.version=${launcher_version} -cp ", json.Arguments.JVM);
            // JsonInfo keeps all seven raw entries, while Libraries.Get in a later test yields
            // six, so that narrowing happens in Get.
            Assert.Equal(7, json.Libraries.Count);
            Assert.Equal("https://launcher.mojang.com/v1/objects/c1/client.jar", (string)json.Downloads["url"]);
            Assert.Equal("1.12", (string)json.AssetIndex["id"]);

            // Selecting another version in the same test shows JsonInfo follows the current
            // selection instead of keeping the first result.
            g.Use("1.14");
            json = Launcher.JsonInfo;
            Assert.Equal(" --username ${auth_player_name}", json.Arguments.Game);
            Assert.StartsWith(" -XX:HeapDumpPath=", json.Arguments.JVM);
            Assert.EndsWith(" -Djava.library.path=${natives_directory} -cp ${classpath}", json.Arguments.JVM);
            // Only the listed JVM entries may survive flattening: XstartOnFirstThread must not
            // appear in the string for this platform.
            Assert.DoesNotContain("XstartOnFirstThread", json.Arguments.JVM);
        }

        [Fact]
        public void JsonInfoMergesAChildWithItsParent()
        {
            using var g = new GameFolder();
            g.Write(@"\versions\1.12.2\1.12.2.json", GameFolder.Legacy);
            g.Write(@"\versions\1.12.2-forge\1.12.2-forge.json", GameFolder.Forge);
            g.Write(@"\versions\1.14\1.14.json", GameFolder.Modern);
            g.Write(@"\versions\1.14-fabric\1.14-fabric.json", GameFolder.Fabric);

            // Id, type, assets, downloads and asset index all come from the parent, mainClass
            // comes from the child, and InheritsFrom turns true.
            g.Use("1.12.2-forge");
            var json = Launcher.JsonInfo;
            Assert.True(json.InheritsFrom);
            Assert.Equal(("1.12.2", "release", "1.12", "net.minecraft.launchwrapper.Launch"), (json.Id, json.Type, json.Assets, json.MainClass));
            Assert.Equal("https://launcher.mojang.com/v1/objects/c1/client.jar", (string)json.Downloads["url"]);
            Assert.Equal("1.12", (string)json.AssetIndex["id"]);
            // In the legacy form the child's game string replaces the parent's: none of the
            // parent's --username or --gameDir entries remain.
            Assert.Equal(" --version ${version_name} --tweakClass net.minecraftforge.fml.common.launcher.FMLTweaker", json.Arguments.Game);
            // Child libraries come first in the child's own order, followed by the parent's, since
            // patchy is a parent library.
            Assert.Equal(new[] { "net.minecraftforge:forge:1.12.2-14.23.5.2859", "net.minecraft:launchwrapper:1.12", "com.mojang:patchy:1.1" },
                json.Libraries.Take(3).Select(l => (string)l["name"]));
            // The forge url follows its Maven coordinate: group path, name, version, then
            // name-version.jar.
            Assert.Equal("http://files.minecraftforge.net/maven/net/minecraftforge/forge/1.12.2-14.23.5.2859/forge-1.12.2-14.23.5.2859.jar",
                (string)json.Libraries[0]["downloads"]["artifact"]["url"]);
            // A child library with its own artifact keeps its url and size.
            Assert.Equal("https://libraries.minecraft.net/net/minecraft/launchwrapper/1.12/launchwrapper-1.12.jar",
                (string)json.Libraries[1]["downloads"]["artifact"]["url"]);
            Assert.Equal(10, (int)json.Libraries[1]["downloads"]["artifact"]["size"]);

            // In the arguments form the child's game arguments are appended after the parent's
            // instead of replacing them, and id is again the parent's.
            g.Use("1.14-fabric");
            json = Launcher.JsonInfo;
            Assert.Equal(("1.14", "net.fabricmc.loader.launch.knot.KnotClient"), (json.Id, json.MainClass));
            Assert.Equal(" --username ${auth_player_name} --fabric", json.Arguments.Game);
            // The parent's JVM arguments stay, so the string still ends with the classpath
            // placeholder.
            Assert.EndsWith(" -cp ${classpath}", json.Arguments.JVM);
            // No "forge" in the child: a library without downloads gets an empty artifact.
            Assert.Empty((JObject)json.Libraries[0]["downloads"]["artifact"]);
        }

        [Fact]
        public void LibrariesGetReadsArtifactsNativesAndBareNames()
        {
            using var g = new GameFolder();
            g.Write(@"\versions\1.12.2\1.12.2.json", GameFolder.Legacy);
            g.Use("1.12.2");
            var libs = Libraries.Get();
            // Native sizes and urls depend on the OS bitness, so the expected values are worked
            // out with the same check.
            string arch = Environment.Is64BitOperatingSystem ? "64" : "32";

            // lwjgl appears twice, so Get does not merge entries by name.
            Assert.Equal(new[] { "patchy", "lwjgl", "lwjgl", "lwjgl-platform", "twitch-platform", "noversion" }, libs.Select(l => l.Name));
            var patchy = libs[0];
            // Path is the group with dots turned into backslashes, without the artifact name; size
            // 3 is reused by the verifier test.
            Assert.Equal((@"com\mojang", "1.1", 3, false), (patchy.Path, patchy.Version, patchy.Size, patchy.IsNatives));
            Assert.Equal("https://libraries.minecraft.net/com/mojang/patchy/1.1/patchy-1.1.jar", patchy.Url);
            var platform = libs[3];
            // This natives entry leaves OperatingSystem null, while twitch-platform, whose url
            // ends in natives-windows-<arch>, carries the bitness there.
            Assert.Equal((@"org\lwjgl\lwjgl", true, 7, null), (platform.Path, platform.IsNatives, platform.Size, platform.OperatingSystem));
            var twitch = libs[4];
            Assert.Equal((true, arch, arch == "64" ? 9 : 8), (twitch.IsNatives, twitch.OperatingSystem, twitch.Size));
            Assert.EndsWith("natives-windows-" + arch + ".jar", twitch.Url);
            var bare = libs[5];
            // A bare name with no downloads still gives a version but no url and zero size, yet it
            // still lands on the classpath and in the verifier list.
            Assert.Equal(("1.0.0", null, 0), (bare.Version, bare.Url, bare.Size));
        }

        [Fact]
        public void ToArgumentsBuildsTheJavaCommandLine()
        {
            using var g = new GameFolder();
            g.Write(@"\versions\1.12.2\1.12.2.json", GameFolder.Legacy);
            g.Use("1.12.2");
            // G is the game folder prefix that every expected absolute path starts with.
            string G = g.Game, arch = Environment.Is64BitOperatingSystem ? "64" : "32";

            string args = LaunchArguments.ToArguments();

            // With AutoMemory off the heap is a fixed 2048M. Native jars stay off -cp, and the
            // version's own jar closes the classpath just before the main class.
            Assert.Equal(" -Xmx2048M -Dx=1 -XX:HeapDumpPath=MojangTricksIntelDriversForPerformance_javaw.exe_minecraft.exe.heapdump"
                + $@" -Djava.library.path={G}\versions\1.12.2\1.12.2-natives -Dminecraft.launcher.brand=XMCL.Core -Dminecraft.launcher.version=3 -cp "
                + $@"{G}\libraries\com\mojang\patchy\1.1\patchy-1.1.jar;{G}\libraries\org\lwjgl\lwjgl\lwjgl\2.9.4\lwjgl-2.9.4.jar;"
                + $@"{G}\libraries\net\example\noversion\1.0.0\noversion-1.0.0.jar;{G}\versions\1.12.2\1.12.2.jar net.minecraft.client.main.Main", args);
            // ToArguments fills JsonInfo.natives with the native jars' absolute paths as a side
            // effect, so reading natives needs a ToArguments call first.
            Assert.Equal(new[] {
                $@"{G}\libraries\org\lwjgl\lwjgl\lwjgl-platform\2.9.4\lwjgl-platform-2.9.4-natives-windows.jar",
                $@"{G}\libraries\tv\twitch\twitch-platform\6.5\twitch-platform-6.5-natives-windows-{arch}.jar" }, Launcher.JsonInfo.natives);
            // Every game placeholder is substituted except auth_player_name, which stays in place
            // at this stage; user_properties becomes {}.
            Assert.Equal($@" --username ${{auth_player_name}} --version 1.12.2 --gameDir {G} --assetsDir {G}\assets --assetIndex 1.12 --versionType release --userProperties {{}}",
                Launcher.JsonInfo.Arguments.Game);

            // With AutoMemory the heap is what Performance.FreeRAM gives.
            g.Use("1.12.2").Java.AutoMemory = true;
            Assert.StartsWith($" -Xmx{Performance.FreeRAM()}M ", LaunchArguments.ToArguments());
        }

        [Fact]
        public void ToArgumentsPutsTheInheritedJarOnTheClasspath()
        {
            using var g = new GameFolder();
            g.Write(@"\versions\1.12.2\1.12.2.json", GameFolder.Legacy);
            g.Write(@"\versions\1.12.2-forge\1.12.2-forge.json", GameFolder.Forge);
            g.Use("1.12.2-forge");

            // For an inheriting version the parent's jar, not the child's, is the last classpath
            // entry.
            Assert.EndsWith($@"\versions\1.12.2\1.12.2.jar net.minecraft.launchwrapper.Launch", LaunchArguments.ToArguments());
        }

        [Fact]
        public void RepeatKeepsOneLibraryPerNameByItsRules()
        {
            Library Lib(string name, string version) => new Library { Name = name, Version = version };
            // Per name Repeat keeps one highest version. A release beats a pre-release of the same
            // number, for example 1.0 over 1.0-beta and 3.0 over 3.0-pre, and of 1.0, 2.0, 3.0
            // only 3.0 stays.
            var kept = LaunchArguments.Repeat(new[] {
                Lib("a", "1.0"), Lib("a", "2.0"),
                Lib("b", "1.0-beta"), Lib("b", "1.0"),
                Lib("c", "3.0"), Lib("c", "3.0-pre"),
                Lib("d", "1.5"), Lib("d", "1.5"),
                Lib("e", "1.0"), Lib("e", "2.0"), Lib("e", "3.0") }.ToList());

            // Names keep their first-seen order, and the two identical d 1.5 entries are both
            // kept, so equal versions are not collapsed.
            Assert.Equal(new[] { "a 2.0", "b 1.0", "c 3.0", "d 1.5", "d 1.5", "e 3.0" }, kept.Select(l => l.Name + " " + l.Version));
        }

        [Fact]
        public void VerifierListsMissingFilesAndRewritesUrlsForMirrors()
        {
            using var g = new GameFolder();
            g.Write(@"\versions\1.12.2\1.12.2.json", GameFolder.Legacy);
            g.Use("1.12.2");
            string G = g.Game;
            // Only patchy exists, with the 3 bytes its size calls for, so it is the one library
            // left off the missing list.
            g.Bytes(@"\libraries\com\mojang\patchy\1.1\patchy-1.1.jar", 3);

            // The client jar comes first, then missing libraries in library order. Natives are
            // named by artifact and version but point at their natives-windows file.
            var files = new LaunchFileVerifier().Verifier(DownloadSource.Mojang);

            Assert.Equal(new[] { "1.12.2.jar", "lwjgl-2.9.4.jar", "lwjgl-platform-2.9.4.jar", "twitch-platform-6.5.jar", "noversion-1.0.0.jar" }, files.Select(f => f.Name));
            Assert.Equal($@"{G}\versions\1.12.2\1.12.2.jar", files[0].Path);
            Assert.Equal($@"{G}\libraries\org\lwjgl\lwjgl\lwjgl-platform\2.9.4\lwjgl-platform-2.9.4-natives-windows.jar", files[2].Path);
            Assert.Equal("https://launcher.mojang.com/v1/objects/c1/client.jar", files[0].Url);
            Assert.Equal("https://libraries.minecraft.net/org/lwjgl/lwjgl/lwjgl/2.9.4/lwjgl-2.9.4.jar", files[1].Url);

            // Writing 4 bytes to the client jar takes it off the list, so lwjgl moves to index 0.
            g.Bytes(@"\versions\1.12.2\1.12.2.jar", 4);
            // For a mirror the library path after the library host is kept and placed under the
            // mirror's maven/ root.
            foreach (var (source, api) in new[] { (DownloadSource.BMCPAPI, "https://bmclapi2.bangbang93.com/"), (DownloadSource.Mcbbs, "https://download.mcbbs.net/") })
            {
                files = new LaunchFileVerifier().Verifier(source);
                Assert.Equal("lwjgl-2.9.4.jar", files[0].Name);
                Assert.Equal(api + "maven/org/lwjgl/lwjgl/lwjgl/2.9.4/lwjgl-2.9.4.jar", files[0].Url);
            }
        }

        [Fact]
        public void VerifierListsMissingAssetObjectsFromTheIndex()
        {
            using var g = new GameFolder();
            g.Write(@"\versions\1.14\1.14.json", GameFolder.Modern);
            // With ComplementaryResources set, objects from the asset index are checked as well.
            g.Use("1.14").Game.ComplementaryResources = true;
            g.Write(@"\assets\indexes\1.14.json", """
                { "objects": { "a.png": { "hash": "bdf48ef6b5d0d23bbb02e17d04865216179f510a", "size": 5 },
                               "b.ogg": { "hash": "0123456789abcdef0123456789abcdef01234567", "size": 5 } } }
                """);
            // This object exists with zero bytes although the index says 5, and it is still not
            // listed, so only presence is checked for assets.
            g.Write(@"\assets\objects\01\0123456789abcdef0123456789abcdef01234567", "");

            var files = new LaunchFileVerifier().Verifier(DownloadSource.Mojang);
            // Assets are named by their hash and stored under objects, in a folder named by the
            // hash's first two characters.
            Assert.Equal(new[] { "1.14.jar", "bdf48ef6b5d0d23bbb02e17d04865216179f510a" }, files.Select(f => f.Name));
            Assert.Equal(g.Game + @"\assets\objects\bd\bdf48ef6b5d0d23bbb02e17d04865216179f510a", files[1].Path);
            Assert.Equal("http://resources.download.minecraft.net/bd/bdf48ef6b5d0d23bbb02e17d04865216179f510a", files[1].Url);

            files = new LaunchFileVerifier().Verifier(DownloadSource.BMCPAPI);
            // The mirror keeps the same two-character folder and hash but under its assets/ root.
            Assert.Equal("https://bmclapi2.bangbang93.com/assets/bd/bdf48ef6b5d0d23bbb02e17d04865216179f510a", files[1].Url);
        }

        [Fact]
        public void OfflineSignInDerivesTheIdFromTheName()
        {
            // Both authenticators exist before either signs in, so shared state between instances
            // would show up in the later checks.
            var steve = new OfflineAuthenticator("Steve");
            var alex = new OfflineAuthenticator("Alex");
            steve.Authenticate();
            string id = steve.UUID_p;
            // The id is ToGuid of the name in 32-digit N format, so the same name always gives the
            // same id.
            Assert.Equal(SomethingUseful.ToGuid("Steve").ToString("N"), id);
            // The offline access token is 32 zeros.
            Assert.Equal(new string('0', 32), steve.AccessToken_p);
            Assert.Equal(("Steve", "Legacy"), (steve.DisplayName_p, steve.GetUserType()));
            Assert.Equal(id, (string)steve.GetResult()["selectedProfile"]["id"]);

            // Each authenticator signs in its own player and keeps its own result.
            alex.Authenticate();
            Assert.NotEqual(id, alex.UUID_p);
            Assert.Equal("Steve", (string)steve.GetResult()["selectedProfile"]["name"]);
            var again = new OfflineAuthenticator("Steve");
            again.Authenticate();
            Assert.Equal(id, again.UUID_p);
        }

        [Fact]
        public void ZipExtractEmptiesTheNativesFolderAndUnpacksEachArchive()
        {
            using var g = new GameFolder();
            g.Write(@"\versions\1.12.2\1.12.2.json", GameFolder.Legacy);
            g.Use("1.12.2");
            // The natives folder sits in the version folder, named after the version with -natives
            // appended.
            string natives = g.Game + @"\versions\1.12.2\1.12.2-natives";
            Directory.CreateDirectory(natives);
            // stale.dll must be gone afterwards, showing that the folder is emptied before
            // unpacking.
            File.WriteAllText(Path.Combine(natives, "stale.dll"), "");
            // The code clears natives + "\META-INF" after each archive: on Windows that is where the
            // archive's META-INF lands.
            Directory.CreateDirectory(natives + @"\META-INF");
            File.WriteAllText(Path.Combine(natives + @"\META-INF", "MANIFEST.MF"), "");
            // Each archive holds one empty entry and is written under Root, outside the game
            // folder.
            string Zip(string name, string entry)
            {
                string path = Path.Combine(g.Root, name);
                using var zip = ZipFile.Open(path, ZipArchiveMode.Create);
                zip.CreateEntry(entry);
                return path;
            }

            // ZipExtract takes the archive paths and unpacks them into the natives folder of the
            // selected version.
            SomethingUseful.ZipExtract(new() { Zip("a.jar", "lwjgl.dll"), Zip("b.jar", "OpenAL.dll") });

            // An ordinal sort makes the check independent of the order GetFiles returns.
            Assert.Equal(new[] { "OpenAL.dll", "lwjgl.dll" }, Directory.GetFiles(natives).Select(Path.GetFileName).Order(StringComparer.Ordinal));
            Assert.Empty(Directory.GetFileSystemEntries(natives + @"\META-INF"));
        }

        [Fact]
        public void GetVersionsListsFoldersHoldingTheirOwnJson()
        {
            using var g = new GameFolder();
            // An empty game folder gives no versions, and the call creates the versions folder.
            Assert.Empty(SomethingUseful.GetVersions(g.Game));
            Assert.True(Directory.Exists(g.Game + @"\versions"));

            // The code joins what Directory.GetDirectories gives with "\<name>.json".
            string Folder(string name) => Directory.CreateDirectory(Path.Combine(g.Game + @"\versions", name)).FullName;
            File.WriteAllText(Folder("1.12.2") + @"\1.12.2.json", "{}");
            // A folder whose JSON does not share its name is skipped.
            File.WriteAllText(Folder("broken") + @"\other.json", "{}");

            Assert.Equal(new[] { "1.12.2" }, SomethingUseful.GetVersions(g.Game));
        }
    }
}
