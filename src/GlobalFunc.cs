using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics;
using IWshRuntimeLibrary;

namespace CommMdl_Service_Library
{
    class GlobalFunc
    {
        /// <summary>
        /// Field values for one shortcut; the struct is copied when passed into CreateShortcut.
        /// </summary>
        public struct ShortcutAttr
        {
            public String ShortcutPath;
            public String TargetPath;
            public String Description;
            public String WorkingDirectory;
            public String Arguments;
            public int WindowStyle;
        }

        /// <summary>
        /// Windows path length limit, used as the buffer size for the shell call.
        /// </summary>
        private const int MAX_PATH = 260;

        //아래 링크 참조
        //http://pinvoke.net/default.aspx/Enums/CSIDL.html
        //http://pinvoke.net/default.aspx/shell32.SHGetFolderPath
        public enum SpecialFolderCSIDL
        {
            CSIDL_DESKTOP = 0x0000,// <desktop>
            CSIDL_INTERNET,        // Internet Explorer (icon on desktop)
            CSIDL_PROGRAMS,        // Start Menu\Programs
            CSIDL_CONTROLS,        // My Computer\Control Panel
            CSIDL_PRINTERS,        // My Computer\Printers
            CSIDL_PERSONAL,        // My Documents
            CSIDL_FAVORITES,       // <user name>\Favorites
            CSIDL_STARTUP,         // Start Menu\Programs\Startup
            CSIDL_RECENT,          // <user name>\Recent
            CSIDL_SENDTO,          // <user name>\SendTo
            CSIDL_BITBUCKET,       // <desktop>\Recycle Bin
            CSIDL_STARTMENU,       // <user name>\Start Menu
            /// <summary>
            /// Explicit values restart the numbering here and at 0x0010, so each later member gets
            /// the shell's number by counting on. Inserting or removing a member shifts every value
            /// after it and sends a different folder ID to SHGetFolderPath.
            /// </summary>
            CSIDL_MYMUSIC = 0x000D,// "My Music" folder = 13
            CSIDL_DESKTOPDIRECTORY = 0x0010,// <user name>\Desktop = 16
            CSIDL_DRIVES,          // My Computer
            CSIDL_NETWORK,         // Network Neighborhood (My Network Places)
            CSIDL_NETHOOD,         // <user name>\nethood
            CSIDL_FONTS,
            CSIDL_TEMPLATES,
            CSIDL_COMMON_STARTMENU, // All Users\Start Menu
            CSIDL_COMMON_PROGRAMS,  // All Users\Start Menu\Programs
            CSIDL_COMMON_STARTUP,   // All Users\Startup
            CSIDL_COMMON_DESKTOPDIRECTORY,  // All Users\Desktop
            CSIDL_APPDATA,          // <user name>\Application Data
            CSIDL_PRINTHOOD,        // <user name>\PrintHood
            CSIDL_LOCAL_APPDATA,    // <user name>\Local Settings\Applicaiton Data (non roaming)
            CSIDL_ALTSTARTUP,       // non localized startup
            CSIDL_COMMON_ALTSTARTUP,// non localized common startup
            CSIDL_COMMON_FAVORITES,
            CSIDL_INTERNET_CACHE,
            CSIDL_COOKIES,
            CSIDL_HISTORY,
            CSIDL_COMMON_APPDATA,   // All Users\Application Data
            CSIDL_WINDOWS,          // GetWindowsDirectory()
            CSIDL_SYSTEM,           // GetSystemDirectory()
            CSIDL_PROGRAM_FILES,    // C:\Program Files
            CSIDL_MYPICTURES,       // My Pictures
            CSIDL_PROFILE,          // USERPROFILE
            CSIDL_SYSTEMX86,        // x86 system directory on RISC
            CSIDL_PROGRAM_FILESX86, // x86 C:\Program Files on RISC
            CSIDL_PROGRAM_FILES_COMMON, // C:\Program Files\Common
            CSIDL_PROGRAM_FILES_COMMONX86, // x86 Program Files\Common on RISC
            CSIDL_COMMON_TEMPLATES, // All Users\Templates
            CSIDL_COMMON_DOCUMENTS, // All Users\Documents
            CSIDL_COMMON_ADMINTOOLS, // All Users\Start Menu\Programs\Administrative Tools
            CSIDL_ADMINTOOLS,       // <user name>\Start Menu\Programs\Administrative Tools
            CSIDL_CONNECTIONS,      // Network and Dial-up Connections
        }

        /// <summary>
        /// The folder ID is passed as the enum's int value, so the enum numbers must match the
        /// shell's CSIDL numbers.
        /// </summary>
        [DllImport("shell32.dll")]
        static extern int SHGetFolderPath(
            IntPtr hwndOwner, SpecialFolderCSIDL nFolder, IntPtr hToken, UInt32 dwFlags,
            [Out] StringBuilder pszPath);

        /// <summary>
        /// Maps a .NET special folder to a shell folder ID, preferring the all-users variant where
        /// a case names one, and returns its path on this machine.
        /// </summary>
        public static string GetAllUsersFolderPath(Environment.SpecialFolder specialFolder)
        {
            SpecialFolderCSIDL csidl;

            //먼저 All Users 폴더의 CSIDL을 찾는다. 
            switch (specialFolder)
            {
                case Environment.SpecialFolder.ApplicationData:
                    csidl = SpecialFolderCSIDL.CSIDL_APPDATA;
                    break;
                case Environment.SpecialFolder.CommonApplicationData:
                    csidl = SpecialFolderCSIDL.CSIDL_COMMON_APPDATA;
                    break;
                case Environment.SpecialFolder.CommonProgramFiles:
                    csidl = SpecialFolderCSIDL.CSIDL_PROGRAM_FILES_COMMON;
                    break;
                case Environment.SpecialFolder.Cookies:
                    csidl = SpecialFolderCSIDL.CSIDL_COOKIES;
                    break;
                // Desktop and DesktopDirectory both resolve to the all-users desktop folder.
                case Environment.SpecialFolder.Desktop:
                    csidl = SpecialFolderCSIDL.CSIDL_COMMON_DESKTOPDIRECTORY;
                    break;
                case Environment.SpecialFolder.DesktopDirectory:
                    csidl = SpecialFolderCSIDL.CSIDL_COMMON_DESKTOPDIRECTORY;
                    break;
                case Environment.SpecialFolder.Favorites:
                    csidl = SpecialFolderCSIDL.CSIDL_COMMON_FAVORITES;
                    break;
                case Environment.SpecialFolder.History:
                    csidl = SpecialFolderCSIDL.CSIDL_HISTORY;
                    break;
                case Environment.SpecialFolder.InternetCache:
                    csidl = SpecialFolderCSIDL.CSIDL_INTERNET_CACHE;
                    break;
                case Environment.SpecialFolder.LocalApplicationData:
                    csidl = SpecialFolderCSIDL.CSIDL_LOCAL_APPDATA;
                    break;
                case Environment.SpecialFolder.MyComputer:
                    csidl = SpecialFolderCSIDL.CSIDL_DRIVES;
                    break;
                case Environment.SpecialFolder.Personal:
                    csidl = SpecialFolderCSIDL.CSIDL_COMMON_DOCUMENTS;
                    break;
                case Environment.SpecialFolder.MyMusic:
                    csidl = SpecialFolderCSIDL.CSIDL_MYMUSIC;
                    break;
                case Environment.SpecialFolder.MyPictures:
                    csidl = SpecialFolderCSIDL.CSIDL_MYPICTURES;
                    break;
                case Environment.SpecialFolder.ProgramFiles:
                    csidl = SpecialFolderCSIDL.CSIDL_PROGRAM_FILES;
                    break;
                case Environment.SpecialFolder.Programs:
                    csidl = SpecialFolderCSIDL.CSIDL_COMMON_PROGRAMS;
                    break;
                case Environment.SpecialFolder.Recent:
                    csidl = SpecialFolderCSIDL.CSIDL_RECENT;
                    break;
                case Environment.SpecialFolder.SendTo:
                    csidl = SpecialFolderCSIDL.CSIDL_SENDTO;
                    break;
                case Environment.SpecialFolder.StartMenu:
                    csidl = SpecialFolderCSIDL.CSIDL_COMMON_STARTMENU;
                    break;
                case Environment.SpecialFolder.Startup:
                    csidl = SpecialFolderCSIDL.CSIDL_COMMON_STARTUP;
                    break;
                case Environment.SpecialFolder.System:
                    csidl = SpecialFolderCSIDL.CSIDL_SYSTEM;
                    break;
                case Environment.SpecialFolder.Templates:
                    csidl = SpecialFolderCSIDL.CSIDL_COMMON_TEMPLATES;
                    break;
                // Any folder without a case here falls back to the shared Documents folder, not an
                // error.
                default:
                    csidl = SpecialFolderCSIDL.CSIDL_COMMON_DOCUMENTS;
                    break;
            }

            // SHGetFolderPath writes into a caller buffer of at least MAX_PATH characters, so the
            // capacity must stay at 260 or more.
            StringBuilder path = new StringBuilder(MAX_PATH);
            //특정 폴더의 실제 경로를 가져온다. 
            SHGetFolderPath(IntPtr.Zero, csidl, IntPtr.Zero, 0, path);

            // The call's result code is not checked, so if the lookup fails the returned string
            // may be empty.
            return path.ToString();
        }

        public static void CreateShortcut(ShortcutAttr atr)
        {
            // Every string field except Arguments must be non-empty, or the method returns without
            // creating anything; a null field throws instead of returning. WindowStyle must be a
            // WSH show value: 1 normal, 3 maximized or 7 minimized.
            if (atr.ShortcutPath.Length <= 0 || atr.TargetPath.Length <= 0 || atr.Description.Length <= 0 || atr.WorkingDirectory.Length <= 0
                || (atr.WindowStyle != 1 && atr.WindowStyle != 3 && atr.WindowStyle != 7)) return;

            //Shell Object CLSID
            Guid ShellClsid = new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8");

            // The shell object is created from its CLSID through late binding, then cast to the
            // interop interface.
            var shell = (WshShell)Activator.CreateInstance(Type.GetTypeFromCLSID(ShellClsid));
            IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(atr.ShortcutPath);

            shortcut.TargetPath = atr.TargetPath;
            shortcut.WindowStyle = atr.WindowStyle;
            shortcut.Description = atr.Description;
            shortcut.WorkingDirectory = atr.WorkingDirectory;
            // Arguments must still be non-null, since its Length is read; an empty value leaves
            // the shortcut's arguments unset.
            if (atr.Arguments.Length > 0) shortcut.Arguments = atr.Arguments;

            // Nothing is written to disk until Save runs, so every property must be set before
            // this call.
            shortcut.Save();
        }

        public static int ExcuteCmd(String cmd)
        {
            // An empty command does nothing and succeeds; a null command throws.
            if (cmd.Length <= 0) return 0;

            Process p = new Process();
            p.StartInfo.FileName = "cmd.exe"; //(2) 명령어를 보낼 cmd.exe 를 실행한다. 
            p.StartInfo.UseShellExecute = false; //(3) cmd창을 띄우지 않고 백그라운드에서 실행하기 위해 Shell을 사용하지 않는다. 
            p.StartInfo.RedirectStandardInput = true; //(4) cmd창에 명령어를 입력할 수 있도록 표준 입력을 허용한다. 
            p.StartInfo.RedirectStandardOutput = true; //(5) 표준 출력을 리디렉션한다. 
            p.StartInfo.RedirectStandardError = true; //(6) 표준 에러를 리디렉션한다. 
            p.StartInfo.CreateNoWindow = true; //(7) cmd창을 띄우지 않는다. 
            // No window appears because UseShellExecute is false and CreateNoWindow is true.
            p.Start();
            p.StandardInput.WriteLine(cmd); //(9) cmd창에 명령을 보낸다. 
            // Closing the input ends cmd.exe after the command. Its output and error are read to
            // the end, so that a full pipe never blocks it, and its exit code, the last command's,
            // is returned once it has finished.
            p.StandardInput.Close();
            p.StandardError.ReadToEndAsync();
            p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            int exitCode = p.ExitCode;
            p.Close();
            return exitCode;
        }

        public static String GetPathStr(String str)
        {
            // Strings shorter than two characters come back unchanged, so "C" gets no backslash
            // added; a null string throws here.
            if (str.Length >= 2)
            {
                // Only one of two trailing backslashes is dropped, so "C:\Data\\" becomes
                // "C:\Data\", while a path with three trailing backslashes still ends in two.
                if ("\\\\".CompareTo(str.Substring(str.Length - 2)) == 0)
                    str = str.Substring(0, str.Length - 1);
                else if ("\\".CompareTo(str.Substring(str.Length - 1)) != 0)
                    str = str + "\\";
            }
            return str;
        }
    }
}
