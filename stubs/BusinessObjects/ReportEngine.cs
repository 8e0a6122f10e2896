// Stand-in for the SAP BusinessObjects web-service SDK (BusinessObjects.DSWS.ReportEngine): no
// BusinessObjects server can be had here, so opening a document fails as an unreachable server
// does; the request and view types are plain data.
namespace BusinessObjects.DSWS.ReportEngine
{
    public class ReportEngine
    {
        private readonly Consumer consumer; private readonly string url;
        private ReportEngine(Consumer consumer, string url) { this.consumer = consumer; this.url = url; }
        public static ReportEngine GetInstance(Consumer consumer, string url) => new ReportEngine(consumer, url);
        /// <summary>
        /// GetDocumentInformation ignores every argument and always throws the unreachable-server
        /// DSWSException, so this stub never returns a view, a prompt list or document data.
        /// </summary>
        public DocumentInformation GetDocumentInformation(string documentReference, RetrieveMustFillInfo retrieveMustFillInfo,
            Action[] actions, Navigate navigate, RetrieveData retrieveData) => throw consumer.Unreachable(url);
    }

    public class DocumentInformation
    {
        public View View { get; set; }
        public bool MustFillPrompts { get; set; }
        public PromptInfo[] PromptInfo { get; set; }
    }

    public abstract class View { }
    public class BinaryView : View { public byte[] Content { get; set; } }
    public class CharacterView : View { public string Content { get; set; } }

    public enum OutputFormatType { Default, PDF, HTML, XML, EXCEL, EXCEL2007 }
    public enum ViewModeType { Interactive, FULLPAGE, REPORT_PAGE, DATA, Data, Refreshable }
    public enum ViewType { SNAPSHOT, FULL, Binary, Character, HTML }

    public class ViewSupport
    {
        public OutputFormatType OutputFormat { get; set; }
        public ViewModeType ViewMode { get; set; }
        public ViewType ViewType { get; set; }
    }

    public abstract class RetrieveView { public ViewSupport ViewSupport { get; set; } }
    public class RetrieveBinaryView : RetrieveView { }
    public class RetrieveCharacterView : RetrieveView { }
    public class RetrieveData { public RetrieveView RetrieveView { get; set; } }

    public class RetrievePromptsInfo { }
    public class RetrieveDataSourceParameterValues { }
    public class RetrieveQueryContext { }
    public class RetrieveMustFillInfo
    {
        public RetrievePromptsInfo RetrievePromptsInfo { get; set; }
        public RetrieveDataSourceParameterValues RetrieveDataSourceParameterValues { get; set; }
        public RetrieveQueryContext RetrieveQueryContext { get; set; }
    }

    public abstract class Action { }
    public class Refresh : Action { }
    public class FillPrompts : Action { public FillPrompt[] FillPromptList { get; set; } }
    public class FillPrompt
    {
        public string ID { get; set; }
        public PromptValue[] Values { get; set; }
    }

    public abstract class Navigate { }
    public class NavigateToLastPage : Navigate { }

    public class PromptInfo
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string PromptType { get; set; }
        public bool Optional { get; set; }
        public PromptValue[] DefaultValues { get; set; }
        public PromptValue[] PreviousValues { get; set; }
    }

    public abstract class PromptValue { }
    public class DiscretePromptValue : PromptValue { public string Value { get; set; } }
    public class RangePromptValue : PromptValue
    {
        public string StartValue { get; set; }
        public string EndValue { get; set; }
    }
}
