/*
 * Plain rule record of nine public string fields, each null until assigned.
 */
namespace Selvivik.Entities;

public class Rule
{
    public string RuleType;

    public string ConditionColumn;

    public string DataType;

    public string Condion;

    public string Value;

    public string Expression;

    public string WhereCondion;

    public string Format;

    public string ExpressionOutPutType;
}
