/*
 * Checks that LaunchInfo.Checker accepts a complete setup and throws a plain Exception with its
 * own message for an empty player name, a missing Java file and a missing game folder. Each bad
 * value is restored before the next case.
 */
using System;
using System.IO;
using Xunit;

namespace XL.Core.Tests
{
    public class LaunchInfoTests
    {
        [Fact]
        public void CheckerPassesGoodSettingsAndReportsEachMissingOne()
        {
            string gameDir = Directory.CreateTempSubdirectory("xl-check").FullName;
            string java = Path.Combine(gameDir, "java");
            File.WriteAllText(java, "");
            var info = new LaunchInfo();
            info.Player.Name = "Steve";
            info.Game.GamePath = gameDir;
            info.Game.Selected_Version = "1.12.2";
            info.Java.JavaPath = java;
            info.Checker();

            info.Player.Name = "";
            Assert.Equal("用户名不能为空", Assert.Throws<Exception>(info.Checker).Message);
            info.Player.Name = "Steve";

            info.Java.JavaPath = java + ".missing";
            Assert.Equal("Java路径不存在", Assert.Throws<Exception>(info.Checker).Message);
            info.Java.JavaPath = java;

            // The game path goes last because the folder is deleted straight after, so nothing
            // needs restoring.
            info.Game.GamePath = gameDir + ".missing";
            Assert.Equal("游戏路径不存在", Assert.Throws<Exception>(info.Checker).Message);
            Directory.Delete(gameDir, true);
        }
    }
}
