namespace LinkersLib {
    using System.Runtime.InteropServices;
    
    /// <summary>
    ///Coclass interface for the Linkers control
    ///</summary>
    [Guid("F288DFA3-8EEB-4CC5-9551-556D92984D66")]
    [CoClass(typeof(LinkersClass))]
    [ComImport()]
    public interface Linkers : _DLinkers, _DLinkersEvents_Event {
    }
}
