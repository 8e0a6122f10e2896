/*
 * Pairs a column name with a rule list; both start non-null.
 */
using Selvivik.Common;
using System.Collections.Generic;

namespace Selvivik.Entities;

public class ColumnPreRulesList
{
    public string ColumnName = "";

    public List<Rule> Ruleslist = new List<Rule>();
}
