// Stand-in for the Cognos 10.2 SDK (cognosdotnet_10_2): the plain data types the program uses.
using System;
using System.Xml.Serialization;

namespace cognosdotnet_10_2
{
    public enum propEnum
    {
        OwnerUI, account, ancestors, @base, businessPhone, cafContact, className, classifications, contentLocale,
        creationTime, creatorID, data, dataModificationTime, dateCreated, defaultName, defaultOutputFormat,
        defaultTips, definition, deliveryDefinitionRunKey, deliveryTime, derivedFromObjectIds, description,
        disabled, email, faxPhone, firstName, format, givenName, hasChildren, hidden, homePhone, iconId, id,
        iscognosCreated, item, jobAlertLevels, label, lastName, links, locale, memberOf, memberUsage, members,
        middleName, mobilePhone, modelFile, modelPath, modelType, modificationTime, name, newdmnTime,
        objectClass, options, outputDate, outputLocation, owner, packageOrUrl, packageType, packageURL, parent,
        permissions, personalInfo, pluginDataSrcConnectionString, pluginId, policies, portalTabContentType,
        portalTabCreationDate, portalTabImage, portalTabModelPath, portalTabProperties, portalTabType,
        preferences, previewUri, processId, query, queryNames, reportOptions, reportOutputVersion, searchPath,
        signature, specification, status, storeID, surName, surname, title, type, universeId, upgradeMarkers,
        userName, userPrivilege, versionEndDate, versionID, versionMajorMinor, versionName, xrefObjectId
    }

    public enum orderEnum { ascending, descending }
    public class sort { public orderEnum order { get; set; } public propEnum propName { get; set; } }
    public class queryOptions { public string maxDataBytes { get; set; } public DateTime? asOf { get; set; } }

    /// <summary>
    /// There are only eight classes here, where the SDK's classEnum has many more; any other class
    /// name the server sends makes Enum.Parse in ToObject throw ArgumentException.
    /// </summary>
    public enum classEnum { account, folder, group, output, package, query, report, role }
    public class classEnumProp { public classEnum value { get; set; } }
    public class stringProp { public string value { get; set; } }
    public class base64BinaryProp { public byte[] value { get; set; } }
    public class tokenProp { public string value { get; set; } }
    public class dateTimeProp { public DateTime value { get; set; } }
    public class storeID { public string Value { get; set; } }
    public class storeIDProp { public storeID value { get; set; } }
    public class searchPathMultipleObjectArrayProp { public searchPathMultipleObject[] value { get; set; } }

    public class baseClass
    {
        public classEnumProp objectClass { get; set; }
        public tokenProp defaultName { get; set; }
        public stringProp searchPath { get; set; }
        public storeIDProp storeID { get; set; }
        public dateTimeProp creationTime { get; set; }
    }
    public class account : baseClass { }
    public class group : baseClass { public searchPathMultipleObjectArrayProp members { get; set; } }
    public class role : baseClass { public searchPathMultipleObjectArrayProp members { get; set; } }
    public class output : baseClass { public stringProp format { get; set; } public base64BinaryProp data { get; set; } }
    public class report : baseClass { public stringProp specification { get; set; } }

    public enum runOptionEnum
    {
        asyncWaitTimeOut, asynchDetail, asynchRepeat, asynchReplyTarget, asynchWaitTime, burst, codePageAuto,
        conversationTimeout, delayedExecute, executeSynchronous, fastPathProcessing, objectTimeout,
        outputEncapsulation, outputFormat, parameters, primaryWaitThreshold, prompt, promptForUnanswered,
        promptOptions, promptThreshold, promptsOnly, recursiveBurst, saveOutput, secondaryWaitThreshold,
        serviceTimeout, showQueries, synchReplyTimeLimit, waitOnAsynchReplyTimeout, waitOption, waitTimeout
    }
    public enum outputEncapsulationEnum { none, inline, separateAttachments, multipart, HTMLFragment, refAttachments }

    public abstract class option { }
    public class runOptionBoolean : option { public runOptionEnum name { get; set; } public bool value { get; set; } }
    public class runOptionInt : option { public runOptionEnum name { get; set; } public int value { get; set; } }
    public class runOptionStringArray : option { public runOptionEnum name { get; set; } public string[] value { get; set; } }
    public class runOptionOutputEncapsulation : option { public runOptionEnum name { get; set; } public outputEncapsulationEnum value { get; set; } }

    public class parameterValue { public string name { get; set; } public parmValueItem[] value { get; set; } }
    [XmlInclude(typeof(simpleParmValueItem))]
    public class parmValueItem { public bool inclusive { get; set; } }
    public class simpleParmValueItem : parmValueItem { public string display { get; set; } public string use { get; set; } }

    public enum promptTypeEnum { notApplicable, optional, required }
    public enum parameterDataTypeEnum { xsdString, xsdInt, xsdDecimal, xsdDate, xsdDateTime, xsdBoolean }
    public enum parameterCapabilityEnum { multivalued, optional, range }
    public class multilingualString { public string locale { get; set; } public string value { get; set; } }
    public class metadataModelExpression { public string Value { get; set; } }

    public class baseParameter { public string name { get; set; } }
    public class parameter : baseParameter
    {
        public parmValueItem[] defaultValue { get; set; }
        public parameterCapabilityEnum[] capabilities { get; set; }
        public promptTypeEnum promptType { get; set; }
        public bool promptTypeSpecified { get; set; }
        public parameterDataTypeEnum type { get; set; }
        public bool typeSpecified { get; set; }
        public multilingualString[] caption { get; set; }
        public string modelFilterItem { get; set; }
        public metadataModelExpression useValueExpression { get; set; }
    }

    public class specification { public string Value { get; set; } }
    public class reportServiceMetadataSpecification : asynchSpecification { }
    public class asynchSpecification : specification { public specification value { get; set; } }

    public enum asynchReplyStatusEnum { working, complete, conversationComplete, promptsPending }
    public enum asynchDetailReportStatusEnum { complete, prompting, promptsPending, promptsRequired, promptRequired }

    public class asynchRequest { internal string conversation; }
    public class reportPrimaryRequest : asynchRequest { }
    public class asynchSecondaryRequest : asynchRequest { public string name { get; set; } }

    public class asynchReply
    {
        public asynchReplyStatusEnum status { get; set; }
        public reportPrimaryRequest primaryRequest { get; set; }
        public asynchSecondaryRequest[] secondaryRequests { get; set; }
        public asynchDetail[] details { get; set; }
    }

    public abstract class asynchDetail { }
    public class asynchDetailReportStatus : asynchDetail { public asynchDetailReportStatusEnum status { get; set; } }
    public class asynchDetailParameterValues : asynchDetail { public parameterValue[] parameters { get; set; } }
    public class asynchDetailParameters : asynchDetail { public baseParameter[] parameters { get; set; } }
    public class asynchDetailReportOutput : asynchDetail { public string[] outputPages { get; set; } }
    public class asynchDetailReportMetadata : asynchDetail { public xmlEncodedXML metadata { get; set; } }
    public class asynchDetailReportValidation : asynchDetail { public xmlEncodedXML queryInfo { get; set; } }
}
