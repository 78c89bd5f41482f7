using System;
using System.Runtime.InteropServices;

namespace Growing.AuthorwareCore.Helpers
{
    /// <summary>
    /// SIIGBF flags of IShellItemImageFactory.GetImage (the ones used).
    /// </summary>
    [Flags]
    public enum ThumbnailOptions
    {
        IconOnly = 0x04,
        ThumbnailOnly = 0x08
    }

    /// <summary>
    /// HRESULT value the thumbnail code checks.
    /// </summary>
    public enum HResult
    {
        Ok = 0x0000
    }

    /// <summary>
    /// Shell item (shobjidl.h).
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("43826d1e-e718-42ee-bc55-a1e261c37bfe")]
    internal interface IShellItem
    {
        void BindToHandler(IntPtr pbc, [MarshalAs(UnmanagedType.LPStruct)] Guid bhid, [MarshalAs(UnmanagedType.LPStruct)] Guid riid, out IntPtr ppv);
        void GetParent(out IShellItem ppsi);
        void GetDisplayName(uint sigdnName, out IntPtr ppszName);
        void GetAttributes(uint sfgaoMask, out uint psfgaoAttribs);
        void Compare(IShellItem psi, uint hint, out int piOrder);
    }

    /// <summary>
    /// Returns a thumbnail or icon bitmap (HBITMAP) of a shell item.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("bcc18b79-ba16-442f-80c4-8a59c30c463b")]
    internal interface IShellItemImageFactory
    {
        [PreserveSig]
        HResult GetImage([In, MarshalAs(UnmanagedType.Struct)] NativeSize size, [In] ThumbnailOptions flags, [Out] out IntPtr phbm);
    }
}
