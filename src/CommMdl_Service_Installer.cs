/*
 * Registers and configures a Windows service as a custom installer step. After install, it copies
 * a watcher program and its INI file from the folder of the running setup process into the target
 * folder. It then adds an all-users Startup shortcut that passes the service name to the watcher,
 * stops, deletes and recreates the service through cmd.exe, and saves the service name in
 * appSettings. After uninstall, it removes the shortcut, reads that saved name back and uses it to
 * stop and delete the service, so it depends on the install step having saved the name.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace CommMdl_Service_Library
{
    /// <summary>
    /// 커스텀 설치 작업을 수행하는 클래스
    /// </summary>
    [RunInstaller(true)]
    public class CommMdl_Service_Installer : Installer
    {
        private System.ComponentModel.IContainer components;

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section,
               string key, string val, string filePath);

        /// <summary>
        /// 사용 중인 구성 요소를 정리합니다.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 이 호출을 수정하지 마십시오.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        /// <summary>
        /// 생성자
        /// </summary>
        public CommMdl_Service_Installer()
        {
            InitializeComponent();
            // Both handlers run after the base Installer's own install and uninstall steps, not in
            // place of them.
            this.AfterInstall += new InstallEventHandler(CommMdl_Service_AfterInstall);
            this.AfterUninstall += new InstallEventHandler(CommMdl_Service_AfterUninstall);
        }

        /// <summary>
        /// 명령줄 인자에서 큰따옴표를 제거합니다.
        /// </summary>
        private static string StripQuote(string value)
        {
            // Each value is later placed inside quotes in the cmd template, so a quote inside it
            // would end the argument early; for example, "My Svc" with quotes becomes My Svc and
            // is then wrapped once.
            return value == null ? value : value.Replace("\"", "");
        }

        private void CommMdl_Service_AfterInstall(object o, InstallEventArgs e)
        {   
            // Context.Parameters holds the values passed to the installer; file names below are
            // appended directly to the normalized folder, with no separator added.
            string targetdir = Context.Parameters["targetdir"];
            targetdir = GlobalFunc.GetPathStr(targetdir);   // _서비스 루트 경로 
            string targetdirFile = targetdir + "CommMdl_Service.exe";  //서비스 실행 파일

            string svcName = Context.Parameters["servicename"];
            string svcDisplayName = Context.Parameters["servicedisplayname"];
            string svcUserID = Context.Parameters["username"];
            string svcUserPassword = Context.Parameters["password"];
            // An empty password is replaced by "1" before it goes into the sc create command.
            if (svcUserPassword.Length == 0) svcUserPassword = "1";

            // 설치 중인 설비 프로그램 경로 참조     
            Process[] process = Process.GetProcesses();
            string commmdlFolder = "";
            string iniFilePath = "";

            // Every process is checked; if several match, the last one enumerated sets the folder,
            // and if none match, the folder stays empty and the paths below start with a
            // backslash.
            foreach (Process p in process)
            {                
                if (p.ProcessName.ToLower().Equals("setup") ||
                    p.ProcessName.ToLower().Equals("commmdl_setup"))                
                {
                    // The folder is the executable path up to its last separator, so
                    // C:\Setup\setup.exe gives C:\Setup.
                    int lastindex = p.MainModule.FileName.LastIndexOf(Path.DirectorySeparatorChar);
                    commmdlFolder = p.MainModule.FileName.Substring(0, lastindex);
                }
            }
            
            iniFilePath = commmdlFolder + "\\WatchApl.ini";
            commmdlFolder = commmdlFolder + "\\CommMdl_Watch.exe";

            string targetWatchExeFile;
            targetWatchExeFile = targetdir + "CommMdl_Watch.exe";
            string targetWatchIniFile;
            targetWatchIniFile = targetdir + "WatchApl.ini";                              

            // The copy, shortcut and INI update happen only when both source files exist; the
            // service is registered below either way.
            if (File.Exists(commmdlFolder) && File.Exists(iniFilePath))
            {
                // Overwrite is true so files left by an earlier install are replaced.
                File.Copy(commmdlFolder, targetWatchExeFile, true);     // 감시 프로그램 및 INI 파일 복사                
                File.Copy(iniFilePath, targetWatchIniFile, true);
                
                // 윈도우 시작 프로그램 목록에 프로그램 바로가기 생성
                GlobalFunc.ShortcutAttr info = new GlobalFunc.ShortcutAttr();
                info.ShortcutPath = GlobalFunc.GetAllUsersFolderPath(Environment.SpecialFolder.Startup);
                info.ShortcutPath = GlobalFunc.GetPathStr(info.ShortcutPath);
                info.ShortcutPath += "CommMdl_Watch.lnk";
                info.TargetPath = targetdir + "CommMdl_Watch.exe";
                info.Arguments = svcName;   // 컴퓨터 시작 시 서비스 이름 전달.
                info.WorkingDirectory = targetdir;
                info.Description = "CommMdl_Watch Shortcut";
                info.WindowStyle = 1; // SW_NORMAL
                GlobalFunc.CreateShortcut(info);

                // The name goes into the copied INI in the target folder, not the source one,
                // under the UserSettingInfo section.
                WritePrivateProfileString("UserSettingInfo", "ServiceName",
                                                svcName, targetWatchIniFile);
            }

            //Command Meddleware 서비스 재기동 
            string szTemplateCMD;
            // The commands are joined with "&", so each runs even if the previous one fails. That
            // lets create run on a first install, when there is nothing to stop or delete. sc
            // needs the space after each "name=". The exit code is that of sc create.
            szTemplateCMD = "net stop \"{0}\" & sc delete \"{0}\" & sc create \"{0}\" binpath= \"{1}\" displayname= \"{2}\" obj= \"{3}\" password= \"{4}\" start= auto";

            string szCommand;
            szCommand = string.Format(szTemplateCMD, StripQuote(svcName), StripQuote(targetdirFile), StripQuote(svcDisplayName), StripQuote(svcUserID), StripQuote(svcUserPassword));
            int exitCode = GlobalFunc.ExcuteCmd(szCommand);
            // A nonzero code aborts the install, so the log folder and appSettings steps are
            // skipped.
            if (exitCode != 0)
                throw new InstallException("The service could not be registered: cmd.exe exited with " + exitCode);

            //로그 폴더 만들기
            string targetLogFolder = targetdir + "LOG\\";
            if (!Directory.Exists(targetLogFolder))
            {
                Directory.CreateDirectory(targetLogFolder);
            }

            // ConfigurationUserLevel.None opens the configuration file of the running executable,
            // not a per-user one.
            Configuration configuration = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            bool bExist = false;

            // The loop only decides between updating the existing svcName key and adding a new
            // one.
            foreach (string sKey in configuration.AppSettings.Settings.AllKeys)
            {
                if ("svcName".CompareTo(sKey) == 0) { bExist = true; break; }
            }

            if (bExist)
            {
                configuration.AppSettings.Settings["svcName"].Value = svcName;
            }
            else
            {
                configuration.AppSettings.Settings.Add("svcName", svcName);
            }

            // Only changed settings are written; RefreshSection makes later reads in this process
            // load the file again.
            configuration.Save(ConfigurationSaveMode.Modified);
            System.Configuration.ConfigurationManager.RefreshSection("appSettings"); // Refresh비주얼스튜디오 항목체크(App.Config)를 최초 1회 하기위해 
        }
    
        private void CommMdl_Service_AfterUninstall(object o, InstallEventArgs e)
        {
            // 윈도우 시작 목록에 바로가기가 있으면 삭제
            string targetShortcutExeFile;
            // This builds the same path the install step used: the all-users Startup folder plus
            // CommMdl_Watch.lnk.
            targetShortcutExeFile = GlobalFunc.GetAllUsersFolderPath(Environment.SpecialFolder.Startup);
            targetShortcutExeFile = GlobalFunc.GetPathStr(targetShortcutExeFile);
            targetShortcutExeFile += "CommMdl_Watch.lnk";
            
            // The check lets uninstall go on when no shortcut was made, as when the watcher files
            // were missing at install.
            if (File.Exists(targetShortcutExeFile))
            {
                File.Delete(targetShortcutExeFile);
            }

            // Refreshing first makes the name come from the saved file rather than from a value
            // cached in this process.
            System.Configuration.ConfigurationManager.RefreshSection("appSettings");

            // If no svcName was saved, this is null; StripQuote passes null through and
            // string.Format puts an empty string in its place.
            string svcNameUninstall = System.Configuration.ConfigurationManager.AppSettings["svcName"];
            string szTemplateCMD;
            szTemplateCMD = "net stop \"{0}\" & sc delete \"{0}\"";

            string szCommand;
            szCommand = string.Format(szTemplateCMD, StripQuote(svcNameUninstall));
            // The exit code is ignored, so a service that is already stopped or removed does not
            // fail the uninstall.
            GlobalFunc.ExcuteCmd(szCommand);
        }
    }    
}
