namespace LinkersLib {
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    /// <summary>
    ///Dispatch interface for Linkers Control.
    ///</summary>
    [TypeLibType(((short)(4096)))]
    [Guid("F288DFA3-8EEB-4CC5-9551-556D92984D66")]
    [InterfaceType(((short)(2)))]
    [ComImport()]
    public interface _DLinkers {
        /// <summary>
        ///Creates a shortcut (.lnk) file at the specified location
        ///</summary>
        /// <param name="strPathObj"> Path to the file or folder.
        ///</param> <param name="strPathLink"> Path to the shortcut file that is to be created.
        ///</param>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void CreateLink([MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strPathObj, [MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strPathLink);
        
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
        string GetLinkIdList([MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string linkFile);
        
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
        string GetLinkArguments([MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string linkFile);
        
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
        string GetLinkString([MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string linkFile);
        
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
        string GetLinkPath([MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string linkFile);
        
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
        string GetLinkIconPath([MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string linkFile);
        
        /// <summary>
        /// The interface is dispatch-only (InterfaceType 2), so each call goes through IDispatch by
        /// the DispId given on the member. Reordering members has no effect, but editing an id
        /// would bind the call to another method. -552 is the standard About box id for OLE
        /// controls. These ids must stay identical to the ones declared on LinkersClass.
        /// </summary>
        [DispId(-552)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void AboutBox();
    }
}
