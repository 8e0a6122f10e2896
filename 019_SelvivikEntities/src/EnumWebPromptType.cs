/*
 * Numbers prompt kinds 0 to 8 explicitly on an int base, so an unset value reads as
 * WebPromptTypeUnsupported.
 */
namespace Selvivik.Entities
{
    public enum EnumWebPromptType:int
    {
        WebPromptTypeUnsupported = 0,
        WebPromptTypeConstant = 1,
        WebPromptTypeElements = 2,
        WebPromptTypeExpression = 3,
        WebPromptTypeObjects = 4,
        WebPromptTypeDimty = 5,
        STRING = 6,
        Constant_List = 7,
        EnumWebPrompt_Value = 8      
    }
}
