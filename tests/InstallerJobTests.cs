using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace CommMdl_Service_Library.Tests
{
    public class InstallerJobTests
    {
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

                Assert.True(InstallHost.WaitFor(() => File.Exists(service) && File.ReadAllText(service).Contains("start=")));
                Assert.Equal(new[] { "binpath=" + target + "\\CommMdl_Service.exe", "displayname=CommMdl Display",
                    "obj=svcuser", "password=1", "start=auto" }, File.ReadAllLines(service));
                Assert.True(Directory.Exists(host.In("target/LOG")));
                Assert.Equal(new[] { "CommMdl Service" }, SavedServiceNames(host));

                string second = host.In("services/CommMdl Second");
                host.InstallUtil("/targetdir=" + target, "/servicename=CommMdl Second", "/servicedisplayname=CommMdl Display",
                    "/username=svcuser", "/password=secret");
                Assert.True(InstallHost.WaitFor(() => File.Exists(second)));
                Assert.Equal(new[] { "CommMdl Second" }, SavedServiceNames(host));

                host.InstallUtil("/u");
                Assert.True(InstallHost.WaitFor(() => !File.Exists(second)));
                Assert.True(File.Exists(service));
            }
        }
    }
}
