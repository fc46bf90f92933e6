/*
 * Bundles the player, game and Java settings for one launch and checks them before use. The
 * constructor fills in defaults for resource completion, demo mode, fullscreen, server, memory and
 * extra arguments. Checker, which Launcher's constructors call, throws on the first missing name,
 * UUID, game path, version or Java path, or when the Java file or the game folder does not exist.
 */
using System;
using System.IO;

namespace XL.Core
{
    public class LaunchInfo
    {
        public LaunchInfo()
        {
            Player player = new Player();
            Game game = new Game();
            Java java = new Java();
            player.UUID = "00000000-00000000";
            player.AccessToken = "";
            game.ComplementaryResources = true;
            game.IsDemo = false;
            game.IsFullScreen = false;
            game.ServerIP = "";
            java.Memory = 1024;
            java.MoreValue = "";
            java.AutoMemory = true;
            Player = player;
            Game = game;
            Java = java;

        }
        public Player Player { get; set; }
        public Game Game { get; set; }
        public Java Java { get; set; }

        public void Checker()
        {
            if (Player.Name == null || Player.Name.Length == 0)
                throw new Exception("用户名不能为空");

            if (Player.UUID == null || Player.UUID.Length == 0)
                throw new Exception("用户UUID不能为空");

            if (Game.GamePath == null || Game.GamePath.Length == 0)
                throw new Exception("游戏路径不能为空");

            if (Game.Selected_Version == null || Game.Selected_Version.Length == 0)
                throw new Exception("版本ID不能为空");

            if (Java.JavaPath == null || Java.JavaPath.Length == 0)
                throw new Exception("Java路径不能为空");

            // The existence checks come after all the emptiness checks, so an empty path is
            // reported as missing rather than as not found.
            if (!File.Exists(Java.JavaPath))
                throw new Exception("Java路径不存在");

            if (!Directory.Exists(Game.GamePath))
                throw new Exception("游戏路径不存在");
        }
    }
}
