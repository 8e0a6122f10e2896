/*
 * Describes one column as public mutable fields: Length defaults to 4000, Format to "MM/dd/yyyy"
 * and the pattern, selection and key fields to empty strings, while ColumnName, TableColumnName
 * and Datatype start null and the numbers start at zero.
 */
using System.Collections.Generic;
using Selvivik.Common;
using static Selvivik.Common.DelegateFactory;
using Selvivik.Common.Logging;

namespace Selvivik.Entities;

public class ColDesc
{
    public string ColumnName;

    public decimal Length = 4000m;

    public string Format = "MM/dd/yyyy";

    public string TableColumnName;

    public string RegExpMatching = "";

    public string RegExpNotMatching = "";

    public string ColumnSelected = "";

    public int ColumnID;

    public string Datatype;

    public string IsKeyColumn = "";

    public bool ContainsRules;

    public int StartAt;

    public int Column_Length;

    public KeyValuePair<string, string> SelErrorWarning;
}
