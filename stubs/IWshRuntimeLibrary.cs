// Stand-in for the Windows Script Host Object Model interop assembly (IWshRuntimeLibrary) that
// Visual Studio generates on Windows; no package registry serves it. It holds only the members
// that GlobalFunc.CreateShortcut calls, as IUnknown-based COM interfaces with the real interfaces'
// Guids, so that the shell object behind them (the libole32.so stand-in here, Windows there) serves
// them through its vtable in this declaration order.
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    [ComImport, Guid("41904400-BE18-11D3-A28B-00104BC35090"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface WshShell
    {
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object CreateShortcut([MarshalAs(UnmanagedType.BStr)] string PathLink);
    }

    [ComImport, Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWshShortcut
    {
        string Arguments { [param: MarshalAs(UnmanagedType.BStr)] set; }
        string Description { [param: MarshalAs(UnmanagedType.BStr)] set; }
        string TargetPath { [param: MarshalAs(UnmanagedType.BStr)] set; }
        int WindowStyle { set; }
        string WorkingDirectory { [param: MarshalAs(UnmanagedType.BStr)] set; }
        void Save();
    }
}
