/*
 * Names sixteen choices in an enum. Values count from 0 in declaration order, so Date is 0 and
 * CheckBox is 15.
 */
namespace Selvivik.Data
{
    public enum BIP_UIType
    {
        Date,
        Menu,
        Text,
        DateRange,
        DateTime,
        List,
        dateRange_DateRange,
        selectmany_SelectMany,
        string_String,
        StrictList,
        Calendar,
        MULTISELECT,
        MULTISELECTLOV,
        Choice,
        Box,
        CheckBox
    };

}
