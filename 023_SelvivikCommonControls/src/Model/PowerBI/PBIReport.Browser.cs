using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.PowerBI.Api.Models;
using Newtonsoft.Json;
using Selvivik.Common;
using Selvivik.Data;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBIReport : PBITestCaseBase
    {
        /// <summary>Told of the browser the report loads in, to keep it in the browser pool.</summary>
        public DelegateFactory.PostMessageDelegate BrowserPoolDelegate;

        /// <summary>
        /// Whether the report's connection can be reached; when not, Message says so.
        /// </summary>
        async public Task<bool> Connection_Check(PowerBiDataService dataService)
        {
            return await Check_Connection();
        }

        /// <summary>
        /// Gives the embed token the report's scripts load it with: for an App connection one is
        /// generated for the report's dataset as the saved user and roles; otherwise null. A
        /// failed generation is told in Message (Run_Message on a run), which resetMessage clears
        /// first.
        /// </summary>
        public void Initial_Check(out string embedToken, bool isRun = false, bool resetMessage = false)
        {
            embedToken = null;
            if (resetMessage)
                Message = string.Empty;
            if (!BIModel.App_Type.Equals(PowerBiAppType.App))
                return;
            List<EffectiveIdentity> identities = new List<EffectiveIdentity>();
            if (UsersList != null && UsersList.Length > 0)
            {
                UsersRoleList = JsonConvert.DeserializeObject<UserandRoles>(Encoding.UTF8.GetString(UsersList));
                List<string> roles = new List<string>();
                if (!UsersRoleList.Roles.Equals("Choose Role(s)..."))
                    roles = UsersRoleList.Roles.Split(',').Select(r => r.Trim()).ToList();
                identities.Add(new EffectiveIdentity(UsersRoleList.UserName, null, new List<string>() { DatasetId }, roles));
            }
            string errorMessage = PowerBIServiceContext.Instance.Get_Embed_Token(BIModel, GroupId, ReportId, DatasetId, identities);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                if (isRun)
                    Run_Message = "Embed Token Generation Failed." + errorMessage;
                else
                    Message = "Embed Token Generation Failed." + errorMessage;
                return;
            }
            embedToken = BIModel.Embed_Token;
        }

        /// <summary>
        /// Runs the scripts in the browser the connection selects, pooled under sessionId, and
        /// returns what they posted; an "Error" the browser returns goes to Message (Run_Message
        /// on a run).
        /// </summary>
        public object Browser_Executing_code(DataTable scripts, string sessionId, bool isCapture = false, bool ispowerbistressrun = false, bool isRun = false)
        {
            PowerBiDataService dataService = new PowerBiDataService(BIModel);
            object result;
            if (BIModel.SelectedBrowser == Browser.Headless)
            {
                result = dataService.ExecuteUsing_Cefsharp_HeadlessBrowser(BIModel, scripts, sessionId, "PowerBI", ispowerbistressrun, Name);
            }
            else if (BIModel.SelectedBrowser == Browser.EdgeBrowser)
            {
                PostCallBack = new DelegateFactory.PostMessageDelegate(PostMessage);
                result = dataService.ExecuteUsing_EdgeBrowser(BIModel, scripts, string.Empty, sessionId, isCapture, BrowserControl, PostCallBack);
            }
            else if (BIModel.SelectedBrowser == Browser.CefSharp)
            {
                PostCallBack = new DelegateFactory.PostMessageDelegate(PostMessage);
                result = dataService.ExecuteUsing_Cefsharp_WPFBrowser_Embedded(BIModel, scripts, sessionId, isCapture, PostCallBack);
            }
            else
            {
                result = dataService.ExecuteSeleniumSteps(BIModel, scripts, true, sessionId, ispowerbistressrun, Name);
            }
            Dictionary<string, object> output = result as Dictionary<string, object>;
            if (output != null && output.ContainsKey("Error"))
            {
                if (isRun)
                    Run_Message = output["Error"].ToString();
                else
                    Message = output["Error"].ToString();
            }
            return result;
        }
    }
}
