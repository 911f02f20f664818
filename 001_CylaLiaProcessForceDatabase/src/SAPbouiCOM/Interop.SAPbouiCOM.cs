namespace SAPbouiCOM
{
    using System;
    using System.Runtime.InteropServices;
    
    /// <summary>
    /// Indicates the status bar message type.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("26433FA4-6CB5-4A57-AD75-E0AD6564EA68")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute("6048236A-956D-498D-A6F1-9C81C13AB6E8", "SAPbouiCOM.BoStatusBarMessageType")]
    public enum BoStatusBarMessageType
    {
        
        /// <summary>
        /// None is -1, so the values are not a zero-based range.
        /// </summary>
        smt_None = -1,
        
        smt_Warning = 1,
        
        smt_Error = 2,
        
        smt_Success = 3,
    }


    /// <summary>
    /// Provides the set of available durations, in seconds, for an information message displayed in a status bar.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("370D697D-3383-4AE2-B5C9-8CDD1A9296C3")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute("6048236A-956D-498D-A6F1-9C81C13AB6E8", "SAPbouiCOM.BoMessageTime")]
    public enum BoMessageTime
    {
        
        /// <summary>
        /// Values are the display durations in seconds: 5, 20 and 50.
        /// </summary>
        bmt_Short = 5,
        
        bmt_Medium = 20,
        
        bmt_Long = 50,
    }


    /// <summary>
    /// Represents the status bar.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("C1DC17AD-B039-4E27-87C2-84F7EC82313F")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    public interface IStatusBar
    {
        
        /// <summary>
        /// Displays an information message in the status bar for a specified duration with a chosen message type.
        /// </summary>
        /// <param name="Text">Text to display in the status bar.</param>
        /// <param name="Seconds">Number of seconds to display text.</param>
        /// <param name="Type">Type of message.</param>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        void SetText([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Text, [System.Runtime.InteropServices.InAttribute()] SAPbouiCOM.BoMessageTime Seconds = SAPbouiCOM.BoMessageTime.bmt_Medium, [System.Runtime.InteropServices.InAttribute()] SAPbouiCOM.BoStatusBarMessageType Type = SAPbouiCOM.BoStatusBarMessageType.smt_Error);
    }
}
