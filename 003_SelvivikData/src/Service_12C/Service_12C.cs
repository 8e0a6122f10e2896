namespace Selvivik.Data.Service_12C {
    

    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public class Job {
        
        private string nameField;
        
        private string descriptionField;

        private string userIDField;

        private ScriptType scriptTypeField;

        private string scriptIDField;

        private AgentType agentTypeField;

        private bool agentTypeFieldSpecified;

        private bool agentScheduleDisabledField;

        private bool agentScheduleDisabledFieldSpecified;

        private string agentReportPathField;

        private uint maxRunTimeMSField;

        private ushort runningInstancesCountField;

        private ushort maxConcurrentInstancesField;

        private string timeZoneField;
        
        private System.DateTime lastRunDateTimeField;
        
        private bool lastRunDateTimeFieldSpecified;
        
        private System.DateTime nextRunDateTimeField;
        
        private bool nextRunDateTimeFieldSpecified;
        
        private System.DateTime beginDateField;
        
        private bool beginDateFieldSpecified;
        
        private System.DateTime startTimeField;
        
        private bool startTimeFieldSpecified;
        
        private System.DateTime endDateField;
        
        private bool endDateFieldSpecified;
        
        private System.DateTime endTimeField;
        
        private bool endTimeFieldSpecified;
        
        private uint intervalMinutesField;
        
        private bool disabledField;
        
        private bool deleteJobWhenDoneField;
        
        private bool executeWhenMissedField;
        
        private JobTrigger jobTriggerField;
        
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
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

        public string userID {
            get {
                return this.userIDField;
            }
            set {
                this.userIDField = value;
            }
        }

        public ScriptType scriptType {
            get {
                return this.scriptTypeField;
            }
            set {
                this.scriptTypeField = value;
            }
        }

        public string scriptID {
            get {
                return this.scriptIDField;
            }
            set {
                this.scriptIDField = value;
            }
        }

        public AgentType agentType {
            get {
                return this.agentTypeField;
            }
            set {
                this.agentTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool agentTypeSpecified {
            get {
                return this.agentTypeFieldSpecified;
            }
            set {
                this.agentTypeFieldSpecified = value;
            }
        }

        public bool agentScheduleDisabled {
            get {
                return this.agentScheduleDisabledField;
            }
            set {
                this.agentScheduleDisabledField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool agentScheduleDisabledSpecified {
            get {
                return this.agentScheduleDisabledFieldSpecified;
            }
            set {
                this.agentScheduleDisabledFieldSpecified = value;
            }
        }

        public string agentReportPath {
            get {
                return this.agentReportPathField;
            }
            set {
                this.agentReportPathField = value;
            }
        }

        public uint maxRunTimeMS {
            get {
                return this.maxRunTimeMSField;
            }
            set {
                this.maxRunTimeMSField = value;
            }
        }

        public ushort runningInstancesCount {
            get {
                return this.runningInstancesCountField;
            }
            set {
                this.runningInstancesCountField = value;
            }
        }

        public ushort maxConcurrentInstances {
            get {
                return this.maxConcurrentInstancesField;
            }
            set {
                this.maxConcurrentInstancesField = value;
            }
        }

        public string timeZone {
            get {
                return this.timeZoneField;
            }
            set {
                this.timeZoneField = value;
            }
        }
        
        public System.DateTime lastRunDateTime {
            get {
                return this.lastRunDateTimeField;
            }
            set {
                this.lastRunDateTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool lastRunDateTimeSpecified {
            get {
                return this.lastRunDateTimeFieldSpecified;
            }
            set {
                this.lastRunDateTimeFieldSpecified = value;
            }
        }
        
        public System.DateTime nextRunDateTime {
            get {
                return this.nextRunDateTimeField;
            }
            set {
                this.nextRunDateTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool nextRunDateTimeSpecified {
            get {
                return this.nextRunDateTimeFieldSpecified;
            }
            set {
                this.nextRunDateTimeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime beginDate {
            get {
                return this.beginDateField;
            }
            set {
                this.beginDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool beginDateSpecified {
            get {
                return this.beginDateFieldSpecified;
            }
            set {
                this.beginDateFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="time")]
        public System.DateTime startTime {
            get {
                return this.startTimeField;
            }
            set {
                this.startTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool startTimeSpecified {
            get {
                return this.startTimeFieldSpecified;
            }
            set {
                this.startTimeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime endDate {
            get {
                return this.endDateField;
            }
            set {
                this.endDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool endDateSpecified {
            get {
                return this.endDateFieldSpecified;
            }
            set {
                this.endDateFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="time")]
        public System.DateTime endTime {
            get {
                return this.endTimeField;
            }
            set {
                this.endTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool endTimeSpecified {
            get {
                return this.endTimeFieldSpecified;
            }
            set {
                this.endTimeFieldSpecified = value;
            }
        }
        
        public uint intervalMinutes {
            get {
                return this.intervalMinutesField;
            }
            set {
                this.intervalMinutesField = value;
            }
        }
        
        public bool disabled {
            get {
                return this.disabledField;
            }
            set {
                this.disabledField = value;
            }
        }
        
        public bool deleteJobWhenDone {
            get {
                return this.deleteJobWhenDoneField;
            }
            set {
                this.deleteJobWhenDoneField = value;
            }
        }
        
        public bool executeWhenMissed {
            get {
                return this.executeWhenMissedField;
            }
            set {
                this.executeWhenMissedField = value;
            }
        }

        public JobTrigger jobTrigger {
            get {
                return this.jobTriggerField;
            }
            set {
                this.jobTriggerField = value;
            }
        }
    }
    
    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public class JobTrigger {
        
        private JobTriggerType jobTriggerTypeField;
        
        private DailyTrigger dailyTriggerField;
        
        private WeeklyTrigger weeklyTriggerField;
        
        private MonthlyDateTrigger monthlyDateTriggerField;
        
        private MonthlyDayOfWeekTrigger monthlyDOWTriggerField;
        
        public JobTriggerType jobTriggerType {
            get {
                return this.jobTriggerTypeField;
            }
            set {
                this.jobTriggerTypeField = value;
            }
        }
        
        public DailyTrigger dailyTrigger {
            get {
                return this.dailyTriggerField;
            }
            set {
                this.dailyTriggerField = value;
            }
        }
        
        public WeeklyTrigger weeklyTrigger {
            get {
                return this.weeklyTriggerField;
            }
            set {
                this.weeklyTriggerField = value;
            }
        }
        
        public MonthlyDateTrigger monthlyDateTrigger {
            get {
                return this.monthlyDateTriggerField;
            }
            set {
                this.monthlyDateTriggerField = value;
            }
        }
        
        public MonthlyDayOfWeekTrigger monthlyDOWTrigger {
            get {
                return this.monthlyDOWTriggerField;
            }
            set {
                this.monthlyDOWTriggerField = value;
            }
        }
    }
    
    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public class DailyTrigger {
        
        private ushort daysIntervalField;
        
        public ushort daysInterval {
            get {
                return this.daysIntervalField;
            }
            set {
                this.daysIntervalField = value;
            }
        }
    }
    
    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public class WeeklyTrigger {
        
        private ushort weeksIntervalField;
        
        private DayOfWeek[] dayOfWeekField;
        
        public ushort weeksInterval {
            get {
                return this.weeksIntervalField;
            }
            set {
                this.weeksIntervalField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("dayOfWeek")]
        public DayOfWeek[] dayOfWeek {
            get {
                return this.dayOfWeekField;
            }
            set {
                this.dayOfWeekField = value;
            }
        }
    }
    
    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public class MonthlyDateTrigger {
        
        private string[] dayField;
        
        private string[] monthField;
        
        [System.Xml.Serialization.XmlElementAttribute("day", DataType="gDay")]
        public string[] day {
            get {
                return this.dayField;
            }
            set {
                this.dayField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("month", DataType="gMonth")]
        public string[] month {
            get {
                return this.monthField;
            }
            set {
                this.monthField = value;
            }
        }
    }
    
    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public class MonthlyDayOfWeekTrigger {
        
        private WeekOccurrence[] weeksOccurrenceField;
        
        private DayOfWeek[] dayOfWeekField;
        
        private string[] monthField;
        
        [System.Xml.Serialization.XmlElementAttribute("weeksOccurrence")]
        public WeekOccurrence[] weeksOccurrence {
            get {
                return this.weeksOccurrenceField;
            }
            set {
                this.weeksOccurrenceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("dayOfWeek")]
        public DayOfWeek[] dayOfWeek {
            get {
                return this.dayOfWeekField;
            }
            set {
                this.dayOfWeekField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("month", DataType="gMonth")]
        public string[] month {
            get {
                return this.monthField;
            }
            set {
                this.monthField = value;
            }
        }
    }

    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public class JobInstanceFilter {
        
        private uint[] jobReferenceField;
        
        private JobInstanceStatus jobInstanceStatusField;
        
        private bool jobInstanceStatusFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute("jobReference")]
        public uint[] jobReference {
            get {
                return this.jobReferenceField;
            }
            set {
                this.jobReferenceField = value;
            }
        }
        
        public JobInstanceStatus jobInstanceStatus {
            get {
                return this.jobInstanceStatusField;
            }
            set {
                this.jobInstanceStatusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool jobInstanceStatusSpecified {
            get {
                return this.jobInstanceStatusFieldSpecified;
            }
            set {
                this.jobInstanceStatusFieldSpecified = value;
            }
        }
    }
    
    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public class JobReferenceAndInstanceReferences {
        
        private uint jobReferenceField;
        
        private ulong[] jobInstanceReferenceField;
        
        public uint jobReference {
            get {
                return this.jobReferenceField;
            }
            set {
                this.jobReferenceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("jobInstanceReference")]
        public ulong[] jobInstanceReference {
            get {
                return this.jobInstanceReferenceField;
            }
            set {
                this.jobInstanceReferenceField = value;
            }
        }
    }
    
    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public class TenantArchiveDetails {
        
        private string srcTenantIdField;
        
        private string anonymizedIdField;
        
        public string srcTenantId {
            get {
                return this.srcTenantIdField;
            }
            set {
                this.srcTenantIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string anonymizedId {
            get {
                return this.anonymizedIdField;
            }
            set {
                this.anonymizedIdField = value;
            }
        }
    }
    
    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public class RestoreOptions {
        
        private TenantUnarchiveDetails[] tenantsToUnarchiveField;
        
        private ReplaceType flagOverwriteField;
        
        private ACLOptionType flagACLField;
        
        public RestoreOptions() {
            this.flagOverwriteField = ReplaceType.ReplaceClean;
            this.flagACLField = ACLOptionType.ACLPreserveAndDoNotScrubGuids;
        }
        
        [System.Xml.Serialization.XmlElementAttribute("tenantsToUnarchive")]
        public TenantUnarchiveDetails[] tenantsToUnarchive {
            get {
                return this.tenantsToUnarchiveField;
            }
            set {
                this.tenantsToUnarchiveField = value;
            }
        }
        
        public ReplaceType flagOverwrite {
            get {
                return this.flagOverwriteField;
            }
            set {
                this.flagOverwriteField = value;
            }
        }
        
        [System.ComponentModel.DefaultValueAttribute(ACLOptionType.ACLPreserveAndDoNotScrubGuids)]
        public ACLOptionType flagACL {
            get {
                return this.flagACLField;
            }
            set {
                this.flagACLField = value;
            }
        }
    }

    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public class TenantUnarchiveDetails {
        
        private string srcTenantIdField;
        
        private string targetTenantIdField;
        
        private System.Nullable<UnarchivePathType>[] unarchivePathsField;
        
        public string srcTenantId {
            get {
                return this.srcTenantIdField;
            }
            set {
                this.srcTenantIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string targetTenantId {
            get {
                return this.targetTenantIdField;
            }
            set {
                this.targetTenantIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("unarchivePaths", IsNullable=true)]
        public System.Nullable<UnarchivePathType>[] unarchivePaths {
            get {
                return this.unarchivePathsField;
            }
            set {
                this.unarchivePathsField = value;
            }
        }
    }

    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public class ServiceInstanceConfigParams {
        
        private string serviceInstanceIDField;
        
        private int serviceInstanceCatalogSizeLimitMBField;
        
        private bool serviceInstanceCatalogSizeLimitMBFieldSpecified;
        
        private int personalStorageLimitMBField;
        
        private bool personalStorageLimitMBFieldSpecified;
        
        public string serviceInstanceID {
            get {
                return this.serviceInstanceIDField;
            }
            set {
                this.serviceInstanceIDField = value;
            }
        }
        
        public int serviceInstanceCatalogSizeLimitMB {
            get {
                return this.serviceInstanceCatalogSizeLimitMBField;
            }
            set {
                this.serviceInstanceCatalogSizeLimitMBField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool serviceInstanceCatalogSizeLimitMBSpecified {
            get {
                return this.serviceInstanceCatalogSizeLimitMBFieldSpecified;
            }
            set {
                this.serviceInstanceCatalogSizeLimitMBFieldSpecified = value;
            }
        }
        
        public int personalStorageLimitMB {
            get {
                return this.personalStorageLimitMBField;
            }
            set {
                this.personalStorageLimitMBField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool personalStorageLimitMBSpecified {
            get {
                return this.personalStorageLimitMBFieldSpecified;
            }
            set {
                this.personalStorageLimitMBFieldSpecified = value;
            }
        }
    }

    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public class AnalysisExportResult {
        
        private byte[] viewDataField;
        
        private string mimeTypeField;
        
        private string queryIDField;
        
        private System.Nullable<ExportStatusType> exportStatusField;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] viewData {
            get {
                return this.viewDataField;
            }
            set {
                this.viewDataField = value;
            }
        }
        
        public string mimeType {
            get {
                return this.mimeTypeField;
            }
            set {
                this.mimeTypeField = value;
            }
        }
        
        public string queryID {
            get {
                return this.queryIDField;
            }
            set {
                this.queryIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<ExportStatusType> exportStatus {
            get {
                return this.exportStatusField;
            }
            set {
                this.exportStatusField = value;
            }
        }
    }

    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public class AnalysisExportExecutionOptions {
        
        private bool asyncField;
        
        private bool useMtomField;
        
        private bool refreshField;
        
        public bool @async {
            get {
                return this.asyncField;
            }
            set {
                this.asyncField = value;
            }
        }
        
        public bool useMtom {
            get {
                return this.useMtomField;
            }
            set {
                this.useMtomField = value;
            }
        }
        
        public bool refresh {
            get {
                return this.refreshField;
            }
            set {
                this.refreshField = value;
            }
        }
    }
    
    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public class UpdatedScorecardACLItem {
        
        private ScorecardItemType typeField;
        
        private string pathField;
        
        private string idField;
        
        private System.Nullable<int> permissionField;
        
        private ItemInfo itemInfoField;
        
        public ScorecardItemType type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        public string path {
            get {
                return this.pathField;
            }
            set {
                this.pathField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> permission {
            get {
                return this.permissionField;
            }
            set {
                this.permissionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public ItemInfo itemInfo {
            get {
                return this.itemInfoField;
            }
            set {
                this.itemInfoField = value;
            }
        }
    }
    
    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public class ScorecardDetailsOptions {
        
        private bool includeCatalogObjectsField;
        
        private bool includeCatalogObjectsFieldSpecified;
        
        public bool includeCatalogObjects {
            get {
                return this.includeCatalogObjectsField;
            }
            set {
                this.includeCatalogObjectsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool includeCatalogObjectsSpecified {
            get {
                return this.includeCatalogObjectsFieldSpecified;
            }
            set {
                this.includeCatalogObjectsFieldSpecified = value;
            }
        }
    }
    
    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public class ScorecardSettings {
        
        private AssessmentMappings assessmentMappingsField;
        
        private DimensionMapping[] dimensionMappingsField;
        
        private string watchlistStylesSetField;
        
        private ItemInfo itemInfoField;
        
        private int permissionField;
        
        private bool permissionFieldSpecified;
        
        private System.Nullable<int> timeOutField;
        
        private bool timeOutFieldSpecified;
        
        public AssessmentMappings assessmentMappings {
            get {
                return this.assessmentMappingsField;
            }
            set {
                this.assessmentMappingsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("dimensionMapping", IsNullable=false)]
        public DimensionMapping[] dimensionMappings {
            get {
                return this.dimensionMappingsField;
            }
            set {
                this.dimensionMappingsField = value;
            }
        }
        
        public string watchlistStylesSet {
            get {
                return this.watchlistStylesSetField;
            }
            set {
                this.watchlistStylesSetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public ItemInfo itemInfo {
            get {
                return this.itemInfoField;
            }
            set {
                this.itemInfoField = value;
            }
        }
        
        public int permission {
            get {
                return this.permissionField;
            }
            set {
                this.permissionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool permissionSpecified {
            get {
                return this.permissionFieldSpecified;
            }
            set {
                this.permissionFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> timeOut {
            get {
                return this.timeOutField;
            }
            set {
                this.timeOutField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool timeOutSpecified {
            get {
                return this.timeOutFieldSpecified;
            }
            set {
                this.timeOutFieldSpecified = value;
            }
        }
    }
    
    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public class AssessmentMappings {
        
        private string decimalPlacesField;
        
        private AssessmentMapping[] assessmentMappingField;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string decimalPlaces {
            get {
                return this.decimalPlacesField;
            }
            set {
                this.decimalPlacesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("assessmentMapping")]
        public AssessmentMapping[] assessmentMapping {
            get {
                return this.assessmentMappingField;
            }
            set {
                this.assessmentMappingField = value;
            }
        }
    }
    
    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public class AssessmentMapping {
        
        private string assessmentStateKeyField;
        
        private float maxValueField;
        
        private string statusTextField;
        
        private string iconField;
        
        private string colorField;
        
        public string assessmentStateKey {
            get {
                return this.assessmentStateKeyField;
            }
            set {
                this.assessmentStateKeyField = value;
            }
        }
        
        public float maxValue {
            get {
                return this.maxValueField;
            }
            set {
                this.maxValueField = value;
            }
        }
        
        public string statusText {
            get {
                return this.statusTextField;
            }
            set {
                this.statusTextField = value;
            }
        }
        
        public string icon {
            get {
                return this.iconField;
            }
            set {
                this.iconField = value;
            }
        }
        
        public string color {
            get {
                return this.colorField;
            }
            set {
                this.colorField = value;
            }
        }
    }
    
    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public class DimensionMapping {
        
        private string dimensionIDField;
        
        private bool isMappedField;
        
        private bool isDefaultedField;
        
        private string displayLabelField;
        
        private string mappedToDimensionIDField;
        
        private KPIDimensionValue defaultValueField;
        
        public string dimensionID {
            get {
                return this.dimensionIDField;
            }
            set {
                this.dimensionIDField = value;
            }
        }
        
        public bool isMapped {
            get {
                return this.isMappedField;
            }
            set {
                this.isMappedField = value;
            }
        }
        
        public bool isDefaulted {
            get {
                return this.isDefaultedField;
            }
            set {
                this.isDefaultedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string displayLabel {
            get {
                return this.displayLabelField;
            }
            set {
                this.displayLabelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string mappedToDimensionID {
            get {
                return this.mappedToDimensionIDField;
            }
            set {
                this.mappedToDimensionIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public KPIDimensionValue defaultValue {
            get {
                return this.defaultValueField;
            }
            set {
                this.defaultValueField = value;
            }
        }
    }
    
    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public class KPIDimensionValue {
        
        private string valueField;
        
        private string levelIDField;
        
        private string displayValueField;
        
        public string value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string levelID {
            get {
                return this.levelIDField;
            }
            set {
                this.levelIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string displayValue {
            get {
                return this.displayValueField;
            }
            set {
                this.displayValueField = value;
            }
        }
    }
    
    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public class CauseAndEffectLinkagesUpdateFailure {
        
        private string reasonField;
        
        private CauseAndEffectLinkage linkageField;
        
        public string reason {
            get {
                return this.reasonField;
            }
            set {
                this.reasonField = value;
            }
        }
        
        public CauseAndEffectLinkage linkage {
            get {
                return this.linkageField;
            }
            set {
                this.linkageField = value;
            }
        }
    }
    
    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v12")]
    public class CauseAndEffectLinkage {
        
        private string idField;
        
        private string degreeStrengthField;
        
        private string interactionField;
        
        private string causeRefField;
        
        private string effectRefField;
        
        private CauseAndEffectLinkageOperationType operationField;
        
        private bool operationFieldSpecified;
        
        public string id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        public string degreeStrength {
            get {
                return this.degreeStrengthField;
            }
            set {
                this.degreeStrengthField = value;
            }
        }
        
        public string interaction {
            get {
                return this.interactionField;
            }
            set {
                this.interactionField = value;
            }
        }
        
        public string causeRef {
            get {
                return this.causeRefField;
            }
            set {
                this.causeRefField = value;
            }
        }
        
        public string effectRef {
            get {
                return this.effectRefField;
            }
            set {
                this.effectRefField = value;
            }
        }
        
        public CauseAndEffectLinkageOperationType operation {
            get {
                return this.operationField;
            }
            set {
                this.operationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool operationSpecified {
            get {
                return this.operationFieldSpecified;
            }
            set {
                this.operationFieldSpecified = value;
            }
        }
    }
}
