/*
 * Groups delimited-file settings with per-column descriptions and an int-to-int width map. Every
 * string field starts empty, but ColumnsList and ColumnsWidth stay null until assigned.
 */
using Selvivik.Common;
using Selvivik.Common.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Serialization;

namespace Selvivik.Entities;

public class CsvSchema : IDisposable
{
    /// <summary>
    /// Wraps a zero handle that it owns; Dispose releases only this handle and leaves the lists and
    /// settings untouched.
    /// </summary>
    private SafeHandle handle = new Microsoft.Win32.SafeHandles.SafeFileHandle(IntPtr.Zero, true);

    public string Path = "";

    public string Type = "";

    public bool HasHeader;

    public string DelimitedCharacter = "";

    public string Quote = "";

    public string EOL = "";

    public string Encoding = "";

    public int SkipLines;

    public string FooterString = "";

    public string NullString = "";

    public bool ContainsFooterString;

    public List<ColDesc> ColumnsList;

    public Dictionary<int, int> ColumnsWidth;

    public void Dispose()
    {
        handle.Dispose();
    }
}
