/*
 * Declares three COM interfaces: a dual interface that DorraLix exposes so script in a hosted page
 * can call into it, and two imported IUnknown interfaces, a service provider and an internet
 * security manager, through which managed code calls native objects. For the imported ones the
 * member order must match the native vtable, so methods cannot be reordered or removed, even ones
 * that are never called.
 */
namespace DorraLix
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Dual means callers can bind late through IDispatch, as script does, or early through the
    /// vtable. The fixed Guid keeps the interface identity stable for registered COM clients.
    /// </summary>
    [ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsDual), Guid("69DF4DA3-1EBB-47e6-9A8C-A46BEDF2DBD0")]
    internal interface InterfaceWB // parameters are of defined types (SysInt & BStr) so that they'll match exactly the JS call
    {
        string GetBankIdList(string pRowEndCharacter);

        string GetBankIdListWide();

        /// <summary>
        /// SysInt marshals the 32-bit managed int as a pointer-sized native integer, so on a 64-bit
        /// process the value is widened.
        /// </summary>
        string GetAccountNumber([MarshalAs(UnmanagedType.SysInt)] int pBankId, [MarshalAs(UnmanagedType.BStr)] string pCurrencyCode);

        /// <summary>
        /// Same as GetBankPages but with no end date parameter.
        /// </summary>
        string GetBankPages2([MarshalAs(UnmanagedType.SysInt)] int pBankId, [MarshalAs(UnmanagedType.SysInt)] int pStartDate, [MarshalAs(UnmanagedType.BStr)] string pAccountNumber, [MarshalAs(UnmanagedType.VariantBool)] bool pEnableChooseAccount, [MarshalAs(UnmanagedType.BStr)] string pCurrencyCode);

        string GetBankPages([MarshalAs(UnmanagedType.SysInt)] int pBankId, [MarshalAs(UnmanagedType.SysInt)] int pStartDate, [MarshalAs(UnmanagedType.SysInt)] int pEndDate, [MarshalAs(UnmanagedType.BStr)] string pAccountNumber, [MarshalAs(UnmanagedType.VariantBool)] bool pEnableChooseAccount, [MarshalAs(UnmanagedType.BStr)] string pCurrencyCode);

        /// <summary>
        /// VariantBool marshals true as the 16-bit VARIANT_BOOL value -1 and false as 0.
        /// </summary>
        string GetBankAndCCPages([MarshalAs(UnmanagedType.VariantBool)] bool pComCall, [MarshalAs(UnmanagedType.SysInt)] int pBankId, [MarshalAs(UnmanagedType.SysInt)] int pStartDate, [MarshalAs(UnmanagedType.SysInt)] int pEndDate, [MarshalAs(UnmanagedType.BStr)] string pAccountNumber, [MarshalAs(UnmanagedType.VariantBool)] bool pEnableChooseAccount, [MarshalAs(UnmanagedType.BStr)] string pCurrencyCode, [MarshalAs(UnmanagedType.BStr)] string pCCIdentification, [MarshalAs(UnmanagedType.VariantBool)] bool pSaveAsPDF, [MarshalAs(UnmanagedType.VariantBool)] bool pPrint);

        void FormWB_Focus();
    }

    /// <summary>
    /// COM IServiceProvider, not System.IServiceProvider; inside DorraLix this name hides the system
    /// one.
    /// </summary>
    [ComImport, Guid("6D5140C1-7436-11CE-8034-00AA006009FA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IServiceProvider
    {
        /// <summary>
        /// Without PreserveSig a failing HRESULT is thrown as a COMException, so ppvObject is only
        /// read after a successful call.
        /// </summary>
        void QueryService(ref Guid guidService, ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out object ppvObject);
    }

    [ComImport, Guid("79EAC9EE-BAF9-11CE-8C82-00AA004BA90B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IInternetSecurityManager
    {
        [PreserveSig]
        int SetSecuritySite([In] IntPtr pSite);
        [PreserveSig]
        int GetSecuritySite([Out] IntPtr pSite);
        [PreserveSig]
        int MapUrlToZone([In, MarshalAs(UnmanagedType.LPWStr)] string pwszUrl, out uint pdwZone, uint dwFlags);
        [PreserveSig]
        int GetSecurityId([MarshalAs(UnmanagedType.LPWStr)] string pwszUrl, [MarshalAs(UnmanagedType.LPArray)] byte[] pbSecurityId, ref uint pcbSecurityId, uint dwReserved);
        [PreserveSig]
        int ProcessUrlAction([In, MarshalAs(UnmanagedType.LPWStr)] string pwszUrl, uint dwAction, out byte pPolicy, uint cbPolicy, byte pContext, uint cbContext, uint dwFlags, uint dwReserved);
        [PreserveSig]
        int QueryCustomPolicy([In, MarshalAs(UnmanagedType.LPWStr)] string pwszUrl, ref Guid guidKey, ref byte ppPolicy, ref uint pcbPolicy, ref byte pContext, uint cbContext, uint dwReserved);
        [PreserveSig]
        int SetZoneMapping(uint dwZone, [In, MarshalAs(UnmanagedType.LPWStr)] string lpszPattern, uint dwFlags);
        [PreserveSig]
        int GetZoneMappings(uint dwZone, out System.Runtime.InteropServices.ComTypes.IEnumString ppenumString, uint dwFlags);
    }
}
