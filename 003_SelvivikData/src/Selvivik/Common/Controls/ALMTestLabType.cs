/*
 * Enum whose Description attributes hold hyphenated text forms that differ from the member names.
 */
namespace Selvivik.Common.Controls
{
    public enum ALMTestLabType
    {
        [System.ComponentModel.Description("test-folder")]
        TestFolder,
        [System.ComponentModel.Description("test-set")]
        Testset,
        [System.ComponentModel.Description("test-instance")]
        TestInstance
    }
}
