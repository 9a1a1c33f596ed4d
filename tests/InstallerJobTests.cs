/*
 * Runs whole install and uninstall jobs through InstallUtil in a throw-away InstallHost and checks
 * what they leave on disk: one file per registered service in the services folder, the svcName
 * entry in InstallUtil.exe.config, the watchdog copies, and the startup shortcut under the
 * all-users folder.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace CommMdl_Service_Library.Tests
{
    public class InstallerJobTests
    {
        /// <summary>
        /// Returns every svcName value rather than only the first, so a test can tell a replaced
        /// entry from an added one.
        /// </summary>
        static string[] SavedServiceNames(InstallHost host)
        {
            return XDocument.Load(host.Config).Descendants("add")
                .Where(add => (string)add.Attribute("key") == "svcName").Select(add => (string)add.Attribute("value")).ToArray();
        }

        [Fact]
        public void Install_RegistersServiceAndSavesName_Uninstall_RemovesIt()
        {
            using (InstallHost host = new InstallHost())
            {
                string target = host.In("target");
                string service = host.In("services/CommMdl Service");
                host.InstallUtil("/targetdir=" + target, "/servicename=CommMdl Service", "/servicedisplayname=CommMdl Display",
                    "/username=svcuser", "/password=");

                // The expected lines of the service file: binpath joins the target folder and the
                // executable with a backslash, and the empty /password= shows up as password=1.
                Assert.Equal(new[] { "binpath=" + target + "\\CommMdl_Service.exe", "displayname=CommMdl Display",
                    "obj=svcuser", "password=1", "start=auto" }, File.ReadAllLines(service));
                Assert.True(Directory.Exists(host.In("target/LOG")));
                Assert.Equal(new[] { "CommMdl Service" }, SavedServiceNames(host));

                string second = host.In("services/CommMdl Second");
                host.InstallUtil("/targetdir=" + target, "/servicename=CommMdl Second", "/servicedisplayname=CommMdl Display",
                    "/username=svcuser", "/password=secret");
                Assert.True(File.Exists(second));
                // A second install under another name leaves exactly one svcName, holding the new
                // name.
                Assert.Equal(new[] { "CommMdl Second" }, SavedServiceNames(host));

                // Uninstall gets no service name, yet removes CommMdl Second, the name that was
                // saved, and leaves the first service's file in place.
                host.InstallUtil("/u");
                Assert.False(File.Exists(second));
                Assert.True(File.Exists(service));
            }
        }

        static string Startup(InstallHost host)
        {
            // This sits under the folder that InstallHost passes as ALLUSERSPROFILE.
            return host.In("allusers/Microsoft/Windows/Start Menu/Programs/Startup/CommMdl_Watch.lnk");
        }

        [Fact]
        public void InstallFromSetup_CopiesWatchdogWithShortcutAndIni_Uninstall_DeletesShortcut()
        {
            using (InstallHost host = new InstallHost())
            {
                string target = host.In("target");
                host.SetupMedia();
                File.WriteAllText(host.In("media/CommMdl_Watch.exe"), "watchdog");
                // ServiceName=old is expected to become the /servicename value, with Interval and
                // the [Other] section kept in their order.
                File.WriteAllText(host.In("media/WatchApl.ini"), "[UserSettingInfo]\r\nServiceName=old\r\nInterval=5\r\n[Other]\r\nKey=1\r\n");
                host.InstallUtil("/targetdir=" + target, "/servicename=CommMdl", "/servicedisplayname=CommMdl Display",
                    "/username=svcuser", "/password=");

                Assert.Equal("watchdog", File.ReadAllText(host.In("target/CommMdl_Watch.exe")));
                Assert.Equal(new[] { "[UserSettingInfo]", "ServiceName=CommMdl", "Interval=5", "[Other]", "Key=1" },
                    File.ReadAllLines(host.In("target/WatchApl.ini")));
                // The shortcut carries the service name as its arguments and the target folder,
                // with a trailing backslash, as its working directory.
                Assert.Equal(new[] { "Arguments=CommMdl", "Description=CommMdl_Watch Shortcut",
                    "TargetPath=" + target + "\\CommMdl_Watch.exe", "WorkingDirectory=" + target + "\\", "WindowStyle=1" },
                    File.ReadAllLines(Startup(host)));
                Assert.True(File.Exists(host.In("services/CommMdl")));

                host.InstallUtil("/u");
                Assert.False(File.Exists(Startup(host)));
                Assert.False(File.Exists(host.In("services/CommMdl")));
            }
        }

        [Fact]
        public void InstallFromSetup_WithoutBothWatchdogFiles_CopiesNothingButRegistersService()
        {
            using (InstallHost host = new InstallHost())
            {
                host.SetupMedia();
                // Only the ini is placed, without CommMdl_Watch.exe.
                File.WriteAllText(host.In("media/WatchApl.ini"), "[UserSettingInfo]\r\n");
                host.InstallUtil("/targetdir=" + host.In("target"), "/servicename=CommMdl", "/servicedisplayname=CommMdl Display",
                    "/username=svcuser", "/password=");

                // Service registration does not depend on the watchdog files, while neither the
                // ini copy nor the shortcut appears.
                Assert.True(File.Exists(host.In("services/CommMdl")));
                Assert.False(File.Exists(host.In("target/WatchApl.ini")));
                Assert.False(File.Exists(Startup(host)));
            }
        }
    }
}
