namespace LinkersLib {
    using System.Runtime.InteropServices;
    
    /// <summary>
    ///Event interface for Linkers Control: the control raises no events.
    ///</summary>
    [Guid("0195B6DC-7FC1-482A-8C8B-800AE7F1C1B0")]
    [InterfaceType(((short)(2)))]
    [TypeLibType(((short)(4096)))]
    [ComImport()]
    public interface _DLinkersEvents {
    }
}
