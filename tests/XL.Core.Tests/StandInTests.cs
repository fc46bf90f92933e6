/*
 * Runs the Yggdrasil sign-in client and the version and mod loader list helpers against a local
 * StandInServer that serves files from a temporary folder. Each test instance builds its own
 * server and folder in the constructor and points the static hosts of YggdrasilAuthenticator and
 * SomethingUseful at it; Dispose stops the server and deletes the folder. Host places a file where
 * the server serves it for a relative path. SignIn and Send pair construction with Authenticate
 * for the password mode and the token modes. Because the hosts are static, they hold the address
 * of the most recently built instance.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using StandIn;
using XL.Core.Authentication;
using XL.Core.Tools;
using Xunit;

namespace XL.Core.Tests
{
    /// <summary>Sign-in and the published lists, each test against its own stand-in on 127.0.0.1.</summary>
    public class StandInTests : IDisposable
    {
        /// <summary>
        /// A field initializer runs before the constructor body, so the folder exists when the
        /// server receives it.
        /// </summary>
        readonly string _files = Directory.CreateTempSubdirectory("xl-hosts").FullName;
        readonly StandInServer _server;

        public StandInTests()
        {
            // The second account has non-ASCII characters in both email and password and is signed
            // in by the first test.
            _server = new StandInServer(_files, new[] { ("steve@example.com", "secret", "Steve"), ("jörg@example.com", "schlüssel", "Jörg") });
            // AuthServer takes the address without its trailing slash, while each file host keeps
            // it and adds a source folder that ends in a slash.
            YggdrasilAuthenticator.AuthServer = _server.Address.TrimEnd('/');
            SomethingUseful.MojangHost = _server.Address + "mojang/";
            SomethingUseful.BMCPAPIHost = _server.Address + "bmclapi/";
            SomethingUseful.McbbsHost = _server.Address + "mcbbs/";
        }

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_files, true);
        }

        void Host(string path, string text)
        {
            // Parent folders are created first, since a hosted path may be several levels deep.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(_files, path)));
            File.WriteAllText(Path.Combine(_files, path), text);
        }

        static YggdrasilAuthenticator SignIn(string password)
        {
            var auth = new YggdrasilAuthenticator("steve@example.com", password);
            auth.Authenticate();
            return auth;
        }

        /// <summary>
        /// The mode picks the token operation; no password is sent, only the two tokens.
        /// </summary>
        static YggdrasilAuthenticator Send(Authentication.Authentication mode, string accessToken, string clientToken)
        {
            var auth = new YggdrasilAuthenticator(mode, accessToken, clientToken);
            auth.Authenticate();
            return auth;
        }

        [Fact]
        public void AuthenticateSignsInWithTheRightPasswordOnly()
        {
            var auth = SignIn("secret");
            Assert.Equal("Mojang", auth.GetUserType());
            Assert.Equal("Steve", auth.DisplayName_p);
            Assert.Equal(32, auth.UUID_p.Length);
            Assert.Equal(auth.AccessToken_p, (string)auth.GetResult()["accessToken"]);
            Assert.False(string.IsNullOrEmpty(auth.ClientToken_p));

            // A wrong password leaves the error object as the result, and the client falls back to
            // Legacy with no access token.
            var wrong = SignIn("guess");
            Assert.Equal("ForbiddenOperationException", (string)wrong.GetResult()["error"]);
            Assert.Equal("Legacy", wrong.GetUserType());
            Assert.Null(wrong.AccessToken_p);

            var umlaut = new YggdrasilAuthenticator("jörg@example.com", "schlüssel");
            umlaut.Authenticate();
            Assert.Equal(("Mojang", "Jörg"), (umlaut.GetUserType(), umlaut.DisplayName_p));
        }

        [Fact]
        public void ValidateRefreshInvalidateAndSignout()
        {
            var auth = SignIn("secret");
            var info = new LaunchInfo();
            info.Player.Name = "Steve";
            info.Player.UUID = auth.UUID_p;
            // Launcher.LaunchInfo is static, so this player stays set after the test ends.
            Launcher.LaunchInfo = info;

            var valid = Send(Authentication.Authentication.Validate, auth.AccessToken_p, auth.ClientToken_p);
            Assert.Equal("Mojang", valid.GetUserType());
            Assert.Equal((auth.UUID_p, "Steve", auth.AccessToken_p), (valid.UUID_p, valid.DisplayName_p, valid.AccessToken_p));
            // A token the server does not know validates as Legacy.
            Assert.Equal("Legacy", Send(Authentication.Authentication.Validate, "dead", auth.ClientToken_p).GetUserType());

            var refreshed = Send(Authentication.Authentication.Refresh, auth.AccessToken_p, auth.ClientToken_p);
            Assert.Equal("Mojang", refreshed.GetUserType());
            // Refresh issues a new access token but keeps the client token, id and name, and the
            // old access token no longer validates.
            Assert.NotEqual(auth.AccessToken_p, refreshed.AccessToken_p);
            Assert.Equal((auth.ClientToken_p, auth.UUID_p, "Steve"), (refreshed.ClientToken_p, refreshed.UUID_p, refreshed.DisplayName_p));
            Assert.Equal("Legacy", Send(Authentication.Authentication.Validate, auth.AccessToken_p, auth.ClientToken_p).GetUserType());
            Assert.Equal("Mojang", Send(Authentication.Authentication.Validate, refreshed.AccessToken_p, auth.ClientToken_p).GetUserType());

            // After Invalidate the refreshed token fails validation too.
            Send(Authentication.Authentication.Invalidate, refreshed.AccessToken_p, auth.ClientToken_p);
            Assert.Equal("Legacy", Send(Authentication.Authentication.Validate, refreshed.AccessToken_p, auth.ClientToken_p).GetUserType());

            var again = SignIn("secret");
            // Signout needs a fresh sign-in because every earlier token has been spent by now.
            Send(Authentication.Authentication.Signout, again.AccessToken_p, again.ClientToken_p);
            Assert.Equal("Legacy", Send(Authentication.Authentication.Validate, again.AccessToken_p, again.ClientToken_p).GetUserType());
        }

        const string Manifest = """
            { "latest": { "release": "1.12.2", "snapshot": "18w01a" },
              "versions": [
                { "id": "18w01a", "type": "snapshot", "url": "https://launchermeta.mojang.com/v1/packages/s1/18w01a.json", "releaseTime": "2018-01-03T13:00:00+00:00" },
                { "id": "1.12.2", "type": "release", "url": "https://launchermeta.mojang.com/v1/packages/r1/1.12.2.json", "releaseTime": "2017-09-18T08:39:46+00:00" } ] }
            """;

        [Fact]
        public void VersionListsComeFromEachSourcesHost()
        {
            Host("mojang/mc/game/version_manifest.json", Manifest);
            // The BMCPAPI copy renames the snapshot so results from the two sources can be told
            // apart, and no manifest is hosted for Mcbbs.
            Host("bmclapi/mc/game/version_manifest.json", Manifest.Replace("18w01a", "18w02a"));

            var list = SomethingUseful.GetVersionsListAll(DownloadSource.Mojang);
            Assert.Equal(2, list.Count);
            // Entries are comma-joined as id, type, url, release time and file name; the time is
            // local and formatted in the current culture.
            var fields = list[1].Split(',');
            Assert.Equal(new[] { "1.12.2", "release", "https://launchermeta.mojang.com/v1/packages/r1/1.12.2.json", "1.12.2.json" }, fields.Where((_, i) => i != 3));
            Assert.Equal(DateTimeOffset.Parse("2017-09-18T08:39:46+00:00").LocalDateTime, DateTime.Parse(fields[3], CultureInfo.CurrentCulture));
            Assert.StartsWith("18w02a,snapshot,", SomethingUseful.GetVersionsListAll(DownloadSource.BMCPAPI)[0]);
            // A source with no hosted manifest gives null, not an empty list.
            Assert.Null(SomethingUseful.GetVersionsListAll(DownloadSource.Mcbbs));

            Assert.Equal("https://launchermeta.mojang.com/v1/packages/r1/1.12.2.json", SomethingUseful.JsonUrl("1.12.2", DownloadSource.Mojang));
            Assert.Null(SomethingUseful.JsonUrl("1.0", DownloadSource.Mojang));
            Assert.Null(SomethingUseful.JsonUrl("1.12.2", DownloadSource.Mcbbs));

            // Latest release and latest snapshot are joined by a semicolon, each as id and url.
            Assert.Equal("1.12.2,https://launchermeta.mojang.com/v1/packages/r1/1.12.2.json;18w01a,https://launchermeta.mojang.com/v1/packages/s1/18w01a.json",
                SomethingUseful.GetLatestVersion());
            // For BMCPAPI the urls move onto that host, keeping the path after the original host.
            Assert.Equal($"1.12.2,{_server.Address}bmclapi/v1/packages/r1/1.12.2.json;18w02a,{_server.Address}bmclapi/v1/packages/s1/18w02a.json",
                SomethingUseful.GetLatestVersion(DownloadSource.BMCPAPI));
        }

        [Fact]
        public void ModLoaderBuildsComeFromTheMcbbsHost()
        {
            Host("mcbbs/forge/minecraft/1.12.2", """[ { "build": 2859, "mcversion": "1.12.2", "version": "14.23.5.2859" } ]""");
            Host("mcbbs/optifine/1.12.2", """[ { "mcversion": "1.12.2", "patch": "G5", "type": "HD_U", "filename": "OptiFine_1.12.2_HD_U_G5.jar" } ]""");
            Host("mcbbs/liteloader/list?mcversion=1.12.2", """{ "version": "1.12.2", "build": { "file": "liteloader-1.12.2-SNAPSHOT.jar" } }""");

            // The forge FileName is built as forge-<mc version>-<version>-installer.jar, while
            // optifine and liteloader take theirs from the hosted filename or build file.
            var forge = SomethingUseful.GetVersionsMod("forge", "1.12.2").Single();
            Assert.Equal(("forge", "forge-1.12.2-14.23.5.2859-installer.jar", "2859", "14.23.5.2859"),
                ((string)forge["kind"], (string)forge["FileName"], (string)forge["info"]["build"], (string)forge["info"]["version"]));
            var optifine = SomethingUseful.GetVersionsMod("optifine", "1.12.2").Single();
            Assert.Equal(("optifine", "OptiFine_1.12.2_HD_U_G5.jar", "G5", "HD_U"),
                ((string)optifine["kind"], (string)optifine["FileName"], (string)optifine["info"]["patch"], (string)optifine["info"]["type"]));
            var liteloader = SomethingUseful.GetVersionsMod("liteloader", "1.12.2").Single();
            Assert.Equal(("liteloader", "liteloader-1.12.2-SNAPSHOT.jar", "1.12.2"),
                ((string)liteloader["kind"], (string)liteloader["FileName"], (string)liteloader["info"]["version"]));

            // An unsupported kind and a version with nothing hosted both give an empty result.
            Assert.Empty(SomethingUseful.GetVersionsMod("fabric", "1.12.2"));
            Assert.Empty(SomethingUseful.GetVersionsMod("forge", "1.7.10"));
        }
    }
}
