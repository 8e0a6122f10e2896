namespace Selvivik.Data.Service_12C {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public partial class OverriddenAssessment {
        
        private string contextField;
        
        private double originalNormalizedAssessmentResultField;
        
        private string originalAssessmentResultField;
        
        private double computedNormalizedAssessmentResultField;
        
        private string computedAssessmentResultField;
        
        private double overriddenNormalizedAssessmentResultField;
        
        private string overriddenAssessmentResultField;
        
        private string userField;
        
        private System.DateTime overriddenTimeField;
        
        private string subjectField;
        
        private string commentField;
        
        private string overriddenTimeDisplayField;
        
        public string context {
            get {
                return this.contextField;
            }
            set {
                this.contextField = value;
            }
        }
        
        public double originalNormalizedAssessmentResult {
            get {
                return this.originalNormalizedAssessmentResultField;
            }
            set {
                this.originalNormalizedAssessmentResultField = value;
            }
        }
        
        public string originalAssessmentResult {
            get {
                return this.originalAssessmentResultField;
            }
            set {
                this.originalAssessmentResultField = value;
            }
        }
        
        public double computedNormalizedAssessmentResult {
            get {
                return this.computedNormalizedAssessmentResultField;
            }
            set {
                this.computedNormalizedAssessmentResultField = value;
            }
        }
        
        public string computedAssessmentResult {
            get {
                return this.computedAssessmentResultField;
            }
            set {
                this.computedAssessmentResultField = value;
            }
        }
        
        public double overriddenNormalizedAssessmentResult {
            get {
                return this.overriddenNormalizedAssessmentResultField;
            }
            set {
                this.overriddenNormalizedAssessmentResultField = value;
            }
        }
        
        public string overriddenAssessmentResult {
            get {
                return this.overriddenAssessmentResultField;
            }
            set {
                this.overriddenAssessmentResultField = value;
            }
        }
        
        public string user {
            get {
                return this.userField;
            }
            set {
                this.userField = value;
            }
        }
        
        public System.DateTime overriddenTime {
            get {
                return this.overriddenTimeField;
            }
            set {
                this.overriddenTimeField = value;
            }
        }
        
        public string subject {
            get {
                return this.subjectField;
            }
            set {
                this.subjectField = value;
            }
        }
        
        public string comment {
            get {
                return this.commentField;
            }
            set {
                this.commentField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string overriddenTimeDisplay {
            get {
                return this.overriddenTimeDisplayField;
            }
            set {
                this.overriddenTimeDisplayField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public partial class KPIResultColumn {
        
        private string kpiResultColumnNameField;
        
        private string objectContextField;
        
        private bool isAnnotatedField;
        
        private bool isWritableField;
        
        private string kpiResultColumnTypeField;
        
        private bool kpiResultColumnValueIsNullField;
        
        private string kpiResultColumnValueField;
        
        private string kpiResultColumnFormatField;
        
        private string kpiResultColumnLabelField;
        
        public string kpiResultColumnName {
            get {
                return this.kpiResultColumnNameField;
            }
            set {
                this.kpiResultColumnNameField = value;
            }
        }
        
        public string objectContext {
            get {
                return this.objectContextField;
            }
            set {
                this.objectContextField = value;
            }
        }
        
        public bool isAnnotated {
            get {
                return this.isAnnotatedField;
            }
            set {
                this.isAnnotatedField = value;
            }
        }
        
        public bool isWritable {
            get {
                return this.isWritableField;
            }
            set {
                this.isWritableField = value;
            }
        }
        
        public string kpiResultColumnType {
            get {
                return this.kpiResultColumnTypeField;
            }
            set {
                this.kpiResultColumnTypeField = value;
            }
        }
        
        public bool kpiResultColumnValueIsNull {
            get {
                return this.kpiResultColumnValueIsNullField;
            }
            set {
                this.kpiResultColumnValueIsNullField = value;
            }
        }
        
        public string kpiResultColumnValue {
            get {
                return this.kpiResultColumnValueField;
            }
            set {
                this.kpiResultColumnValueField = value;
            }
        }
        
        public string kpiResultColumnFormat {
            get {
                return this.kpiResultColumnFormatField;
            }
            set {
                this.kpiResultColumnFormatField = value;
            }
        }
        
        public string kpiResultColumnLabel {
            get {
                return this.kpiResultColumnLabelField;
            }
            set {
                this.kpiResultColumnLabelField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public partial class PromptsObjectModel {
        
        private string nameField;
        
        private string descriptionField;
        
        private string scopeField;
        
        private string subjectAreaField;
        
        private string layoutField;
        
        private PromptCollectionRunTimeInfo runTimeInfoField;
        
        private PromptStepObjectModel[] promptStepObjField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        public string scope {
            get {
                return this.scopeField;
            }

            set {
                this.scopeField = value;
            }
        }
        
        public string subjectArea {
            get {
                return this.subjectAreaField;
            }
            set {
                this.subjectAreaField = value;
            }
        }
        
        public string layout {
            get {
                return this.layoutField;
            }
            set {
                this.layoutField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public PromptCollectionRunTimeInfo runTimeInfo {
            get {
                return this.runTimeInfoField;
            }
            set {
                this.runTimeInfoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("promptStepObj")]
        public PromptStepObjectModel[] promptStepObj {
            get {
                return this.promptStepObjField;
            }
            set {
                this.promptStepObjField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public partial class PromptCollectionRunTimeInfo {
        
        private string collectionIDField;
        
        private string viewStatePathField;
        
        private int currentStepField;
        
        private int numPromptStepsField;
        
        private bool reloadInlineField;
        
        private bool supportAutoCompleteField;
        
        private bool showReturnLinkField;
        
        private string currentActionField;
        
        public string collectionID {
            get {
                return this.collectionIDField;
            }
            set {
                this.collectionIDField = value;
            }
        }
        
        public string viewStatePath {
            get {
                return this.viewStatePathField;
            }
            set {
                this.viewStatePathField = value;
            }
        }
        
        public int currentStep {
            get {
                return this.currentStepField;
            }
            set {
                this.currentStepField = value;
            }
        }
        
        public int numPromptSteps {
            get {
                return this.numPromptStepsField;
            }
            set {
                this.numPromptStepsField = value;
            }
        }
        
        public bool reloadInline {
            get {
                return this.reloadInlineField;
            }
            set {
                this.reloadInlineField = value;
            }
        }
        
        public bool supportAutoComplete {
            get {
                return this.supportAutoCompleteField;
            }
            set {
                this.supportAutoCompleteField = value;
            }
        }
        
        public bool showReturnLink {
            get {
                return this.showReturnLinkField;
            }
            set {
                this.showReturnLinkField = value;
            }
        }
        
        public string currentAction {
            get {
                return this.currentActionField;
            }
            set {
                this.currentActionField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public partial class PromptStepObjectModel {
        
        private string titleField;
        
        private string instructionField;
        
        private string buttonsPositionField;
        
        private string labelPositionField;
        
        private bool wrapLabelTextField;
        
        private string customWidthUsageField;
        
        private string customWidthWidthField;
        
        private bool setWidthToAllPromptsField;
        
        private bool autoApplyPromptField;
        
        private bool showResetButtonField;
        
        private PromptStepRunTimeInfo runTimeInfoField;
        
        private IndividualPromptObjectModel[] promptObjField;
        
        public string title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        public string instruction {
            get {
                return this.instructionField;
            }
            set {
                this.instructionField = value;
            }
        }
        
        public string buttonsPosition {
            get {
                return this.buttonsPositionField;
            }
            set {
                this.buttonsPositionField = value;
            }
        }
        
        public string labelPosition {
            get {
                return this.labelPositionField;
            }
            set {
                this.labelPositionField = value;
            }
        }
        
        public bool wrapLabelText {
            get {
                return this.wrapLabelTextField;
            }
            set {
                this.wrapLabelTextField = value;
            }
        }
        
        public string customWidthUsage {
            get {
                return this.customWidthUsageField;
            }
            set {
                this.customWidthUsageField = value;
            }
        }
        
        public string customWidthWidth {
            get {
                return this.customWidthWidthField;
            }
            set {
                this.customWidthWidthField = value;
            }
        }
        
        public bool setWidthToAllPrompts {
            get {
                return this.setWidthToAllPromptsField;
            }
            set {
                this.setWidthToAllPromptsField = value;
            }
        }
        
        public bool autoApplyPrompt {
            get {
                return this.autoApplyPromptField;
            }
            set {
                this.autoApplyPromptField = value;
            }
        }
        
        public bool showResetButton {
            get {
                return this.showResetButtonField;
            }
            set {
                this.showResetButtonField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public PromptStepRunTimeInfo runTimeInfo {
            get {
                return this.runTimeInfoField;
            }
            set {
                this.runTimeInfoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("promptObj")]
        public IndividualPromptObjectModel[] promptObj {
            get {
                return this.promptObjField;
            }
            set {
                this.promptObjField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public partial class PromptStepRunTimeInfo {
        
        private bool applyToAllStepsField;
        
        private bool autoApplyPromptField;
        
        private bool showResetButtonField;
        
        private int remaininglRequiredPromptsOnSubsequentStepsField;
        
        private int firstPromptStartIndexField;
        
        public bool applyToAllSteps {
            get {
                return this.applyToAllStepsField;
            }
            set {
                this.applyToAllStepsField = value;
            }
        }
        
        public bool autoApplyPrompt {
            get {
                return this.autoApplyPromptField;
            }
            set {
                this.autoApplyPromptField = value;
            }
        }
        
        public bool showResetButton {
            get {
                return this.showResetButtonField;
            }
            set {
                this.showResetButtonField = value;
            }
        }
        
        public int remaininglRequiredPromptsOnSubsequentSteps {
            get {
                return this.remaininglRequiredPromptsOnSubsequentStepsField;
            }
            set {
                this.remaininglRequiredPromptsOnSubsequentStepsField = value;
            }
        }
        
        public int firstPromptStartIndex {
            get {
                return this.firstPromptStartIndexField;
            }
            set {
                this.firstPromptStartIndexField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public partial class IndividualPromptObjectModel {
        
        private string labelField;
        
        private string descriptionField;
        
        private string typeField;
        
        private string subjectAreaField;
        
        private bool placedOnNewColumnField;
        
        private bool requiredField;
        
        private string formulaExprStringField;
        
        private string promptUIControlTypeField;
        
        private string promptOperatorField;
        
        private string customWidthUsageField;
        
        private string customWidthWidthField;
        
        private string setPromptVariableTypeField;
        
        private string setVariableNameField;
        
        private IndividualPromptRunTimeInfoLimitedByInfo limitedByInfoField;
        
        private IndividualPromptRunTimeInfo runTimeInfoField;
        
        public string label {
            get {
                return this.labelField;
            }
            set {
                this.labelField = value;
            }
        }
        
        public string description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        public string type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        public string subjectArea {
            get {
                return this.subjectAreaField;
            }
            set {
                this.subjectAreaField = value;
            }
        }
        
        public bool placedOnNewColumn {
            get {
                return this.placedOnNewColumnField;
            }
            set {
                this.placedOnNewColumnField = value;
            }
        }
        
        public bool required {
            get {
                return this.requiredField;
            }
            set {
                this.requiredField = value;
            }
        }
        
        public string formulaExprString {
            get {
                return this.formulaExprStringField;
            }
            set {
                this.formulaExprStringField = value;
            }
        }
        
        public string promptUIControlType {
            get {
                return this.promptUIControlTypeField;
            }
            set {
                this.promptUIControlTypeField = value;
            }
        }
        
        public string promptOperator {
            get {
                return this.promptOperatorField;
            }
            set {
                this.promptOperatorField = value;
            }
        }
        
        public string customWidthUsage {
            get {
                return this.customWidthUsageField;
            }
            set {
                this.customWidthUsageField = value;
            }
        }
        
        public string customWidthWidth {
            get {
                return this.customWidthWidthField;
            }
            set {
                this.customWidthWidthField = value;
            }
        }
        
        public string setPromptVariableType {
            get {
                return this.setPromptVariableTypeField;
            }
            set {
                this.setPromptVariableTypeField = value;
            }
        }
        
        public string setVariableName {
            get {
                return this.setVariableNameField;
            }
            set {
                this.setVariableNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public IndividualPromptRunTimeInfoLimitedByInfo limitedByInfo {
            get {
                return this.limitedByInfoField;
            }
            set {
                this.limitedByInfoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public IndividualPromptRunTimeInfo runTimeInfo {
            get {
                return this.runTimeInfoField;
            }
            set {
                this.runTimeInfoField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public partial class IndividualPromptRunTimeInfoLimitedByInfo {
        
        private string limitedByTypeField;
        
        private bool isLimitedByNotAppliedField;
        
        private IndividualPromptRunTimeInfoLimitedByPromptReference[] specificPromptsField;
        
        public string limitedByType {
            get {
                return this.limitedByTypeField;
            }
            set {
                this.limitedByTypeField = value;
            }
        }
        
        public bool isLimitedByNotApplied {
            get {
                return this.isLimitedByNotAppliedField;
            }
            set {
                this.isLimitedByNotAppliedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("limitByPrompt", IsNullable=false)]
        public IndividualPromptRunTimeInfoLimitedByPromptReference[] specificPrompts {
            get {
                return this.specificPromptsField;
            }
            set {
                this.specificPromptsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public partial class IndividualPromptRunTimeInfoLimitedByPromptReference {
        
        private int promptIDField;
        
        private string formulaExprStringField;
        
        public int promptID {
            get {
                return this.promptIDField;
            }
            set {
                this.promptIDField = value;
            }
        }
        
        public string formulaExprString {
            get {
                return this.formulaExprStringField;
            }
            set {
                this.formulaExprStringField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public partial class IndividualPromptRunTimeInfo {
        
        private int promptIDField;
        
        private bool allowUserTypeValuesField;
        
        private bool allowAutoCompleteField;
        
        private bool multiSelectField;
        
        private string showSearchField;
        
        private IndividualPromptRunTimeInfoDataType dataTypeField;
        
        private IndividualPromptRunTimeInfoCurrentValues currentValuesField;
        
        private IndividualPromptRunTimeInfoAvailableOptions availableOptionsField;
        
        private IndividualPromptRunTimeInfoAdditionalAttributes attributesField;
        
        public int promptID {
            get {
                return this.promptIDField;
            }
            set {
                this.promptIDField = value;
            }
        }
        
        public bool allowUserTypeValues {
            get {
                return this.allowUserTypeValuesField;
            }
            set {
                this.allowUserTypeValuesField = value;
            }
        }
        
        public bool allowAutoComplete {
            get {
                return this.allowAutoCompleteField;
            }
            set {
                this.allowAutoCompleteField = value;
            }
        }
        
        public bool multiSelect {
            get {
                return this.multiSelectField;
            }
            set {
                this.multiSelectField = value;
            }
        }
        
        public string showSearch {
            get {
                return this.showSearchField;
            }
            set {
                this.showSearchField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public IndividualPromptRunTimeInfoDataType dataType {
            get {
                return this.dataTypeField;
            }
            set {
                this.dataTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public IndividualPromptRunTimeInfoCurrentValues currentValues {
            get {
                return this.currentValuesField;
            }
            set {
                this.currentValuesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public IndividualPromptRunTimeInfoAvailableOptions availableOptions {
            get {
                return this.availableOptionsField;
            }
            set {
                this.availableOptionsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public IndividualPromptRunTimeInfoAdditionalAttributes attributes {
            get {
                return this.attributesField;
            }
            set {
                this.attributesField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public partial class IndividualPromptRunTimeInfoDataType {
        
        private string subjectAreaField;
        
        private string displayColumnFormulaField;
        
        private string displayColumnCategoryField;
        
        private string displayColumnPrimaryTypeField;
        
        private string displayColumnDBPrimaryTypeField;
        
        private bool isMeasureColumnField;
        
        private string displayTimeZoneField;
        
        private System.Nullable<int> dataTimeZoneOffsetField;
        
        private System.Nullable<int> displayToDataOffsetField;
        
        private string promptSourceDataTypeField;
        
        private bool isHierarchyField;
        
        private IndividualPromptRunTimeInfoDataTypeHierarchyInfo hierarchyInfoField;
        
        private bool isDoubleColumnInputField;
        
        private IndividualPromptRunTimeInfoDataTypeDoubleColumnInfo codeColumnInfoField;
        
        public string subjectArea {
            get {
                return this.subjectAreaField;
            }
            set {
                this.subjectAreaField = value;
            }
        }
        
        public string displayColumnFormula {
            get {
                return this.displayColumnFormulaField;
            }
            set {
                this.displayColumnFormulaField = value;
            }
        }
        
        public string displayColumnCategory {
            get {
                return this.displayColumnCategoryField;
            }
            set {
                this.displayColumnCategoryField = value;
            }
        }
        
        public string displayColumnPrimaryType {
            get {
                return this.displayColumnPrimaryTypeField;
            }
            set {
                this.displayColumnPrimaryTypeField = value;
            }
        }
        
        public string displayColumnDBPrimaryType {
            get {
                return this.displayColumnDBPrimaryTypeField;
            }
            set {
                this.displayColumnDBPrimaryTypeField = value;
            }
        }
        
        public bool isMeasureColumn {
            get {
                return this.isMeasureColumnField;
            }
            set {
                this.isMeasureColumnField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string displayTimeZone {
            get {
                return this.displayTimeZoneField;
            }
            set {
                this.displayTimeZoneField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> dataTimeZoneOffset {
            get {
                return this.dataTimeZoneOffsetField;
            }
            set {
                this.dataTimeZoneOffsetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> displayToDataOffset {
            get {
                return this.displayToDataOffsetField;
            }
            set {
                this.displayToDataOffsetField = value;
            }
        }
        
        public string promptSourceDataType {
            get {
                return this.promptSourceDataTypeField;
            }
            set {
                this.promptSourceDataTypeField = value;
            }
        }
        
        public bool isHierarchy {
            get {
                return this.isHierarchyField;
            }
            set {
                this.isHierarchyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public IndividualPromptRunTimeInfoDataTypeHierarchyInfo hierarchyInfo {
            get {
                return this.hierarchyInfoField;
            }
            set {
                this.hierarchyInfoField = value;
            }
        }
        
        public bool isDoubleColumnInput {
            get {
                return this.isDoubleColumnInputField;
            }
            set {
                this.isDoubleColumnInputField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public IndividualPromptRunTimeInfoDataTypeDoubleColumnInfo codeColumnInfo {
            get {
                return this.codeColumnInfoField;
            }
            set {
                this.codeColumnInfoField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public partial class IndividualPromptRunTimeInfoDataTypeHierarchyInfo {
        
        private string hierarchyIDField;
        
        private string dimensionIDField;
        
        private string tableNameField;
        
        private IndividualPromptRunTimeInfoDataTypeHierarchyFormulaLevels formulaLevelsField;
        
        public string hierarchyID {
            get {
                return this.hierarchyIDField;
            }
            set {
                this.hierarchyIDField = value;
            }
        }
        
        public string dimensionID {
            get {
                return this.dimensionIDField;
            }
            set {
                this.dimensionIDField = value;
            }
        }
        
        public string tableName {
            get {
                return this.tableNameField;
            }
            set {
                this.tableNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public IndividualPromptRunTimeInfoDataTypeHierarchyFormulaLevels formulaLevels {
            get {
                return this.formulaLevelsField;
            }
            set {
                this.formulaLevelsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public partial class IndividualPromptRunTimeInfoDataTypeHierarchyFormulaLevels {
        
        private string subjectAreaField;
        
        private string dimensionIDField;
        
        private string tableNameField;
        
        private string hierarchyIDField;
        
        private string displayNameField;
        
        private string tableDisplayNameField;
        
        private string hierarchyDisplayNameField;
        
        private string sqlFormulaIn2PartsField;
        
        private string sqlFormulaDisplaySubjectAreaPartField;
        
        private IndividualPromptRunTimeInfoDataTypeHierarchyLevelInfo[] levelsField;
        
        public string subjectArea {
            get {
                return this.subjectAreaField;
            }
            set {
                this.subjectAreaField = value;
            }
        }
        
        public string dimensionID {
            get {
                return this.dimensionIDField;
            }
            set {
                this.dimensionIDField = value;
            }
        }
        
        public string tableName {
            get {
                return this.tableNameField;
            }
            set {
                this.tableNameField = value;
            }
        }
        
        public string hierarchyID {
            get {
                return this.hierarchyIDField;
            }
            set {
                this.hierarchyIDField = value;
            }
        }
        
        public string displayName {
            get {
                return this.displayNameField;
            }
            set {
                this.displayNameField = value;
            }
        }
        
        public string tableDisplayName {
            get {
                return this.tableDisplayNameField;
            }
            set {
                this.tableDisplayNameField = value;
            }
        }
        
        public string hierarchyDisplayName {
            get {
                return this.hierarchyDisplayNameField;
            }
            set {
                this.hierarchyDisplayNameField = value;
            }
        }
        
        public string sqlFormulaIn2Parts {
            get {
                return this.sqlFormulaIn2PartsField;
            }
            set {
                this.sqlFormulaIn2PartsField = value;
            }
        }
        
        public string sqlFormulaDisplaySubjectAreaPart {
            get {
                return this.sqlFormulaDisplaySubjectAreaPartField;
            }
            set {
                this.sqlFormulaDisplaySubjectAreaPartField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("levelInfo", IsNullable=false)]
        public IndividualPromptRunTimeInfoDataTypeHierarchyLevelInfo[] levels {
            get {
                return this.levelsField;
            }
            set {
                this.levelsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public partial class IndividualPromptRunTimeInfoDataTypeHierarchyLevelInfo {
        
        private string levelIDField;
        
        private string displayNameField;
        
        private string displayFormulaField;
        
        private string sqlFormulaField;
        
        private bool isDoubleColumnField;
        
        private IndividualPromptRunTimeInfoDataTypeHierarchyLevelSQLInfo keyColumnInfoField;
        
        private IndividualPromptRunTimeInfoDataTypeHierarchyLevelSQLInfo displayColumnInfoField;
        
        public string levelID {
            get {
                return this.levelIDField;
            }
            set {
                this.levelIDField = value;
            }
        }
        
        public string displayName {
            get {
                return this.displayNameField;
            }
            set {
                this.displayNameField = value;
            }
        }
        
        public string displayFormula {
            get {
                return this.displayFormulaField;
            }
            set {
                this.displayFormulaField = value;
            }
        }
        
        public string sqlFormula {
            get {
                return this.sqlFormulaField;
            }
            set {
                this.sqlFormulaField = value;
            }
        }
        
        public bool isDoubleColumn {
            get {
                return this.isDoubleColumnField;
            }
            set {
                this.isDoubleColumnField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public IndividualPromptRunTimeInfoDataTypeHierarchyLevelSQLInfo keyColumnInfo {
            get {
                return this.keyColumnInfoField;
            }
            set {
                this.keyColumnInfoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public IndividualPromptRunTimeInfoDataTypeHierarchyLevelSQLInfo displayColumnInfo {
            get {
                return this.displayColumnInfoField;
            }
            set {
                this.displayColumnInfoField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public partial class IndividualPromptRunTimeInfoDataTypeHierarchyLevelSQLInfo {
        
        private string displayFormulaField;
        
        private string sqlFormulaField;
        
        private string dataTypeField;
        
        private string categoryField;
        
        private string primaryTypeField;
        
        private bool nullableField;
        
        private bool isMeasureField;
        
        private string aggTypeField;
        
        private string aggRuleField;
        
        public string displayFormula {
            get {
                return this.displayFormulaField;
            }
            set {
                this.displayFormulaField = value;
            }
        }
        
        public string sqlFormula {
            get {
                return this.sqlFormulaField;
            }
            set {
                this.sqlFormulaField = value;
            }
        }
        
        public string dataType {
            get {
                return this.dataTypeField;
            }
            set {
                this.dataTypeField = value;
            }
        }
        
        public string category {
            get {
                return this.categoryField;
            }
            set {
                this.categoryField = value;
            }
        }
        
        public string primaryType {
            get {
                return this.primaryTypeField;
            }
            set {
                this.primaryTypeField = value;
            }
        }
        
        public bool nullable {
            get {
                return this.nullableField;
            }
            set {
                this.nullableField = value;
            }
        }
        
        public bool isMeasure {
            get {
                return this.isMeasureField;
            }
            set {
                this.isMeasureField = value;
            }
        }
        
        public string aggType {
            get {
                return this.aggTypeField;
            }
            set {
                this.aggTypeField = value;
            }
        }
        
        public string aggRule {
            get {
                return this.aggRuleField;
            }
            set {
                this.aggRuleField = value;
            }
        }
    }
}
