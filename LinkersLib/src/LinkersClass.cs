namespace LinkersLib {
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    ///Leftvalue-class for class Linkers
    ///</summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces("LinkersLib._DLinkersEvents\0\0")]
    [Guid("3095DB6D-961E-488C-B592-21F32228D055")]
    [TypeLibType(((short)(34)))]
    [ComImport()]
    public class LinkersClass : _DLinkers, Linkers, _DLinkersEvents_Event {
        
        /// <summary>
        ///Creates a shortcut (.lnk) file at the specified location
        ///</summary>
        /// <param name="strPathObj"> Path to the file or folder.
        ///</param> <param name="strPathLink"> Path to the shortcut file that is to be created.
        ///</param>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void CreateLink([MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strPathObj, [MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strPathLink);
        
        /// <summary>
        ///Get path info for shortcuts and other items with shell array IDs.
        ///</summary>
        /// <param name="linkFile"> Path for the file the array id is being requested for.
        ///</param>
        /// <returns>
        ///A parsable string showing the fields of the array
        ///</returns>
        [DispId(6)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string GetLinkIdList([MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string linkFile);
        
        /// <summary>
        ///Retrieve the arguments a shortcut, also known as "Command Line" or "Target".
        ///</summary>
        /// <param name="linkFile"> Shortcut to file from which to get the arguments.
        ///</param>
        /// <returns>
        ///The arguments to the target.
        ///</returns>
        [DispId(5)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string GetLinkArguments([MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string linkFile);
        
        /// <summary>
        ///Retrieve the string info of a given shortcut, including "Target", "Target Startup Folder" and 
        ///"Run".
        ///</summary>
        /// <param name="linkFile"> Shortcut to get the string for.
        ///</param>
        /// <returns>
        ///The target string in the format target§targetstring§startupdir§startupdirstring§run§runstring
        ///</returns>
        [DispId(4)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string GetLinkString([MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string linkFile);
        
        /// <summary>
        ///Retrieve the path of a given shortcut, also known as "Target".
        ///</summary>
        /// <param name="linkFile"> Shortcut to get the path for.
        ///</param>
        /// <returns>
        ///The target value.
        ///</returns>
        [DispId(2)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string GetLinkPath([MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string linkFile);
        
        /// <summary>
        ///Retrieve the file path the icon displayed by a given shortcut.
        ///</summary>
        /// <param name="linkFile"> Path to the .lnk file to get the icon information for.
        ///</param>
        /// <returns>
        ///Path to the icon, and icon resource index.
        ///</returns>
        [DispId(3)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string GetLinkIconPath([MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string linkFile);
        
        /// <summary>
        /// -552 is the standard dispatch ID that OLE control containers use for a control's About
        /// box, so it must stay as it is. The class has no class interface of its own, and every
        /// call goes to the COM object named by the Guid above. Members are bound by DispId, not by
        /// name or declaration order. Changing any DispId here would send a call to a different
        /// method of the control. The ids must also match those in the _DLinkers interface, which
        /// this class implements.
        /// </summary>
        [DispId(-552)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void AboutBox();
    }
}
