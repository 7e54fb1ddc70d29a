/*
 * Tests ServerAddressUtil against the server_address_setting.json file next to the test binaries.
 * One test seeds a version 1.0 file, points the checker URL at a local server on port 80, and
 * checks both the query sent and the server list saved from the answer. The other test seeds
 * unparseable text, then checks that the update fails and that loading falls back to version 0.0
 * with no servers. Each instance captures the configured checker URL on construction; Dispose
 * restores it and deletes the file.
 */
using System;
using System.IO;
using lorlano;
using Xunit;

namespace Fenvonix.Tests.Lorlano
{
    /// <summary>
    /// lorlano의 서버주소 목록 (server_address_setting.json). 같은 파일을 쓰는 테스트는 이 컬렉션에 둔다.
    /// </summary>
    [Collection("server_address_setting.json")]
    public class ServerAddressUtilTests : IDisposable
    {
        private static readonly string SettingFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "server_address_setting.json");
        /// <summary>
        /// Read when the test class is constructed, before any test changes the setting, so Dispose
        /// can put back the value the application had.
        /// </summary>
        private readonly string checkerUrl = lorlano.Properties.Settings.Default.ServerAddressCheckerUrl;

        public void Dispose()
        {
            lorlano.Properties.Settings.Default.ServerAddressCheckerUrl = checkerUrl;
            File.Delete(SettingFile);
        }

        [Fact]
        public void UpdateSettingFile_StoresCheckersList_LoadServerDataFindsServerByName()
        {
            File.WriteAllText(SettingFile, "{\"ver\":\"1.0\",\"servers\":[]}");
            // ServerAddressUtil always asks port 80
            lorlano.Properties.Settings.Default.ServerAddressCheckerUrl = "http://127.0.0.1/serverinfo/server-address-checker.php";

            // The answer wraps the new list under data with success true: version 1.1 and one
            // server with both host and host_back set.
            using (var checker = new LocalHttpServer("{\"success\":true,\"data\":{\"ver\":\"1.1\",\"servers\":[" +
                "{\"name\":\"psms.ralnetia.co\",\"host\":\"127.0.0.1:8080\",\"host_back\":\"127.0.0.2\"}]}}", 80))
            {
                Assert.True(ServerAddressUtil.UpdateSettingFile("shop1"));
                checker.WaitServed();
                Assert.Equal("GET", checker.Method);
                // The query carries the version from the seeded file (1.0) and the user passed to
                // UpdateSettingFile (shop1).
                Assert.Equal("/serverinfo/server-address-checker.php?ver=1.0&user=shop1", checker.PathAndQuery);
            }

            // The listener is closed by now, so these values can only come from the file that
            // UpdateSettingFile wrote.
            ServerDataInfo data = ServerAddressUtil.LoadServerData();
            Assert.Equal("1.1", data.ver);
            ServerInfo server = data.GetServerByName("psms.ralnetia.co");
            Assert.Equal("127.0.0.1:8080", server.host);
            Assert.Equal("127.0.0.2", server.host_back);
            Assert.Null(data.GetServerByName("was.ralnetia.co"));
        }

        [Fact]
        public void UpdateSettingFile_BrokenFile_FailsWithoutRequest_LoadGivesEmptyList()
        {
            File.WriteAllText(SettingFile, "{ver: broken");
            lorlano.Properties.Settings.Default.ServerAddressCheckerUrl = "http://127.0.0.1/serverinfo/server-address-checker.php";

            // No LocalHttpServer is started in this test; the expected false comes with the file
            // unreadable and nothing listening.
            Assert.False(ServerAddressUtil.UpdateSettingFile(""));

            ServerDataInfo data = ServerAddressUtil.LoadServerData();
            // Version 0.0 with an empty list is what LoadServerData gives when the file cannot be
            // parsed.
            Assert.Equal("0.0", data.ver);
            Assert.Empty(data.servers);
            Assert.Null(data.GetServerByName("psms.ralnetia.co"));
        }
    }
}
