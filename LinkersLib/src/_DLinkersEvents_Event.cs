namespace LinkersLib {
    using System.Runtime.InteropServices;
    
    /// <summary>
    ///Event set _DLinkersEvents as .NET events: it has none.
    ///</summary>
    [ComEventInterface(typeof(_DLinkersEvents), typeof(_DLinkersEvents_EventProvider))]
    [TypeLibType(((short)(16)))]
    [ComVisible(false)]
    public interface _DLinkersEvents_Event {
    }
}
