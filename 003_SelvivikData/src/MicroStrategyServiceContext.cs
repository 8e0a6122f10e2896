/*
 * Calls the MicroStrategy REST API for connection models. Every call goes through Send, which
 * takes the REST root from GetRestUrl and adds the configured network credentials, the model's
 * cookie container, the auth token (model.SessionId) and a project header resolved by ProjectId.
 * ProjectId caches its lookups in the singleton, so every caller shares them. Sign-in stores a new
 * token and cookie container on the model, and EnsureSession is called first by each catalog,
 * prompt, selector and export method. Those methods each create a fresh report or document
 * instance, answer its prompts from the parameter XML, and then read or export it. Most failures
 * are caught and logged, then reported through the message text, an empty result or null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Telerik.Windows.Controls;

namespace Selvivik.Data
{
    /// <summary>
    /// Client of the MicroStrategy server's REST API: session (auth token and session cookie),
    /// folder browsing, report and document instances, prompts, selectors and export.
    /// The REST root is the connection's REST url, or the web server's /MicroStrategyLibrary/api.
    /// Prompt answers travel between the callers as one XML string:
    /// &lt;prompts&gt;&lt;prompt id="key" type="type"&gt;&lt;answer id="element"&gt;value&lt;/answer&gt;&lt;/prompt&gt;&lt;/prompts&gt;
    /// </summary>
    public class MicroStrategyServiceContext
    {
        private static MicroStrategyServiceContext instance;

        public static MicroStrategyServiceContext Instance
        {
            get
            {
                // Created on first read of Instance; afterwards every caller gets the same object
                // and so shares its project-id cache.
                if (instance == null)
                {
                    instance = new MicroStrategyServiceContext();
                }
                return instance;
            }
        }

        private MicroStrategyServiceContext()
        {
        }

        #region http

        private string GetRestUrl(BIModel model)
        {
            // A REST url on the connection, when set, is used as it stands, apart from the
            // trailing slash below.
            string url = model.SAP_Rest_Url;
            if (string.IsNullOrEmpty(url))
            {
                Uri web = new Uri(model.Url.Trim());
                // GetLeftPart(Authority) keeps only the scheme, host and port of the web url and
                // drops its path, so the library API path is appended to the server root.
                url = web.GetLeftPart(UriPartial.Authority) + "/MicroStrategyLibrary/api";
            }
            // Exactly one trailing slash is kept, so Send can append paths such as "auth/login"
            // directly; a root ending in "api//" becomes "api/".
            return url.TrimEnd('/') + "/";
        }

        private void SetNetworkCredentials(HttpWebRequest request)
        {
            try
            {
                string requestType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                // Enum.Parse throws when the setting is missing or names no member; the catch
                // below logs this and the request goes out with no explicit credentials.
                NetWorkConnectionType networkCredentialsType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), requestType);
                // The three checks are exclusive, and any other member of the enum sets no
                // credentials.
                if (networkCredentialsType == NetWorkConnectionType.DefaultCredentials)
                {
                    request.Credentials = CredentialCache.DefaultCredentials;
                }
                if (networkCredentialsType == NetWorkConnectionType.DefaultNetworkCredentials)
                {
                    request.Credentials = CredentialCache.DefaultNetworkCredentials;
                }
                if (networkCredentialsType == NetWorkConnectionType.CustomNetworkCredentials)
                {
                    string username = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                    string password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                    string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                    request.Credentials = new NetworkCredential(username, password, domain);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Sends one REST call with the session's token, project and cookies, and returns the
        /// response body. A refused or failed call throws the WebException of the request.
        /// </summary>
        private string Send(BIModel model, string method, string path, string body, WebHeaderCollection responseHeaders = null)
        {
            int timeOut = 0;
            // A missing or non-numeric CommonTimeOut leaves 0, and the request then keeps its
            // default timeout.
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out timeOut);
            string url = GetRestUrl(model) + path;
            Logger4Net.Write(LogLevel.Info, "Requesting Url : " + url);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            SetNetworkCredentials(request);
            request.Method = method;
            request.Accept = "application/json";
            if (timeOut > 0)
            {
                // The setting is in seconds and Timeout takes milliseconds, so 30 becomes 30000.
                request.Timeout = timeOut * 1000;
            }
            // The container belongs to the model and is reused by every call made with it, so
            // cookies the server sets at sign-in are sent back on later calls.
            if (model.Additional_cookie == null)
            {
                model.Additional_cookie = new CookieContainer();
            }
            request.CookieContainer = model.Additional_cookie;
            if (!string.IsNullOrEmpty(model.SessionId))
            {
                // SessionId holds the token that CreateSessionId_Error took from the login
                // response header.
                request.Headers.Add("X-MSTR-AuthToken", model.SessionId);
            }
            // The project list and the auth calls carry no project header. This also keeps
            // ProjectId's own "projects" call from calling ProjectId again.
            string projectId = path == "projects" || path.StartsWith("auth/") ? string.Empty : ProjectId(model);
            if (!string.IsNullOrEmpty(projectId))
            {
                request.Headers.Add("X-MSTR-ProjectID", projectId);
            }
            // A null body writes no content, as GET calls do; an empty string still sends a JSON
            // content type with length 0, as instance creation and logout do.
            if (body != null)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                request.ContentType = "application/json";
                request.ContentLength = bytes.Length;
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(bytes, 0, bytes.Length);
                }
            }
            // For an error status GetResponse throws a WebException, which reaches the caller;
            // ErrorText can then read the server's error body from it.
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                if (responseHeaders != null)
                {
                    // Headers are copied before the response is disposed, so sign-in can read
                    // X-MSTR-AuthToken afterwards.
                    responseHeaders.Add(response.Headers);
                }
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Maps a project name to its id for all models and sessions. It is locked because calls
        /// also run on thread-pool tasks (CheckBISession, GetMicroStrategyParametersXMLAsync).
        /// </summary>
        private readonly Dictionary<string, string> projectIds = new Dictionary<string, string>();

        /// <summary>
        /// The id of the connection's project. The connection may name the project instead (as the
        /// web urls do); then the id is looked up once among the projects the session sees.
        /// </summary>
        private string ProjectId(BIModel model)
        {
            string project = model.Project_Id;
            // A 32-digit hex string is taken to be an id already. An empty value passes through,
            // and Send then adds no project header.
            if (string.IsNullOrEmpty(project) || Regex.IsMatch(project, "^[0-9A-Fa-f]{32}$"))
            {
                return project;
            }
            string id;
            // The lock covers only the lookup and the store, not the network call, so two threads
            // may both query; the later store overwrites the earlier one.
            lock (projectIds)
            {
                if (projectIds.TryGetValue(project, out id))
                {
                    return id;
                }
            }
            // Matches the name case-insensitively against each project's "name" field; the first
            // match wins.
            JToken match = JArray.Parse(Send(model, "GET", "projects", null)).FirstOrDefault(p => string.Equals((string)p["name"], project, StringComparison.OrdinalIgnoreCase));
            // When no project matches, the name itself is stored and sent as the id, so the lookup
            // is not repeated for it.
            id = match == null ? project : (string)match["id"];
            lock (projectIds)
            {
                projectIds[project] = id;
            }
            return id;
        }

        private static string ErrorText(Exception ex)
        {
            // When the server returned a body, its JSON "message" is appended to the exception
            // text. A body that cannot be read or is not JSON falls into the empty catch, leaving
            // only ex.Message.
            WebException webEx = ex as WebException;
            if (webEx != null && webEx.Response != null)
            {
                try
                {
                    using (StreamReader reader = new StreamReader(webEx.Response.GetResponseStream()))
                    {
                        string text = reader.ReadToEnd();
                        JObject error = JObject.Parse(text);
                        return ex.Message + " " + (string)error["message"];
                    }
                }
                catch
                {
                }
            }
            return ex.Message;
        }

        #endregion

        #region session

        public string CreateSessionId(BIModel model)
        {
            string message = string.Empty;
            // The refusal text is dropped; callers see only an empty token on failure.
            return CreateSessionId_Error(model, ref message);
        }

        /// <summary>Signs in as CreateSessionId does; a refusal's text (the server's message) is put in exception_message.</summary>
        public string CreateSessionId_Error(BIModel model, ref string exception_message)
        {
            Logger4Net.Write(LogLevel.Trace, "CreateSessionId Method Entry:");
            string sessionId = string.Empty;
            try
            {
                // Clears the old token and cookies first, so the login request carries neither
                // (Send adds the token header only when it is non-empty). The new container
                // collects the new session cookie.
                model.SessionId = string.Empty;
                model.Additional_cookie = new CookieContainer();
                // With no auth type chosen, standard mode is used; the enum's integer value is
                // sent as loginMode.
                int loginMode = model.Selected_MSAuthType != null ? (int)model.Selected_MSAuthType.authType : (int)MSAuthType.MWSStandard;
                JObject login = new JObject();
                login["username"] = model.UserName;
                login["password"] = model.Password;
                login["loginMode"] = loginMode;
                WebHeaderCollection headers = new WebHeaderCollection();
                Send(model, "POST", "auth/login", login.ToString(), headers);
                // The token arrives as a response header, not in the body. A missing header gives
                // an empty string, which callers treat as a failed sign-in.
                sessionId = headers["X-MSTR-AuthToken"] ?? string.Empty;
                // Reached only when the login call did not throw.
                model.CookieSession_CreatedTime = DateTime.Now;
            }
            catch (Exception ex)
            {
                exception_message = ErrorText(ex);
                Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + model.ActualUserName + " " + exception_message);
                Logger4Net.WriteException(ex);
                sessionId = string.Empty;
            }
            // Written on both paths, so a failed sign-in leaves the model with an empty token.
            model.SessionId = sessionId;
            return sessionId;
        }

        /// <summary>
        /// With no token, returns false without a call. Otherwise any failure of the sessions call,
        /// such as an expired token or a network error, counts as not alive.
        /// </summary>
        public bool IsSessionAlive(BIModel model)
        {
            if (string.IsNullOrEmpty(model.SessionId))
            {
                return false;
            }
            try
            {
                Send(model, "GET", "sessions", null);
                return true;
            }
            catch (Exception ex)
            {
                Logger4Net.Write(LogLevel.Debug, "MicroStrategy session check failed: " + ex.Message);
                return false;
            }
        }

        public void Logoff(BIModel model)
        {
            try
            {
                if (!string.IsNullOrEmpty(model.SessionId))
                {
                    // Logout is sent only while there is a token, and its errors are only logged;
                    // the local token and both cookie containers are reset either way.
                    Send(model, "POST", "auth/logout", string.Empty);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            model.SessionId = string.Empty;
            model.Cookie = new CookieContainer();
            model.Additional_cookie = new CookieContainer();
        }

        private void EnsureSession(BIModel model)
        {
            // Reuses a live session and otherwise signs in again, at the cost of one check call
            // each time.
            if (!IsSessionAlive(model))
            {
                model.SessionId = CreateSessionId(model);
            }
            if (string.IsNullOrEmpty(model.SessionId))
            {
                // Throws a WebException carrying the configured message, so the callers' catch
                // blocks report it like a failed call.
                throw new WebException(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV365").ToString(), WebExceptionStatus.ConnectFailure);
            }
        }

        /// <summary>
        /// Checks the models in order and signs in again where a session is gone. It stops at the
        /// first model that cannot sign in and returns false; a null or empty list counts as
        /// success.
        /// </summary>
        public async Task<bool> CheckBISession(List<BIModel> biModels)
        {
            bool isSuccess = true;
            if (biModels == null || biModels.Count == 0)
            {
                return isSuccess;
            }
            foreach (BIModel user in biModels)
            {
                // The blocking HTTP calls run on the thread pool, so a calling UI thread stays
                // responsive while they wait.
                if (!await Task.Run(() => IsSessionAlive(user)))
                {
                    user.SessionId = await Task.Run(() => CreateSessionId(user));
                }
                if (string.IsNullOrEmpty(user.SessionId))
                {
                    string message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV365").ToString();
                    // The alert window is shown only when not running as server; the warning is
                    // logged in both cases.
                    if (!(GlobalSharedData.Instance.IsServer))
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = message },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                    }
                    Logger4Net.Write(LogLevel.Warn, message);
                    isSuccess = false;
                    break;
                }
            }
            return isSuccess;
        }

        #endregion

        #region catalog

        /// <summary>
        /// The folders of the connection's project (the connection itself), or the content of
        /// the folder the model stands for. Folders browse on, reports and documents are leaves.
        /// </summary>
        public List<BIModel> GetBIModelChildren(BIModel model)
        {
            List<BIModel> children = new List<BIModel>();
            try
            {
                EnsureSession(model);
                // A model with no item id stands for the connection itself, so its top-level
                // folders are listed.
                bool isRoot = string.IsNullOrEmpty(model.sap_item_CUID);
                string response = Send(model, "GET", isRoot ? "folders" : "folders/" + model.sap_item_CUID, null);
                foreach (JToken item in JArray.Parse(response))
                {
                    // An item without a type counts as 0 and is skipped by the else branch.
                    int type = (int?)item["type"] ?? 0;
                    BIModel child = new BIModel();
                    child.Inherit(model);
                    child.Name = (string)item["name"];
                    child.sap_item_CUID = (string)item["id"];
                    // Builds the path GetObjectId walks: a top-level "Sales" gets "/Sales", and
                    // its child "Q1" gets "/Sales/Q1". The root model's own Paths is not used.
                    child.Paths = (isRoot ? string.Empty : model.Paths) + "/" + child.Name;
                    if (type == 8)
                    {
                        child.Type = "Folder";
                        child.ModelType = BIModelType.Folder;
                        child.HasChildren = true;
                        child.Image = "/Selvivik.Controls;component/Resources/Icons/Folder.png";
                    }
                    else if (type == 3)
                    {
                        child.Type = "Report";
                        child.ModelType = BIModelType.Report;
                        child.HasChildren = false;
                        child.Image = "/Selvivik.Controls;component/Resources/Icons/Report.gif";
                    }
                    else if (type == 55)
                    {
                        child.Type = "Dashboard";
                        child.ModelType = BIModelType.Dashboard;
                        child.HasChildren = false;
                        child.Image = "/Selvivik.Controls;component/Resources/Icons/DashboardPage.gif";
                    }
                    else
                    {
                        // Only types 8, 3 and 55 become children, as folder, report and dashboard;
                        // all other items are left out.
                        continue;
                    }
                    children.Add(child);
                }
            }
            catch (Exception ex)
            {
                // A failure ends the loop, and the children added before it are still returned.
                Logger4Net.Write(LogLevel.Error, ErrorText(ex));
                Logger4Net.WriteException(ex);
            }
            return children;
        }

        /// <summary>
        /// The id of the object at path ("/Folder/…/Name", as the connection tree's Paths give it),
        /// read folder by folder from the connection's top level; empty when it is not found.
        /// </summary>
        public string GetObjectId(BIModel model, string path)
        {
            string id = string.Empty;
            try
            {
                EnsureSession(model);
                // Empty segments are removed, so leading and doubled slashes are ignored. For
                // "/Sales/Q1", "Sales" is found in "folders" (say id A), then "Q1" in "folders/A",
                // and Q1's id is returned. An empty path returns an empty id.
                foreach (string name in (path ?? string.Empty).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    JToken item = JArray.Parse(Send(model, "GET", id.Length == 0 ? "folders" : "folders/" + id, null))
                        .FirstOrDefault(i => string.Equals((string)i["name"], name.Trim(), StringComparison.OrdinalIgnoreCase));
                    if (item == null)
                    {
                        // Any segment not found at its level ends the walk with an empty id.
                        return string.Empty;
                    }
                    id = (string)item["id"];
                }
            }
            catch (Exception ex)
            {
                Logger4Net.Write(LogLevel.Error, ErrorText(ex));
                return string.Empty;
            }
            return id;
        }

        /// <summary>
        /// Loads the children into model.Children in place.
        /// </summary>
        public void GetChildren(BIModel model)
        {
            List<BIModel> children = GetBIModelChildren(model);
            if (model.Children == null)
            {
                model.Children = new BIModelCollection();
            }
            // Adds to whatever Children already holds without clearing it; HasChildren then
            // follows the total count.
            children.ForEach(f => model.Children.Add(f));
            model.HasChildren = model.Children.Count > 0;
        }

        #endregion

        #region prompts

        private static string ObjectPath(bool isDocument, string objectId)
        {
            // For report id X this gives "reports/X/instances", and the instance id is appended to
            // form the instance path.
            return (isDocument ? "documents/" : "reports/") + objectId + "/instances";
        }

        private string CreateInstance(BIModel model, bool isDocument, string objectId)
        {
            JObject result = JObject.Parse(Send(model, "POST", ObjectPath(isDocument, objectId), string.Empty));
            // The instance id is read from "instanceId", or from "mid" when the response has no
            // "instanceId".
            return (string)(result["instanceId"] ?? result["mid"]);
        }

        private static EnumWebPromptType PromptType(string type)
        {
            // Matching ignores case; null and unknown types map to unsupported.
            switch ((type ?? string.Empty).ToUpper())
            {
                case "VALUE": return EnumWebPromptType.WebPromptTypeConstant;
                case "ELEMENTS": return EnumWebPromptType.WebPromptTypeElements;
                case "EXPRESSION": return EnumWebPromptType.WebPromptTypeExpression;
                case "OBJECTS": return EnumWebPromptType.WebPromptTypeObjects;
                case "LEVEL": return EnumWebPromptType.WebPromptTypeDimty;
                default: return EnumWebPromptType.WebPromptTypeUnsupported;
            }
        }

        /// <summary>
        /// Answers the instance's prompts with the answers of a parameter string.
        /// </summary>
        private void AnswerPrompts(BIModel model, string instancePath, string parameters)
        {
            XElement root = ParseParameters(parameters);
            if (root == null)
            {
                // With no parameter string, or one that is not XML, nothing is sent and the
                // instance keeps its prompts unanswered.
                return;
            }
            JArray prompts = new JArray();
            foreach (XElement prompt in root.Elements("prompt"))
            {
                JObject answer = new JObject();
                answer["key"] = (string)prompt.Attribute("id");
                // The type attribute holds the enum name that SetMicroStrategyParametersXML wrote.
                // A constant prompt sends its first answer's text as a single VALUE, so &lt;prompt
                // id="P1" type="WebPromptTypeConstant"&gt;&lt;answer id="P1"&gt;10&lt;/answer&gt;
                // gives {"key":"P1","type":"VALUE","answers":"10"}.
                if ((string)prompt.Attribute("type") == EnumWebPromptType.WebPromptTypeConstant.ToString())
                {
                    answer["type"] = "VALUE";
                    answer["answers"] = prompt.Elements("answer").Select(a => a.Value).FirstOrDefault() ?? string.Empty;
                }
                else
                {
                    // Every other type, an empty type included, is sent as ELEMENTS with each
                    // answer's id attribute as an element id.
                    answer["type"] = "ELEMENTS";
                    answer["answers"] = new JArray(prompt.Elements("answer").Select(a => new JObject(new JProperty("id", (string)a.Attribute("id")))));
                }
                prompts.Add(answer);
            }
            // All prompts are answered in one PUT; an element prompt without answers is sent with
            // an empty array.
            Send(model, "PUT", instancePath + "/prompts/answers", new JObject(new JProperty("prompts", prompts)).ToString());
        }

        private MicroPromptModelCollection ReadPrompts(BIModel model, string instancePath, bool loadElements, string parameters)
        {
            MicroPromptModelCollection collection = new MicroPromptModelCollection();
            foreach (JToken prompt in JArray.Parse(Send(model, "GET", instancePath + "/prompts", null)))
            {
                // The key falls back to "id", and the label to "name", when the response lacks
                // them.
                string key = (string)(prompt["key"] ?? prompt["id"]);
                MicroPromptModel item = new MicroPromptModel()
                {
                    Id = key,
                    Prompt_Label = (string)(prompt["title"] ?? prompt["name"]),
                    Prompt_Type = PromptType((string)prompt["type"])
                };
                Dictionary<string, string> data = new Dictionary<string, string>();
                if (item.Prompt_Type == EnumWebPromptType.WebPromptTypeConstant)
                {
                    // A constant prompt's data holds one entry keyed by the prompt key: its
                    // current answers, else its default, else empty when both are null.
                    JToken answer = prompt["answers"] ?? prompt["defaultAnswer"];
                    data[key] = answer == null || answer.Type == JTokenType.Null ? string.Empty : answer.ToString();
                }
                else if (loadElements && item.Prompt_Type == EnumWebPromptType.WebPromptTypeElements)
                {
                    // Element prompts cost one extra call each, and only when loadElements is set;
                    // the data then maps element id to name.
                    JObject elements = JObject.Parse(Send(model, "GET", instancePath + "/prompts/" + key + "/elements", null));
                    foreach (JToken element in (JArray)elements["elements"] ?? new JArray())
                    {
                        data[(string)element["id"]] = (string)element["name"];
                    }
                }
                item.Prompt_Data = data;
                JArray answered = prompt["answers"] as JArray;
                // Elements already answered on the instance go into Prompt_Data_selected; only
                // object entries with an id are taken, and their name falls back to the id.
                if (item.Prompt_Type != EnumWebPromptType.WebPromptTypeConstant && answered != null)
                {
                    foreach (JToken answer in answered.Where(a => a.Type == JTokenType.Object && a["id"] != null))
                    {
                        item.Prompt_Data_selected[(string)answer["id"]] = (string)(answer["name"] ?? answer["id"]);
                    }
                }
                // Keeps this prompt's own element from the caller's parameter string, or empty
                // when that string has none.
                item.Prompt_answerxml = AnswerOf(parameters, key);
                collection.Add(item);
            }
            return collection;
        }

        public MicroPromptModelCollection GetMicroStrategyPromptsData(BIModel model, bool isDocument, string objectId, ref string message, bool loadElements, string parameters)
        {
            MicroPromptModelCollection collection = new MicroPromptModelCollection();
            try
            {
                EnsureSession(model);
                // Each call creates a new instance, so prompts are read as the server sets them up
                // for a fresh run.
                string instancePath = ObjectPath(isDocument, objectId) + "/" + CreateInstance(model, isDocument, objectId);
                collection = ReadPrompts(model, instancePath, loadElements, parameters);
                // Text is appended to message, never replaced, so the caller's earlier text is
                // kept.
                message = message + collection.Count + " prompts read for " + objectId;
            }
            catch (Exception ex)
            {
                message = message + ErrorText(ex);
                Logger4Net.WriteException(ex);
            }
            return collection;
        }

        /// <summary>
        /// The prompt answers the server holds for the object (value defaults and the elements
        /// already answered), as a parameter string. Empty when the object has no prompts or the call fails.
        /// </summary>
        public string GetMicroStrategyParametersXML(BIModel model, bool isDocument, string objectId, ref string message)
        {
            // Reads without elements and without parameters, so only the server's defaults and
            // current answers are seen.
            MicroPromptModelCollection prompts = GetMicroStrategyPromptsData(model, isDocument, objectId, ref message, false, string.Empty);
            if (prompts.Count == 0)
            {
                return string.Empty;
            }
            MicroPrompts answers = new MicroPrompts();
            foreach (MicroPromptModel prompt in prompts)
            {
                // A constant prompt keeps its non-empty entry, keyed by the prompt key, and other
                // prompts copy their selected elements. Prompts with nothing given are left out of
                // the string.
                Dictionary<string, string> given = prompt.Prompt_Type == EnumWebPromptType.WebPromptTypeConstant
                    ? prompt.Prompt_Data.Where(d => !string.IsNullOrEmpty(d.Value)).ToDictionary(d => d.Key, d => d.Value)
                    : new Dictionary<string, string>(prompt.Prompt_Data_selected);
                if (given.Count > 0)
                {
                    answers.prompttypelist[prompt.Id] = prompt.Prompt_Type.ToString();
                    answers.promptelementslist_selected[prompt.Id] = given;
                }
            }
            return SetMicroStrategyParametersXML(model, answers, ref message);
        }

        public Task<string> GetMicroStrategyParametersXMLAsync(BIModel model, bool isDocument, string objectId, string message)
        {
            // message is passed by value here, so text added inside does not reach the caller.
            return Task.Run(() => GetMicroStrategyParametersXML(model, isDocument, objectId, ref message));
        }

        /// <summary>
        /// Writes the chosen answers (prompttypelist and promptelementslist_selected, keyed by
        /// prompt) as a parameter string; requestDetails tells what was written.
        /// </summary>
        public string SetMicroStrategyParametersXML(BIModel model, MicroPrompts prompts, ref string requestDetails)
        {
            XElement root = new XElement("prompts");
            foreach (KeyValuePair<string, Dictionary<string, string>> prompt in prompts.promptelementslist_selected)
            {
                string type = string.Empty;
                // TryGetValue leaves type null for a prompt missing from prompttypelist; it is
                // written as an empty attribute, which AnswerPrompts treats as ELEMENTS.
                prompts.prompttypelist.TryGetValue(prompt.Key, out type);
                root.Add(new XElement("prompt", new XAttribute("id", prompt.Key), new XAttribute("type", type ?? string.Empty),
                    prompt.Value.Select(a => new XElement("answer", new XAttribute("id", a.Key), a.Value))));
            }
            // The id in the text is documentid or reportid, chosen by isdocument.
            requestDetails = requestDetails + root.Elements().Count() + " prompt answers for " + (prompts.isdocument ? prompts.documentid : prompts.reportid);
            // With no answers the result is an empty string rather than an empty prompts element,
            // so callers see no parameters at all.
            return root.HasElements ? root.ToString(SaveOptions.DisableFormatting) : string.Empty;
        }

        private static XElement ParseParameters(string parameters)
        {
            // Text that does not start with "&lt;" after leading whitespace is not treated as XML.
            // Malformed XML is logged, and both cases give null, which callers treat as no
            // answers.
            if (string.IsNullOrEmpty(parameters) || !parameters.TrimStart().StartsWith("<"))
            {
                return null;
            }
            try
            {
                return XElement.Parse(parameters.Trim());
            }
            catch (XmlException ex)
            {
                Logger4Net.WriteException(ex);
                return null;
            }
        }

        private static string AnswerOf(string parameters, string promptKey)
        {
            XElement root = ParseParameters(parameters);
            // The first prompt element with a matching id is returned unformatted, ready to be
            // stored in Prompt_answerxml.
            XElement prompt = root == null ? null : root.Elements("prompt").FirstOrDefault(p => (string)p.Attribute("id") == promptKey);
            return prompt == null ? string.Empty : prompt.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// The value given to a value (constant) prompt in a parameter string; empty when absent.
        /// </summary>
        public string ParseMSConstantPrompt(string parameters, string promptKey)
        {
            XElement root = ParseParameters(parameters);
            if (root == null)
            {
                return string.Empty;
            }
            // Searches the answers of every prompt by the answer's id. For a constant prompt
            // written by GetMicroStrategyParametersXML, that id is the prompt key.
            XElement answer = root.Elements("prompt").Elements("answer").FirstOrDefault(a => (string)a.Attribute("id") == promptKey);
            return answer == null ? string.Empty : answer.Value;
        }

        #endregion

        #region selectors and export

        /// <summary>
        /// The selectors of a document instance (prompts answered from parameters), each with
        /// its elements.
        /// </summary>
        public MicroPromptModelCollection GetMicroStrategySelectorsData(BIModel model, bool isDocument, string objectId, ref string message, bool loadElements, string parameters)
        {
            MicroPromptModelCollection collection = new MicroPromptModelCollection();
            try
            {
                EnsureSession(model);
                string instancePath = ObjectPath(isDocument, objectId) + "/" + CreateInstance(model, isDocument, objectId);
                // Prompts are answered before the selectors are read, so the selectors reflect the
                // instance those answers produce.
                AnswerPrompts(model, instancePath, parameters);
                foreach (JToken selector in JArray.Parse(Send(model, "GET", instancePath + "/selectors", null)))
                {
                    MicroPromptModel item = new MicroPromptModel()
                    {
                        Id = (string)selector["key"],
                        Prompt_Label = (string)(selector["name"] ?? selector["key"]),
                        Prompt_Type = EnumWebPromptType.WebPromptTypeElements
                    };
                    Dictionary<string, string> data = new Dictionary<string, string>();
                    if (loadElements)
                    {
                        // Elements come from the selector response itself, with no extra call per
                        // selector.
                        foreach (JToken element in (JArray)selector["elements"] ?? new JArray())
                        {
                            data[(string)element["id"]] = (string)element["name"];
                        }
                    }
                    item.Prompt_Data = data;
                    collection.Add(item);
                }
                message = message + collection.Count + " selectors read for " + objectId;
            }
            catch (Exception ex)
            {
                message = message + ErrorText(ex);
                Logger4Net.WriteException(ex);
            }
            return collection;
        }

        /// <summary>
        /// Exports a new instance of the object, prompts answered from parameters and selectors
        /// set to their selected elements, in the format asked (PDF or CSV data). Null on failure.
        /// </summary>
        public byte[] GetMicroStrategyExportData(BIModel model, bool isDocument, string objectId, ref string message, bool loadElements, string parameters, MicroPromptModelCollection selectors, string format)
        {
            try
            {
                EnsureSession(model);
                string instancePath = ObjectPath(isDocument, objectId) + "/" + CreateInstance(model, isDocument, objectId);
                // The order matters: instance, then prompt answers, then selections, then export,
                // so the export reflects all of them.
                AnswerPrompts(model, instancePath, parameters);
                foreach (MicroPromptModel selector in selectors ?? new MicroPromptModelCollection())
                {
                    // Selectors with no chosen elements are left as the instance has them; the
                    // others get one PUT each with their selected element ids.
                    if (selector.Prompt_Data_selected.Count > 0)
                    {
                        JObject selection = new JObject();
                        selection["selectorKey"] = selector.Id;
                        selection["elementIds"] = new JArray(selector.Prompt_Data_selected.Keys);
                        Send(model, "PUT", instancePath + "/selectors", selection.ToString());
                    }
                }
                // The format is compared ignoring case; anything other than PDF, null included, is
                // exported as CSV.
                if ((format ?? string.Empty).ToUpper() == "PDF")
                {
                    JObject pdf = JObject.Parse(Send(model, "POST", instancePath + "/pdf", "{}"));
                    // The PDF arrives base64-encoded in the "data" field and is decoded to its
                    // bytes.
                    return Convert.FromBase64String((string)pdf["data"]);
                }
                // The CSV response text is returned as its UTF-8 bytes.
                return Encoding.UTF8.GetBytes(Send(model, "POST", instancePath + "/csv", "{}"));
            }
            catch (Exception ex)
            {
                message = message + ErrorText(ex);
                Logger4Net.WriteException(ex);
            }
            return null;
        }

        /// <summary>
        /// Downloads the page the import line names (its object id and format) into the temporary
        /// folder under the page's name.
        /// </summary>
        public void GetReportDownloadFile(BIModel model, MicroHttpWebUtility httpUtil)
        {
            string message = string.Empty;
            // With no format chosen, the page is exported as PDF.
            string format = string.IsNullOrEmpty(httpUtil.Selected_format) ? "PDF" : httpUtil.Selected_format;
            // A null report type, or any type other than "REPORT" in any case, is exported as a
            // document.
            bool isDocument = httpUtil.report_type == null || httpUtil.report_type.ToUpper() != "REPORT";
            // No parameters and no selectors are given, so the export uses the prompts and
            // selections that a new instance has.
            byte[] data = GetMicroStrategyExportData(model, isDocument, httpUtil.sap_item_cuid, ref message, false, string.Empty, null, format);
            if (data == null)
            {
                // On failure only the message is logged and no file is written.
                Logger4Net.Write(LogLevel.Error, message);
                return;
            }
            // The file goes into the user's temporary folder, named after the page with an
            // extension matching the format; File.WriteAllBytes overwrites an existing file of
            // that name.
            string file = Path.Combine(Path.GetTempPath(), httpUtil.pageName + (format.ToUpper() == "PDF" ? ".pdf" : ".csv"));
            File.WriteAllBytes(file, data);
            Logger4Net.Write(LogLevel.Info, "Downloaded " + file);
        }

        #endregion
    }
}
