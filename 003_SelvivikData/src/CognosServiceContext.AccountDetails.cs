using System;
using System.Net;


using System.Threading.Tasks;



using System.Windows;
using Selvivik.Entities;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;

using static Selvivik.Data.CognosServiceContext;


using System.Web.Services.Protocols;
using System.IO;

using Selvivik.Common;
using cognosdotnet_10_2;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;


namespace Selvivik.Data
{
    public partial class CognosServiceContext
    {
        /// <summary>
        /// timeout is in seconds and is multiplied by 1000 for the SOAP client. The body contains
        /// no await, so it runs synchronously on the caller's thread and returns an already
        /// completed task.
        /// </summary>
        public async Task<OBIEEAccountsCollection> LoadAccountDetails(BIModel model, OBIEEAccounts acc_model, int timeout)
        {
            // Created before the try so that the caller always gets a collection back, empty or
            // holding whatever was added before a query threw.
            OBIEEAccountsCollection list = new OBIEEAccountsCollection();
            try
            {
                // ServicePointManager settings are static, so these lines change HTTP behaviour
                // for every request in the process, not only for this client.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                // Accepts a server certificate only when the SSL policy check reports no errors.
                ServicePointManager.ServerCertificateValidationCallback = (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; };
            
                // SystemDefault leaves the choice of TLS version to the operating system.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;

                int MaxServicePointIdleTime = 100;
                // The setting is read in seconds, for example "30" becomes 30000 ms below. If it
                // cannot be parsed, TryParse writes 0 into the variable and replaces the initial
                // 100. A missing key makes ToString throw, which the general catch logs.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTime);
                ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTime * 1000;
                CookieContainer cookies = new CookieContainer();

                // Only username/password and SSO connections go through CheckSeleniumConnection
                // before querying. Other connection types use model.SessionId as it stands.
                if (model.BI_Conn_Type == BIConnectionType.UsernameAndPassword || model.BI_Conn_Type == BIConnectionType.SSO)
                {
                    double timeout_1 = 0;
                    Selvivik.Entities.Cookie_Container.CheckSeleniumConnection(model, true, ref timeout_1, false, false, false);
                }

                // The header "bb" built below is attached to objQueryService when no header is
                // cached for this model id.
                contentManagerService1 objQueryService = new contentManagerService1();         
                objQueryService.Url = model.Url;
                searchPathSingleObject root = new searchPathSingleObject();
                root.Value = "~"; ;
                #region SearchQuery              
                biBusHeader bb = new biBusHeader();
                cookieVar[] cv1 = new cookieVar[1];
                cv1[0] = new cookieVar();
                // The cam_passport cookie carries model.SessionId, so the request runs under the
                // session that the model already holds.
                cv1[0].name = "cam_passport";
                cv1[0].value = model.SessionId;
                hdrSession hs = new hdrSession()
                {
                    cookieVars = cv1
                };
                bb.hdrSession = hs;
                // Headers are cached per model Id. If no entry exists, the header built above is
                // used.
                if (biBusHeaderValue.ContainsKey(model.Id.ToString()))
                {
                    objQueryService.biBusHeaderValue = biBusHeaderValue[model.Id.ToString()];
                }
                else
                {
                    objQueryService.biBusHeaderValue = bb;
                }
                // For example, a timeout of 60 gives 60000 ms on the SOAP client.
                objQueryService.Timeout = timeout * 1000;
                // Cookies are written into the header that was just chosen, whether it came from
                // the cache or was built above.
                if (model.Additional_cookie != null)
                {
                    // The array is sized from one GetCookies call and filled from a second call on
                    // the same Uri. z points at the next free slot.
                    setCookieVar[] cookieVars = new setCookieVar[model.Additional_cookie.GetCookies(new Uri(model.Additional_url)).Count];
                    int z = 0;
                    foreach (Cookie _cookie in model.Additional_cookie.GetCookies(new Uri(model.Additional_url)))
                    {
                        cookieVars[z] = new setCookieVar();
                        cookieVars[z].domain = _cookie.Domain;
                        cookieVars[z].name = _cookie.Name;
                        cookieVars[z].path = _cookie.Path;
                        cookieVars[z].value = _cookie.Value;
                        z++;
                    }
                    objQueryService.biBusHeaderValue.hdrSession.setCookieVars = cookieVars;
                }
                // The list covers properties of roles, groups and accounts, such as members,
                // searchPath, defaultName and objectClass, so that the casts and reads below find
                // them filled in.
                propEnum[] properties = new propEnum[] { propEnum.defaultName, propEnum.id, propEnum.members, propEnum.memberUsage, propEnum.id, propEnum.defaultName, propEnum.ancestors, propEnum.definition, propEnum.objectClass, propEnum.parent, propEnum.data, propEnum.members, propEnum.memberUsage, propEnum.options, propEnum.parent, propEnum.defaultName, propEnum.id, propEnum.options, propEnum.owner, propEnum.cafContact, propEnum.email, propEnum.surName, propEnum.policies, propEnum.disabled, propEnum.preferences, propEnum.locale, propEnum.title, propEnum.label, propEnum.givenName, propEnum.firstName, propEnum.lastName, propEnum.name, propEnum.middleName, propEnum.searchPath, propEnum.userName, propEnum.businessPhone, propEnum.homePhone, propEnum.mobilePhone, propEnum.defaultName, propEnum.id, propEnum.options, propEnum.owner, propEnum.cafContact, propEnum.email, propEnum.surName, propEnum.policies, propEnum.disabled, propEnum.id, propEnum.locale, propEnum.title, propEnum.label };
                // An empty sort array and default queryOptions leave ordering and paging to the
                // server.
                sort[] sorts = new sort[0];
                queryOptions queryoptions = new queryOptions();
                searchPathMultipleObject searchPaths = new searchPathMultipleObject();

                #endregion

                if (acc_model.Account_Type == OBIEEAccountType.Roles)
                {
                    // For a role, Account_Cuid is used as the search path, so the query returns
                    // the role object itself. Its members are read from the first result.
                    searchPaths.Value = acc_model.Account_Cuid;
                    baseClass[] group_members = objQueryService.query(searchPaths, properties, sorts, queryoptions);
                    if (group_members != null && group_members.Length > 0)
                    {
                        // The first result is cast to role. Any other class throws
                        // InvalidCastException, which is logged by the general catch, and the list
                        // returns empty.
                        role role = (role)group_members[0];
                        searchPathMultipleObject[] member_arr = role.members.value;
                        if (member_arr != null && member_arr.Length > 0)
                        {
                            for (int i = 0; i < member_arr.Length; i++)
                            {
                                searchPathMultipleObject sm = new searchPathMultipleObject();
                                sm.Value = member_arr[i].searchPath.value;
                                // Each member's search path is resolved through getMembers. Only
                                // the first returned object's objectClass decides which entry is
                                // added.
                                baseClass[] group_members_1 = getMembers(model, sm.Value);
                                if (group_members_1 != null && group_members_1.Length > 0 && group_members_1[0].objectClass != null)
                                {
                                    string typ = string.Empty;
                                    // The class name is upper-cased before comparing, so "account"
                                    // and "Account" both match "ACCOUNT". Classes other than
                                    // group, role and account add nothing.
                                    if (group_members_1[0].objectClass.value.ToString().ToUpper() == "GROUP")
                                    {
                                        typ = OBIEEAccountType.CatalogGroups.ToString();
                                        cognosdotnet_10_2.group group = (cognosdotnet_10_2.group)group_members_1[0];

                                        // The display name fills both of the first two arguments,
                                        // the type string the third and the search path the
                                        // fourth. Every entry in this method passes string.Empty
                                        // as the last argument.
                                        list.Add(new OBIEEAccounts(group.defaultName.value.ToString(),
                                            group.defaultName.value.ToString(),
                                            typ,
                                            group.searchPath.value.ToString(), string.Empty));

                                    }
                                    else if (group_members_1[0].objectClass.value.ToString().ToUpper() == "ROLE")
                                    {
                                        typ = OBIEEAccountType.Roles.ToString();
                                        cognosdotnet_10_2.role role1 = (cognosdotnet_10_2.role)group_members_1[0];

                                        list.Add(new OBIEEAccounts(role1.defaultName.value.ToString(),
                                            role1.defaultName.value.ToString(),
                                            typ,
                                            role1.searchPath.value.ToString(), string.Empty));

                                    }
                                    else if (group_members_1[0].objectClass.value.ToString().ToUpper() == "ACCOUNT")
                                    {
                                        typ = OBIEEAccountType.Account.ToString();
                                        cognosdotnet_10_2.account account = (cognosdotnet_10_2.account)group_members_1[0];
                                        list.Add(new OBIEEAccounts(account.defaultName.value.ToString(),
                                            account.defaultName.value.ToString(),
                                            typ,
                                            account.searchPath.value.ToString(), string.Empty));

                                    }
                                }
                            }
                        }

                    }
                }
                else if (acc_model.Account_Type == OBIEEAccountType.CatalogGroups)
                {


                    // Same path as the role branch, except that the queried object is cast to
                    // group and its members are read from there.
                    searchPaths.Value = acc_model.Account_Cuid;
                    baseClass[] group_members = objQueryService.query(searchPaths, properties, sorts, queryoptions);
                    if (group_members != null && group_members.Length > 0)
                    {
                        cognosdotnet_10_2.group group = (cognosdotnet_10_2.group)group_members[0];
                        searchPathMultipleObject[] member_arr = group.members.value;
                        if (member_arr != null && member_arr.Length > 0)
                        {
                            for (int i = 0; i < member_arr.Length; i++)
                            {
                                searchPathMultipleObject sm = new searchPathMultipleObject();
                                sm.Value = member_arr[i].searchPath.value;
                                baseClass[] group_members_1 = getMembers(model, sm.Value);
                                if (group_members_1 != null && group_members_1.Length > 0 && group_members_1[0].objectClass != null)
                                {
                                    string typ = string.Empty;
                                    if (group_members_1[0].objectClass.value.ToString().ToUpper() == "GROUP")
                                    {
                                        typ = OBIEEAccountType.CatalogGroups.ToString();
                                        cognosdotnet_10_2.group group1 = (cognosdotnet_10_2.group)group_members_1[0];

                                        list.Add(new OBIEEAccounts(group1.defaultName.value.ToString(),
                                            group1.defaultName.value.ToString(),
                                            typ,
                                            group1.searchPath.value.ToString(), string.Empty));

                                    }
                                    else if (group_members_1[0].objectClass.value.ToString().ToUpper() == "ROLE")
                                    {
                                        typ = OBIEEAccountType.Roles.ToString();
                                        cognosdotnet_10_2.role role = (cognosdotnet_10_2.role)group_members_1[0];

                                        list.Add(new OBIEEAccounts(role.defaultName.value.ToString(),
                                            role.defaultName.value.ToString(),
                                            typ,
                                            role.searchPath.value.ToString(), string.Empty));

                                    }
                                    else if (group_members_1[0].objectClass.value.ToString().ToUpper() == "ACCOUNT")
                                    {
                                        typ = OBIEEAccountType.Account.ToString();
                                        cognosdotnet_10_2.account account = (cognosdotnet_10_2.account)group_members_1[0];
                                        list.Add(new OBIEEAccounts(account.defaultName.value.ToString(),
                                            account.defaultName.value.ToString(),
                                            typ,
                                            account.searchPath.value.ToString(), string.Empty));
                                    }
                                }
                            }
                        }
                    }

                }
                else if (acc_model.Account_Type == OBIEEAccountType.Account)
                {

                    searchPaths.Value = "//*";
                    baseClass[] group_members = objQueryService.query(searchPaths, properties, sorts, new queryOptions());
                    if (group_members != null && group_members.Length > 0)
                    {
                        for (int i = 0; i < group_members.Length; i++)
                        {
                            // Objects without an objectClass are skipped. Only groups and roles
                            // are examined, so plain accounts found by the scan are never added
                            // themselves.
                            if (group_members[i].objectClass != null)
                            {
                                string typ = string.Empty;
                                if (group_members[i].objectClass.value.ToString().ToUpper() == "GROUP")
                                {
                                    typ = OBIEEAccountType.CatalogGroups.ToString();
                                    cognosdotnet_10_2.group group = (cognosdotnet_10_2.group)group_members[i];
                                    searchPathMultipleObject[] member_arr = group.members.value;
                                    if (member_arr != null && member_arr.Length > 0)
                                    {
                                        for (int j = 0; j < member_arr.Length; j++)
                                        {
                                            searchPathMultipleObject sm = new searchPathMultipleObject();
                                            sm.Value = member_arr[j].searchPath.value;
                                            baseClass[] group_members_1 = getMembers(model, sm.Value);
                                            if (group_members_1 != null && group_members_1.Length > 0)
                                            {
                                                for (int k = 0; k < group_members_1.Length; k++)
                                                {
                                                    // Both names are trimmed and upper-cased before
                                                    // comparing, so " Sales " and "SALES" match. A null
                                                    // Account_Name throws and ends the scan through the
                                                    // general catch.
                                                    if (!string.IsNullOrEmpty(group_members_1[k].defaultName.value) && acc_model.Account_Name.Trim().ToUpper().CompareTo(group_members_1[k].defaultName.value.ToString().Trim().ToUpper()) == 0)
                                                    {
                                                        list.Add(new OBIEEAccounts(group.defaultName.value.ToString(),
                                                            group.defaultName.value.ToString(),
                                                            typ,
                                                            group.searchPath.value.ToString(), string.Empty));
                                                        // The break only leaves the loop over one member's
                                                        // results; the loop over members continues. A group
                                                        // with two members that both match is therefore
                                                        // added twice.
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }


                                }
                                else if (group_members[i].objectClass.value.ToString().ToUpper() == "ROLE")
                                {
                                    // Mirrors the group case: the role is added when any of its
                                    // resolved members carries the requested name.
                                    typ = OBIEEAccountType.Roles.ToString();
                                    cognosdotnet_10_2.role role = (cognosdotnet_10_2.role)group_members[i];
                                    searchPathMultipleObject[] member_arr = role.members.value;
                                    if (member_arr != null && member_arr.Length > 0)
                                    {
                                        for (int j = 0; j < member_arr.Length; j++)
                                        {
                                            searchPathMultipleObject sm = new searchPathMultipleObject();
                                            sm.Value = member_arr[j].searchPath.value;
                                            baseClass[] group_members_1 = getMembers(model, sm.Value);
                                            if (group_members_1 != null && group_members_1.Length > 0)
                                            {
                                                for (int k = 0; k < group_members_1.Length; k++)
                                                {
                                                    if (!string.IsNullOrEmpty(group_members_1[k].defaultName.value) && acc_model.Account_Name.Trim().ToUpper().CompareTo(group_members_1[k].defaultName.value.ToString().Trim().ToUpper()) == 0)
                                                    {
                                                        list.Add(new OBIEEAccounts(role.defaultName.value.ToString(),
                                                            role.defaultName.value.ToString(),
                                                            typ,
                                                            role.searchPath.value.ToString(), string.Empty));
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (SoapException ex)
            {
                SoapExceptionHelper mm = new SoapExceptionHelper(ex);

                // Each log write has its own empty catch, so a failure in the first write does not
                // stop the second. Neither write can turn the SOAP fault into a new exception.
                try
                {
                    // The fault is logged twice: once through the static ConvertToString and once
                    // through the helper instance's ToString.
                    Logger4Net.Write(LogLevel.Warn, SoapExceptionHelper.ConvertToString(ex));
                }
                catch
                {
                }
                try
                {
                    Logger4Net.Write(LogLevel.Warn, mm.ToString());
                }
                catch
                {
                }
            }
            catch (Exception ex_)
            {
                // Any other failure, including cast errors and null references inside the loops,
                // is logged and not rethrown.
                Logger4Net.WriteException(ex_);
            }
            return list;
        }
    }


}
