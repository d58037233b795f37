namespace LinkersLib {
    using System;
    using System.Runtime.InteropServices;
    
    /// <summary>
    ///EventProvider class for the event set _DLinkersEvents
    ///</summary>
    internal sealed partial class _DLinkersEvents_EventProvider : _DLinkersEvents_Event, System.IDisposable {
        
        /// <summary>
        ///The IConnectionPointContainer object for the event set
        ///</summary>
        private UCOMIConnectionPointContainer m_ConnectionPointContainer;
        
        /// <summary>
        ///The IConnectionPoint object for the event set
        ///</summary>
        private UCOMIConnectionPoint m_ConnectionPoint;
        
        /// <summary>
        ///The ArrayList object for the event set
        ///</summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        
        /// <summary>
        ///Common initalization function
        ///</summary>
        ///<exception cref="System.Runtime.InteropServices.COMException">
        ///If the event interface is not supported by the RCW.
        ///</exception>
        private void Init() {
            UCOMIConnectionPoint pConnectionPoint = null;
            // These bytes are the interface id of the event set, in Guid byte-array order. The
            // connection point is looked up by this id, so it has to match the source interface.
            Guid tmp = new System.Guid(new byte[] {
                        220,
                        182,
                        149,
                        1,
                        193,
                        127,
                        42,
                        72,
                        140,
                        139,
                        128,
                        10,
                        231,
                        241,
                        193,
                        176});
            // This throws COMException when the object has no connection point for this event set.
            // In that case the fields below stay unset.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref tmp, out pConnectionPoint);
            this.m_ConnectionPoint = pConnectionPoint;
            // The list is created only after a connection point has been found, ready to hold the
            // sink helpers added later.
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        /// <summary>
        ///Constructor
        ///</summary>
        ///<param name="rcw">
        ///The object containing event sources
        ///</param>
        ///<exception cref="System.InvalidCastException">
        ///If "rcw" does not implement the connection point container interface.
        ///</exception>
        public _DLinkersEvents_EventProvider(object rcw) {
            // The cast fails with InvalidCastException if the object is no connection point
            // container. Init is not called here, so the connection point lookup waits until it is
            // needed.
            this.m_ConnectionPointContainer = ((UCOMIConnectionPointContainer)(rcw));
        }
        
        /// <summary>
        ///Dispose
        ///</summary>
        public void Dispose() {
            this.Finalize();
            // Cleanup has already run, so the finalizer is suppressed to keep it from running the
            // same cleanup a second time.
            System.GC.SuppressFinalize(this);
        }
    }
}
