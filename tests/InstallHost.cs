using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

// The jobs run in child processes that share the machine's process list, so one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CommMdl_Service_Library.Tests
{
    /// <summary>
    /// A throw-away install: its own copy of the InstallUtil stand-in and the library (so its own
    /// appSettings), target, service and all-users folders, run with the stand-ins of stubs/.
    /// </summary>
    sealed class InstallHost : IDisposable
    {
        static readonly string Built = typeof(InstallHost).Assembly
            .GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "HostFolder").Value;

        public readonly string Root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public InstallHost()
        {
            foreach (string name in new[] { "host", "target", "allusers" })
                Directory.CreateDirectory(In(name));
            foreach (string file in new[] { "InstallUtil.exe", "CommMdl_Service_Library.dll" })
                File.Copy(Built + file, In("host/" + file));
        }

        public string In(string path)
        {
            return Path.Combine(Root, path);
        }

        public string Config
        {
            get { return In("host/InstallUtil.exe.config"); }
        }

        string setup;

        /// <summary>From now on InstallUtil is started by the setup stand-in in the media folder.</summary>
        public void SetupMedia()
        {
            Directory.CreateDirectory(In("media"));
            setup = In("media/setup");
            File.Copy(Built + "setup", setup);
        }

        /// <summary>Runs InstallUtil with these options and the library, and waits for it.</summary>
        public void InstallUtil(params string[] options)
        {
            IEnumerable<string> command = new[] { "mono", In("host/InstallUtil.exe") }.Concat(options)
                .Concat(new[] { In("host/CommMdl_Service_Library.dll") });
            if (setup != null) command = new[] { setup }.Concat(command);
            ProcessStartInfo start = new ProcessStartInfo(command.First(),
                string.Join(" ", command.Skip(1).Select(arg => "\"" + arg + "\"")));
            start.UseShellExecute = false;
            start.RedirectStandardError = true;
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["PATH"] = Built + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH");
            start.EnvironmentVariables["LD_LIBRARY_PATH"] = Built;
            start.EnvironmentVariables["ALLUSERSPROFILE"] = In("allusers");
            start.EnvironmentVariables["SC_SERVICE_DB"] = In("services");
            using (Process process = Process.Start(start))
            {
                string errors = process.StandardError.ReadToEnd();
                Assert.True(process.WaitForExit(60000), "InstallUtil did not finish");
                Assert.True(process.ExitCode == 0, errors);
            }
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }
    }
}
