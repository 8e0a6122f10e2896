/*
 * Declares the small part of Excel's COM automation surface that this program calls, as embedded
 * interop types. The runtime matches these types to Excel's own by GUID and type-library scope.
 * The chain starts at Application: its Workbooks property yields the collection, and Open on that
 * collection returns a Workbook. The Workbook's Worksheets returns a Sheets collection that is
 * indexed to single sheet objects, and the Workbook also offers SaveAs, ExportAsFixedFormat and
 * Close, while Quit on Application ends the chain. The enums hold the few constant values passed
 * to those calls, and the warnings for hidden members and missing XML comments are switched off
 * here and restored at the end.
 */
#pragma warning disable CS0108, CS1591
namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// ComImport with this GUID makes the runtime treat Sheets as a COM interface with that IID.
    /// TypeIdentifier lets it count as the same type as any other embedded copy that has the same
    /// GUID. Inheriting IEnumerable lets callers walk the sheets with foreach, because the runtime
    /// maps GetEnumerator on a COM object to that object's enumerator.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("000208D7-0000-0000-C000-000000000046")]
    [System.Runtime.InteropServices.TypeIdentifier()]
    public interface Sheets : System.Collections.IEnumerable
    {

        /// <summary>
        /// The indexer returns the sheet as a plain IDispatch-backed object rather than a typed
        /// interface, so callers must cast it or use late binding to reach its members. Index
        /// crosses as a VARIANT, so any boxed value can be passed, and Excel decides which values
        /// it accepts.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
        [System.Runtime.InteropServices.DispId(170)]
        object this[
                    [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Index
        ]
        {
            // The accessor repeats the property's dispatch id and return marshaling, and the two
            // must stay in step.
            [System.Runtime.InteropServices.DispId(170)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            get;
        }
    }

    /// <summary>
    /// Follows the same embedding pattern as Sheets, with its own IID, and foreach over it works
    /// through IEnumerable in the same way.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("000208DB-0000-0000-C000-000000000046")]
    [System.Runtime.InteropServices.TypeIdentifier()]
    [System.Reflection.DefaultMember("_Default")]
    public interface Workbooks : System.Collections.IEnumerable
    { 
        /// <summary>
        /// LCIDConversion(15) puts a locale id at unmanaged argument index 15. Counting from zero,
        /// Filename is 0 and CorruptLoad is 14, so the caller's locale is appended after all
        /// fifteen managed arguments. Filename crosses as a BSTR, and every other argument is an
        /// optional VARIANT that C# callers may leave out; an omitted one is sent as Type.Missing,
        /// so Excel applies its own default.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1923)]
        [System.Runtime.InteropServices.LCIDConversion(15)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Workbook  Open(
                        [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Filename,
                        [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object UpdateLinks,
                        [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object ReadOnly,
                        [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Format,
                        [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Password,
                        [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object WriteResPassword,
                        [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object IgnoreReadOnlyRecommended,
                        [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Origin,
                        [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Delimiter,
                        [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Editable,
                        [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Notify,
                        [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Converter,
                        [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object AddToMru,
                        [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Local,
                        [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object CorruptLoad);
    }

    /// <summary>
    /// This enum is identified by type-library scope and name rather than by GUID.
    /// ExportAsFixedFormat takes Quality as object, so a member of this enum is passed boxed and
    /// reaches Excel as its integer value.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.XlFixedFormatQuality")]
    public enum XlFixedFormatQuality
    {
        /// <summary>
        /// These numbers must match Excel's own, since only the integer crosses the call.
        /// </summary>
        xlQualityStandard = 0,
        xlQualityMinimum = 1
    }

    /// <summary>
    /// Unlike Quality, the Type argument of ExportAsFixedFormat is typed with this enum and is not
    /// optional, so a caller must always pick one of these members.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.XlFixedFormatType")]
    public enum XlFixedFormatType
    {
        /// <summary>
        /// Passing xlTypePDF sends 0 and passing xlTypeXPS sends 1; no other value is declared.
        /// </summary>
        xlTypePDF = 0,
        xlTypeXPS = 1
    }

    /// <summary>
    /// _Workbook carries the members. Workbook extends it with no members of its own and the same
    /// IID, so the Workbook returned by Open can call everything declared here.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("000208DA-0000-0000-C000-000000000046")]
    [System.Runtime.InteropServices.TypeIdentifier()]
    public interface _Workbook
    {
        
        /// <summary>
        /// LCIDConversion(3) appends the locale id after SaveChanges, Filename and RouteWorkbook,
        /// which take indices 0 to 2. All three arguments are optional VARIANTs, so calling Close()
        /// with none of them leaves the save decision to Excel's default.
        /// </summary>
        [System.Runtime.InteropServices.DispId(277)]
        [System.Runtime.InteropServices.LCIDConversion(3)]
        void Close(
                    [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object SaveChanges,
                    [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Filename,
                    [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object RouteWorkbook);

        /// <summary>
        /// Returns the sheets as a typed Sheets interface pointer, whereas the Sheets indexer
        /// returns a bare IDispatch object.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [System.Runtime.InteropServices.DispId(494)]
        Sheets Worksheets
        {
            [System.Runtime.InteropServices.DispId(494)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// The twelve managed arguments, Filename through Local, take indices 0 to 11, so
        /// LCIDConversion(12) appends the locale id after them. AccessMode is the only argument
        /// typed as an enum, and if it is omitted DefaultParameterValue supplies xlNoChange, which
        /// is 1. FileFormat is a VARIANT, so an XlFileFormat member must be passed boxed.
        /// </summary>
        [System.Runtime.InteropServices.LCIDConversion(12)]
        [System.Runtime.InteropServices.DispId(1925)]
        void SaveAs(
                        [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Filename,
                        [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object FileFormat,
                        [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Password,
                        [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object WriteResPassword,
                        [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object ReadOnlyRecommended,
                        [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object CreateBackup,
                        [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.DefaultParameterValue(XlSaveAsAccessMode.xlNoChange)] XlSaveAsAccessMode AccessMode,
                        [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object ConflictResolution,
                        [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object AddToMru,
                        [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object TextCodepage,
                        [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object TextVisualLayout,
                        [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Local);
        
        /// <summary>
        /// This method has no LCIDConversion, so no locale id is added to the call. Type must
        /// always be given, while Filename, Quality and the rest are optional VARIANTs.
        /// </summary>
        [System.Runtime.InteropServices.DispId(2493)]
        void ExportAsFixedFormat(
                                    [System.Runtime.InteropServices.In]XlFixedFormatType Type,
                                    [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Filename,
                                    [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Quality,
                                    [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object IncludeDocProperties,
                                    [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object IgnorePrintAreas,
                                    [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object From,
                                    [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object To,
                                    [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object OpenAfterPublish,
                                    [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object FixedFormatExtClassPtr);
    }

    /// <summary>
    /// The workbook as callers name it: the coclass interface over _Workbook, with the same GUID.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.CompilerServices.CompilerGenerated()]
    [System.Runtime.InteropServices.Guid("000208DA-0000-0000-C000-000000000046")]
    [System.Runtime.InteropServices.TypeIdentifier()]
    public interface Workbook : _Workbook
    {
    }

    /// <summary>
    /// Only Workbooks, DisplayAlerts, Quit and Visible are declared; the order must not change.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.CompilerServices.CompilerGenerated()]
    [System.Runtime.InteropServices.Guid("000208D5-0000-0000-C000-000000000046")]
    [System.Runtime.InteropServices.TypeIdentifier()]
    public interface _Application
    {
        /// <summary>
        /// Within these declarations this property is the only route to the workbook collection,
        /// and Open on that collection yields each Workbook.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [System.Runtime.InteropServices.DispId(572)]
        Workbooks Workbooks
        {
            [System.Runtime.InteropServices.DispId(572)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        [System.Runtime.InteropServices.DispId(343)]
        bool DisplayAlerts
        {
            // For the getter, LCIDConversion(0) makes the locale id argument 0, the only argument
            // sent, and the bool comes back as the return value.
            [System.Runtime.InteropServices.DispId(343)]
            [System.Runtime.InteropServices.LCIDConversion(0)]
            get;
            // For the setter the locale id is again index 0, so the new bool value follows it at
            // index 1.
            [System.Runtime.InteropServices.DispId(343)]
            [System.Runtime.InteropServices.LCIDConversion(0)]
            [param: System.Runtime.InteropServices.In()]
            set;
        }

        /// <summary>
        /// With no LCIDConversion on this method, the call carries no arguments at all.
        /// </summary>
        [System.Runtime.InteropServices.DispId(302)]
        void Quit();

        /// <summary>
        /// Visible follows the same pattern as DisplayAlerts: the locale id is at index 0 in both
        /// accessors, and the setter's bool follows at index 1.
        /// </summary>
        [System.Runtime.InteropServices.DispId(558)]
        bool Visible
        {
            [System.Runtime.InteropServices.DispId(558)]
            [System.Runtime.InteropServices.LCIDConversion(0)]
            get;
            [System.Runtime.InteropServices.DispId(558)]
            [System.Runtime.InteropServices.LCIDConversion(0)]
            [param: System.Runtime.InteropServices.In()]
            set;
        }
    }

    /// <summary>
    /// The application as callers name it: the coclass interface over _Application.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.CompilerServices.CompilerGenerated()]
    [System.Runtime.InteropServices.Guid("000208D5-0000-0000-C000-000000000046")]
    [System.Runtime.InteropServices.TypeIdentifier()]
    public interface Application : _Application
    {
    }

    /// <summary>
    /// Embedded copy of a type-library enum; only the member SaveAs is given is declared.
    /// </summary>
    [System.Runtime.CompilerServices.CompilerGenerated()]
    [System.Runtime.InteropServices.TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.XlSaveAsAccessMode")]
    public enum XlSaveAsAccessMode
    {
        /// <summary>
        /// This value is the DefaultParameterValue of SaveAs's AccessMode, so omitting that
        /// argument sends 1.
        /// </summary>
        xlNoChange = 1
    }

    /// <summary>
    /// Embedded copy of a type-library enum; only the xlsx format is declared.
    /// </summary>
    [System.Runtime.CompilerServices.CompilerGenerated()]
    [System.Runtime.InteropServices.TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.XlFileFormat")]
    public enum XlFileFormat
    {
        /// <summary>
        /// FileFormat in SaveAs is a VARIANT, so this member is passed boxed and the value that
        /// reaches Excel is 51.
        /// </summary>
        xlOpenXMLWorkbook = 51
    }
}
#pragma warning restore CS0108, CS1591
