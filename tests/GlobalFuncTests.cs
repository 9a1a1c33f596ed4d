/*
 * Checks two GlobalFunc helpers directly: that GetPathStr leaves a path ending in exactly one
 * backslash, and that CreateShortcut writes no link for the attribute sets given here.
 */
using System.IO;
using Xunit;

namespace CommMdl_Service_Library.Tests
{
    public class GlobalFuncTests
    {
        [Fact]
        public void GetPathStr_EndsPathInOneBackslash()
        {
            Assert.Equal("C:\\Data\\", GlobalFunc.GetPathStr("C:\\Data"));
            // Two trailing backslashes collapse to one, while "C", which holds no backslash at
            // all, comes back unchanged rather than gaining one.
            Assert.Equal("C:\\Data\\", GlobalFunc.GetPathStr("C:\\Data\\\\"));
            Assert.Equal("C", GlobalFunc.GetPathStr("C"));
        }

        [Fact]
        public void CreateShortcut_CreatesNothingWhenFieldEmptyOrWindowStyleInvalid()
        {
            string link = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".lnk");
            GlobalFunc.ShortcutAttr info = new GlobalFunc.ShortcutAttr();
            info.ShortcutPath = link;
            info.TargetPath = "CommMdl_Watch.exe";
            info.Description = "CommMdl_Watch Shortcut";
            info.WorkingDirectory = "";
            info.Arguments = "";
            info.WindowStyle = 1;
            GlobalFunc.CreateShortcut(info);

            // Even with WorkingDirectory filled in, a WindowStyle of 2 must still leave no file at
            // the link path.
            info.WorkingDirectory = Path.GetTempPath();
            info.WindowStyle = 2;
            GlobalFunc.CreateShortcut(info);

            Assert.False(File.Exists(link));
        }
    }
}
