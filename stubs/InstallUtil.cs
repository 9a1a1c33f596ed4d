// Stand-in for Windows' InstallUtil.exe, the host that loads an assembly's installers. Mono's
// installutil passes no parameters and Mono's Installer raises no events, so this program does what
// InstallUtil and Installer.Install/Uninstall do on Windows for the after-install and
// after-uninstall steps: it takes InstallUtil's command line (/key=value parameters, /u to
// uninstall, and the assembly's path), creates each [RunInstaller(true)] class of the assembly,
// sets its Context from that command line and raises its AfterInstall or AfterUninstall event.
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;

namespace InstallUtil
{
    class Program
    {
        static int Main(string[] args)
        {
            // Options start with "/", as on Windows; a path here does too, so an argument that
            // names a file is an assembly.
            string[] assemblies = args.Where(File.Exists).ToArray();

            // Mono's InstallContext keeps the "/" in each key and lowers the case of each value, so
            // the parameters are parsed here as Windows does: /key=value, and a bare /key is "true".
            InstallContext context = new InstallContext();
            foreach (string arg in args.Except(assemblies).Where(arg => arg.StartsWith("/")))
            {
                int equals = arg.IndexOf('=');
                if (equals < 0) context.Parameters[arg.Substring(1)] = "true";
                else context.Parameters[arg.Substring(1, equals - 1)] = arg.Substring(equals + 1);
            }
            string raise = context.IsParameterTrue("u") ? "OnAfterUninstall" : "OnAfterInstall";
            int raised = 0;

            foreach (Type type in assemblies.SelectMany(path => Assembly.LoadFrom(path).GetTypes()))
            {
                RunInstallerAttribute run = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
                if (run == null || !run.RunInstaller || !typeof(Installer).IsAssignableFrom(type)) continue;

                Installer installer = (Installer)Activator.CreateInstance(type);
                installer.Context = context;
                try
                {
                    typeof(Installer).GetMethod(raise, BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(installer, new object[] { new Hashtable() });
                    raised++;
                }
                catch (TargetInvocationException ex)
                {
                    Console.Error.WriteLine(ex.InnerException);
                    return 1;
                }
            }
            if (raised == 0)
            {
                Console.Error.WriteLine("InstallUtil: no installer found; usage: InstallUtil [/u] [/key=value ...] assembly");
                return 1;
            }
            return 0;
        }
    }
}
