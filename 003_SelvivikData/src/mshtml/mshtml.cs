/*
 * Declares the few MSHTML document, element and window members the program touches, as embedded
 * COM types matched to the real ones by GUID. From a document, body gives an element whose
 * innerHTML can be read or replaced, and parentWindow gives the window whose onbeforeunload slot
 * stores a VARIANT. The unload delegate receives the event object. Warnings for hidden members and
 * missing comments are switched off for this file and restored at the end.
 */
#pragma warning disable CS0108, CS1591
namespace mshtml
{
    /// <summary>
    /// The delegate is identified by its type library's GUID and full name, so it matches other
    /// embedded copies. The handler receives the event object as an interface pointer.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier("3050f1c5-98b5-11cf-bb82-00aa00bdce0b", "mshtml.HTMLWindowEvents2_onunloadEventHandler")]
    public delegate void HTMLWindowEvents2_onunloadEventHandler([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] IHTMLEventObj pEvtObj);

    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.TypeIdentifier()]
    [System.Runtime.InteropServices.Guid("332C4425-26CB-11D0-B483-00C04FD90119")]
    public interface IHTMLDocument2 : IHTMLDocument
    {
        
        /// <summary>
        /// Read-only: returns the body as a typed IHTMLElement pointer, so innerHTML can be reached
        /// without a cast.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [System.Runtime.InteropServices.DispId(1004)]
        new IHTMLElement body
        {
            [System.Runtime.InteropServices.DispId(1004)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Read-only: returns the window that holds the document as IHTMLWindow2, which is the
        /// route to onbeforeunload.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [System.Runtime.InteropServices.DispId(1034)]
        new IHTMLWindow2 parentWindow
        {
            [System.Runtime.InteropServices.DispId(1034)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
    }

    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.TypeIdentifier()]
    [System.Runtime.InteropServices.Guid("3050F1FF-98B5-11CF-BB82-00AA00BDCE0B")]
    public interface IHTMLElement
    {
        
        /// <summary>
        /// innerHTML crosses as a BSTR in both directions, and setting it replaces the markup
        /// inside the element.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        [System.Runtime.InteropServices.DispId(-2147417086)]
        string innerHTML
        {
            [System.Runtime.InteropServices.DispId(-2147417086)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            // The setter takes the new markup as an in-only BSTR and returns nothing.
            [System.Runtime.InteropServices.DispId(-2147417086)]
            [param: System.Runtime.InteropServices.In()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }
    }

    /// <summary>
    /// The window inherits from the empty frames-collection base, and onbeforeunload is the only
    /// member declared on it.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.TypeIdentifier()]
    [System.Reflection.DefaultMember("item")]
    [System.Runtime.InteropServices.Guid("332C4427-26CB-11D0-B483-00C04FD90119")]
    public interface IHTMLWindow2 : IHTMLFramesCollection2
    {
        
        /// <summary>
        /// The property is typed as object and marshaled as a VARIANT in both accessors. The slot
        /// can hold whatever value the caller assigns, and the getter returns whatever is currently
        /// stored.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)]
        [System.Runtime.InteropServices.DispId(-2147412073)]
        object onbeforeunload
        {
            [System.Runtime.InteropServices.DispId(-2147412073)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            get;
            [System.Runtime.InteropServices.DispId(-2147412073)]
            [param: System.Runtime.InteropServices.In()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            set;
        }
    }

    /// <summary>
    /// Base of IHTMLDocument2. None of its own members is called, so none is declared.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.CompilerServices.CompilerGenerated()]
    [System.Runtime.InteropServices.TypeIdentifier()]
    [System.Runtime.InteropServices.Guid("626FC520-A41E-11CF-A731-00A0C9082637")]
    public interface IHTMLDocument
    {
    }

    /// <summary>
    /// Base of IHTMLWindow2 (the frames collection). None of its own members is called, so none
    /// is declared.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.CompilerServices.CompilerGenerated()]
    [System.Runtime.InteropServices.TypeIdentifier()]
    [System.Runtime.InteropServices.Guid("332C4426-26CB-11D0-B483-00C04FD90119")]
    public interface IHTMLFramesCollection2
    {
    }

    /// <summary>
    /// The event object handed to event handlers. Handlers receive it without reading a member,
    /// so none is declared.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.CompilerServices.CompilerGenerated()]
    [System.Runtime.InteropServices.TypeIdentifier()]
    [System.Runtime.InteropServices.Guid("3050F32D-98B5-11CF-BB82-00AA00BDCE0B")]
    public interface IHTMLEventObj
    {
    }
}
#pragma warning restore CS0108, CS1591
