namespace Selvivik.Entities
{
    /// <summary>
    /// One report parameter as the parameter pages list and edit it: the values of a connection's or
    /// plan's Parameter_Collection_Values row, copied so that editing the page leaves the row as it was.
    /// </summary>
    public class PageParameters : Parameter_Collection_Values
    {
        public PageParameters()
        {
        }

        public PageParameters(string parameter_Name, string parameter_Value)
        {
            Parameter_Name = parameter_Name;
            Parameter_Value = parameter_Value;
        }

        public PageParameters(string parameter_Name, string parameter_Value, SAPPromptTypeItem parameter_Type, CognosPromptTypeItemCollection prompt_Data_List, CognosPromptTypeItem cognos_Parameter_Value, CognosPromptValueType selected_Cognos_PromptValueType, SAPPromptTypeItem parameter_Crystal_Type, SAPCrystalAttributeTypeItem parameter_Attribute_Type, BIPPromptTypeItem bIP_Parameter_Type, MSPromptTypeItemCollection prompt_Data_List_MS, MSPromptTypeItem mS_Parameter_Value, MSPromptValueType selected_MS_PromptValueType, string prompt_Data_List_MS_Key, bool is_Required)
            : this(parameter_Name, parameter_Value)
        {
            Parameter_Type = parameter_Type;
            Prompt_Data_List = prompt_Data_List;
            Cognos_Parameter_Value = cognos_Parameter_Value;
            Selected_Cognos_PromptValueType = selected_Cognos_PromptValueType;
            Parameter_Crystal_Type = parameter_Crystal_Type;
            Parameter_Attribute_Type = parameter_Attribute_Type;
            BIP_Parameter_Type = bIP_Parameter_Type;
            Prompt_Data_List_MS = prompt_Data_List_MS;
            MS_Parameter_Value = mS_Parameter_Value;
            Selected_MS_PromptValueType = selected_MS_PromptValueType;
            Prompt_Data_List_MS_Key = prompt_Data_List_MS_Key;
            Is_Required = is_Required;
        }
    }
}
