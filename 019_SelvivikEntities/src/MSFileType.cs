/*
 * Gives object kinds fixed int codes set explicitly rather than by position, so members can be
 * reordered without changing any value.
 */
using Selvivik.Common;

namespace Selvivik.Entities
{
    public enum MSFileType
    {
        /// <summary>
        /// No member is 0, so default(MSFileType) names no member; the codes also skip 5, 6, 9, 16,
        /// 20, 23, 35, 45 and 46, and casting any of these gives a value Enum.IsDefined rejects.
        /// </summary>
        FILTER = 1,
        TEMPLATE = 2,
        REPORT = 3,
        METRIC = 4,
        AGG_METRIC = 7,
        FOLDER = 8,
        PROMPT = 10,
        FUNCTION = 11,
        ATTRIBUTE = 12,
        FACT = 13,
        DIMENSION = 14,
        TABLE = 15,
        FACT_GROUP = 17,
        SHORTCUT = 18,
        RESOLUTION = 19,
        ATTRIBUTEFORM = 21,
        SCHEMA = 22,
        CATALOG = 24,
        CATALOG_DEFINITION = 25,
        COLUMN = 26,
        PROPERTY_GROUP = 27,
        PROPERTY_SET = 28,
        DBROLE = 29,
        DBLOGIN = 30,
        DBCONNECTION = 31,
        PROJECT = 32,
        SERVERDEF = 33,
        USER = 34,
        CONFIGURATION = 36,
        REQUEST = 37,
        SCRIPT = 38,
        SEARCH = 39,
        SEARCHFOLDER = 40,
        DATAMART = 41,
        FUNCTION_PKG_DEF = 42,
        ROLE = 43,
        SECURITY_ROLE = 44,
        CONSOLIDATION = 47,
        CONSOLIDATION_ELEMENT = 48,
        SCHEDULE_EVENT = 49,
        SCHEDULE_OBJECT = 50,
        SCHEDULE_TRIGGER = 51,
        LINK = 52,
        DBTABLE = 53,
        TABLE_SOURCE = 54,
        DOCUMENT = 55,
        DRILL_MAP = 56,
        DBMS = 57,
        MDSECURITY_FILTER = 58,

    }
}
