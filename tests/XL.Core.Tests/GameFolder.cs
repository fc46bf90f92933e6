/*
 * Builds a throwaway game folder for the launcher tests and points Launcher's static LaunchInfo,
 * Settings and JsonInfo at it, as a launch would. Write and Bytes put files at the exact strings
 * the launcher forms, and the constants are version JSON texts in the legacy, modern and
 * inheriting (Forge, Fabric) forms. Because Use overwrites static state shared by every test, the
 * assembly attribute runs tests one at a time so they cannot replace each other's settings.
 */
using System;
using System.IO;
using XL.Core.LaunchCore;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace XL.Core.Tests
{
    /// <summary>
    /// A game folder in a temporary folder. The launcher builds Windows paths (GamePath + "\\versions\\..."),
    /// which on Linux are plain file names beside the game folder, so files go at those exact strings.
    /// </summary>
    sealed class GameFolder : IDisposable
    {
        /// <summary>
        /// Each instance gets its own uniquely named temp folder. Game is its "game" subfolder, so
        /// Windows-style names such as "game\versions\..." land as files in Root beside it.
        /// </summary>
        public readonly string Root = Directory.CreateTempSubdirectory("xl-game").FullName;
        public string Game => Path.Combine(Root, "game");

        public GameFolder() => Directory.CreateDirectory(Game);

        /// <summary>Writes text at Game + relative, relative written as the code builds it.</summary>
        public string Write(string relative, string text)
        {
            // Concatenated, not combined, so relative must start with "\\" as the launcher's paths
            // do. An existing file is overwritten.
            File.WriteAllText(Game + relative, text);
            return Game + relative;
        }

        /// <summary>
        /// WriteAllText writes UTF-8 without a BOM, so count 'x' characters make a file of exactly
        /// count bytes, matching the "size" fields below; for example, Bytes(path, 4) matches the
        /// client jar's size of 4.
        /// </summary>
        public string Bytes(string relative, int count) => Write(relative, new string('x', count));

        /// <summary>Sets the launcher's static state as Launcher's constructor does.</summary>
        public LaunchInfo Use(string version)
        {
            var info = new LaunchInfo();
            info.Player.Name = "Steve";
            info.Game.GamePath = Game;
            info.Game.Selected_Version = version;
            info.Game.ComplementaryResources = false;
            // An empty file, only so Checker finds an existing Java path.
            info.Java.JavaPath = Write("\\java.exe", "");
            info.Java.AutoMemory = false;
            info.Java.Memory = 2048;
            info.Java.MoreValue = "-Dx=1";
            // Checker throws on an empty name or a missing Java or game path, so it must run after
            // these are set and java.exe exists.
            info.Checker();
            Launcher.LaunchInfo = info;
            Launcher.Settings = new XMCLSettings();
            // The same path pattern as the example launch: for "1.12.2", Game +
            // "\versions\1.12.2\1.12.2.json".
            Launcher.JsonInfo = new JsonInfo(string.Format(Game + "\\versions\\{0}\\{1}.json", version, version));
            return info;
        }

        /// <summary>
        /// Deleting Root recursively also removes the Windows-style named files that sit beside
        /// Game.
        /// </summary>
        public void Dispose() => Directory.Delete(Root, true);

        /// <summary>
        /// One minecraftArguments string. The libraries cover a plain artifact, two versions of the
        /// same lwjgl, a Windows natives classifier, an ${arch} natives key with 32- and 64-bit
        /// jars, osx-only natives with no downloads, and a name with no version or downloads; the
        /// sizes 2 to 9 are all distinct.
        /// </summary>
        public const string Legacy = """
        {
          "id": "1.12.2", "type": "release", "assets": "1.12",
          "mainClass": "net.minecraft.client.main.Main",
          "minecraftArguments": "--username ${auth_player_name} --version ${version_name} --gameDir ${game_directory} --assetsDir ${assets_root} --assetIndex ${assets_index_name} --versionType ${version_type} --userProperties ${user_properties}",
          "assetIndex": { "id": "1.12", "size": 2, "url": "https://launchermeta.mojang.com/v1/packages/a1/1.12.json" },
          "downloads": { "client": { "size": 4, "url": "https://launcher.mojang.com/v1/objects/c1/client.jar" } },
          "libraries": [
            { "name": "com.mojang:patchy:1.1", "downloads": { "artifact": { "size": 3, "url": "https://libraries.minecraft.net/com/mojang/patchy/1.1/patchy-1.1.jar" } } },
            { "name": "org.lwjgl.lwjgl:lwjgl:2.9.4", "downloads": { "artifact": { "size": 5, "url": "https://libraries.minecraft.net/org/lwjgl/lwjgl/lwjgl/2.9.4/lwjgl-2.9.4.jar" } } },
            { "name": "org.lwjgl.lwjgl:lwjgl:2.9.2", "downloads": { "artifact": { "size": 6, "url": "https://libraries.minecraft.net/org/lwjgl/lwjgl/lwjgl/2.9.2/lwjgl-2.9.2.jar" } } },
            { "name": "org.lwjgl.lwjgl:lwjgl-platform:2.9.4", "natives": { "linux": "natives-linux", "windows": "natives-windows" },
              "downloads": { "classifiers": { "natives-windows": { "size": 7, "url": "https://libraries.minecraft.net/org/lwjgl/lwjgl/lwjgl-platform/2.9.4/lwjgl-platform-2.9.4-natives-windows.jar" } } } },
            { "name": "tv.twitch:twitch-platform:6.5", "natives": { "windows": "natives-windows-${arch}" },
              "downloads": { "classifiers": {
                "natives-windows-32": { "size": 8, "url": "https://libraries.minecraft.net/tv/twitch/twitch-platform/6.5/twitch-platform-6.5-natives-windows-32.jar" },
                "natives-windows-64": { "size": 9, "url": "https://libraries.minecraft.net/tv/twitch/twitch-platform/6.5/twitch-platform-6.5-natives-windows-64.jar" } } } },
            { "name": "ca.weblite:java-objc-bridge:1.0.0", "natives": { "osx": "natives-osx" } },
            { "name": "net.example:noversion" }
          ]
        }
        """;

        /// <summary>
        /// The split arguments form: game and jvm lists mixing plain strings with rule-guarded
        /// entries (a demo-user feature, osx only). It has no libraries.
        /// </summary>
        public const string Modern = """
        {
          "id": "1.14", "type": "snapshot", "assets": "1.14", "mainClass": "net.minecraft.client.main.Main",
          "arguments": {
            "game": [ "--username", "${auth_player_name}", { "rules": [ { "action": "allow", "features": { "is_demo_user": true } } ], "value": "--demo" } ],
            "jvm": [ { "rules": [ { "action": "allow", "os": { "name": "osx" } } ], "value": [ "-XstartOnFirstThread" ] },
                     "-Djava.library.path=${natives_directory}", "-cp", "${classpath}" ]
          },
          "assetIndex": { "id": "1.14", "size": 2, "url": "https://launchermeta.mojang.com/v1/packages/a2/1.14.json" },
          "downloads": { "client": { "size": 4, "url": "https://launcher.mojang.com/v1/objects/c2/client.jar" } },
          "libraries": []
        }
        """;

        /// <summary>
        /// Inherits 1.12.2 but replaces mainClass and minecraftArguments. One library has no
        /// downloads and the other has an artifact.
        /// </summary>
        public const string Forge = """
        {
          "id": "1.12.2-forge", "inheritsFrom": "1.12.2", "mainClass": "net.minecraft.launchwrapper.Launch",
          "minecraftArguments": "--version ${version_name} --tweakClass net.minecraftforge.fml.common.launcher.FMLTweaker",
          "libraries": [
            { "name": "net.minecraftforge:forge:1.12.2-14.23.5.2859" },
            { "name": "net.minecraft:launchwrapper:1.12", "downloads": { "artifact": { "size": 10, "url": "https://libraries.minecraft.net/net/minecraft/launchwrapper/1.12/launchwrapper-1.12.jar" } } }
          ]
        }
        """;

        /// <summary>
        /// Inherits 1.14 and adds a game argument in the modern form.
        /// </summary>
        public const string Fabric = """
        {
          "id": "1.14-fabric", "inheritsFrom": "1.14", "mainClass": "net.fabricmc.loader.launch.knot.KnotClient",
          "arguments": { "game": [ "--fabric" ] },
          "libraries": [ { "name": "net.fabricmc:fabric-loader:0.4.0" } ]
        }
        """;
    }
}
