// Prepares an offline launch the way Launcher and LauncherWindow do, short of the window:
//   dotnet run --project example -- <gameDir> <versionId> <playerName> <javaPath>
// prints the Java command line and the files that are missing from the game folder.
using System;
using System.IO;
using XL.Core;
using XL.Core.Authentication;
using XL.Core.LaunchCore;

if (args.Length != 4)
{
    Console.Error.WriteLine("usage: dotnet run --project example -- <gameDir> <versionId> <playerName> <javaPath>");
    return 2;
}

var info = new LaunchInfo();
info.Game.GamePath = args[0];
info.Game.Selected_Version = args[1];
info.Player.Name = args[2];
info.Player.Mode = Player.Authentication.Offline;
info.Java.JavaPath = args[3];
info.Checker();

// What Launcher's constructor sets.
Launcher.LaunchInfo = info;
Launcher.Settings = new XMCLSettings();
Launcher.JsonInfo = new JsonInfo(info.Game.GamePath + string.Format("\\versions\\{0}\\{1}.json", args[1], args[1]));

// LauncherWindow downloads the asset index first; without it the asset objects can't be listed.
string assetIndex = info.Game.GamePath + "\\assets\\indexes\\" + Launcher.JsonInfo.Assets + ".json";
info.Game.ComplementaryResources = File.Exists(assetIndex);

string command = LaunchArguments.ToArguments();
var files = new LaunchFileVerifier().Verifier(Launcher.Settings.DownloadSource);

var offline = new OfflineAuthenticator(info.Player.Name);
offline.Authenticate();
string game = Launcher.JsonInfo.Arguments.Game
    .Replace("${user_type}", offline.GetUserType())
    .Replace("${auth_player_name}", offline.DisplayName_p)
    .Replace("${auth_uuid}", offline.UUID_p)
    .Replace("${auth_access_token}", offline.AccessToken_p);

Console.WriteLine("Command line:");
Console.WriteLine(info.Java.JavaPath + command + " " + game);
Console.WriteLine();
Console.WriteLine(info.Game.ComplementaryResources
    ? $"Missing files ({files.Count}):"
    : $"Missing files ({files.Count}; asset objects not checked, {assetIndex} is missing):");
foreach (var file in files)
    Console.WriteLine($"  {file.Name}  {file.Url}  ->  {file.Path}");
return 0;
