namespace LinkersLib {
    using System.Runtime.InteropServices;
    
    /// <summary>
    ///Sink helper class for the _DLinkersEvents event set
    ///</summary>
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _DLinkersEvents_SinkHelper : _DLinkersEvents {
        
        /// <summary>
        ///Cookie returned from CreateSinkHelper in EventProvider classes
        ///</summary>
        public int m_dwCookie;
        
        /// <summary>
        /// Leftvalue-constructor for the _DLinkersEvents_SinkHelper Event Sink Helper class
        ///</summary>
        internal _DLinkersEvents_SinkHelper() {
            // Zero means no connection cookie has been stored yet. A connection point needs the
            // stored cookie to drop the link later.
            this.m_dwCookie = 0;
        }
    }
}
