/*
 * Requests Power BI embed tokens for reports and keeps the browser control that shows them. Each
 * public token method first makes sure the connection's access token is alive, refreshing it
 * through Get_Token if needed. It then reads the access token from the matching connection in the
 * shared tree and asks the Power BI API for a view token. If the service replies that an effective
 * identity is required and identities were passed, the call is retried through a private variant
 * that sends them to GenerateTokenInGroup. Each method returns an error text, empty when nothing
 * threw, and hands the token back through an out parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using LogLevel = Selvivik.Common.Logging.LogLevel;
using Selvivik.Controls.EdgeBrowser.Views;
using Selvivik.Entities;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Microsoft.PowerBI.Api;
using Microsoft.PowerBI.Api.Models;
using Microsoft.Rest;
using Newtonsoft.Json;

namespace Selvivik.Data
{
    public partial class PowerBIServiceContext : IViewModel
    {
        /// <summary>
        /// Backing delegate for OnBrowserChanged; the explicit accessors only combine and remove
        /// handlers on it.
        /// </summary>
        private EventHandler<CommonEventArgs> ahf;

        /// <summary>
        /// Raised each time BrowserControl is assigned, including through PostMessage.
        /// </summary>
        public event EventHandler<CommonEventArgs> OnBrowserChanged
        {
            add
            {
                ahf += value;
            }

            remove
            {
                ahf -= value;
            }
        }

        /// <summary>
        /// JsonIgnore keeps the live control out of JSON serialization of this context.
        /// </summary>
        [JsonIgnore]
        public EdgeBrowserControl BrowserControl
        {
            get
            {
                return _browserControl;
            }

            set
            {
                _browserControl = value;
                // Fires on every assignment, even when the value is null or unchanged, with Id 12,
                // the new control as Data and an empty Name; with no subscribers the
                // null-conditional call does nothing.
                ahf?.Invoke(this, new CommonEventArgs() { Id = 12, Data = _browserControl, Name = "" });
            }
        }

        /// <summary>
        /// Gets a view embed token for a report in a project without a dataset or identity. Only
        /// when the service demands an effective identity does it retry through
        /// Get_Embed_Token_ApplyIdentity_Paginated, whose result and token then become this call's
        /// result.
        /// </summary>
        public string Get_Embed_Token_Paginated(BIModel model, string ProjectId, string ReportId, List<EffectiveIdentity> Identities, out string Embed_Token)
        {
            string returnString = string.Empty;
            Embed_Token = string.Empty;
            returnString = string.Empty;
            EmbedToken tokenResponse = new EmbedToken();
            try
            {
                // The token is checked again after the refresh, so if Get_Token leaves it dead no
                // request is made. Embed_Token then takes the Token of an unfilled EmbedToken, and
                // the returned text stays empty.
                if (!IsTokenAlive(model))
                {
                    Get_Token(model);
                }
                if (IsTokenAlive(model))
                {
                    // The access token comes from the connection in TreeModelData with the same
                    // Id, not from the passed model. If none matches, FirstOrDefault gives null,
                    // the next line throws, and the general handler returns that message.
                    BIModel refreshingmodel = TreeModelData.Instance.BIConnections.Children.Where(c => c.Id == model.Id).FirstOrDefault();
                    TokenCredentials tokenCredentials = new TokenCredentials(refreshingmodel.AccessToken, "Bearer");

                    using (var client = new PowerBIClient(new Uri(ApiUrl), tokenCredentials))
                    {
                        var biLookup = BiLookup.Where(l => l.Signature.Equals("project")).FirstOrDefault();

                        // Asks only for the "view" access level. If ProjectId or ReportId is not a
                        // GUID, new Guid throws a FormatException, and the general catch turns it
                        // into the returned message.
                        GenerateTokenRequest generateTokenRequestParameters = new GenerateTokenRequest("view");
                        tokenResponse = client.Reports.GenerateToken(new Guid(ProjectId), new Guid(ReportId), generateTokenRequestParameters);
                    }
                }
                Embed_Token = tokenResponse.Token;
            }
            catch (AdalSilentTokenAcquisitionException exception)
            {
                // The three ADAL handlers each log and return the error code and message joined by
                // a newline; the two derived types come before AdalException so they are matched
                // first.
                Logger4Net.WriteException(exception);
                returnString = exception.ErrorCode + "\n" + exception.Message;
            }
            catch (AdalServiceException exception)
            {
                Logger4Net.WriteException(exception);
                returnString = exception.ErrorCode + "\n" + exception.Message;
            }
            catch (AdalException exception)
            {
                Logger4Net.WriteException(exception);
                returnString = exception.ErrorCode + "\n" + exception.Message;
            }
            catch (Microsoft.Rest.HttpOperationException httpexception)
            {
                // The decision rests on text in the HTTP response body, not on the status code.
                // Any other HTTP failure returns the raw body without logging it.
                if(httpexception.Response.Content.Contains("requires effective identity to be provided"))
                {
                    if (Identities != null && Identities.Count() > 0)
                    {
                        // Embed_Token is passed on as an out argument, so the retry fills the
                        // caller's token directly.
                        returnString = Get_Embed_Token_ApplyIdentity_Paginated(model, ProjectId, ReportId, Identities, out Embed_Token);
                    }
                    else
                    {
                        // The identity was demanded but none was given, so the service's body is
                        // returned as the error.
                        returnString = httpexception.Response.Content;
                    }
                }
                else
                { returnString = httpexception.Response.Content; }
                
            }
            catch (System.Exception exception)
            {
                // Catches anything else, such as a malformed GUID or a missing connection, and
                // returns the message without an error code.
                Logger4Net.WriteException(exception);
                returnString = exception.Message;
            }
            return returnString;
        }

        /// <summary>
        /// Same flow as Get_Embed_Token_Paginated, but the request names DatasetID. An identity
        /// demand retries through Get_Embed_Token_ApplyIdentity_New with that dataset.
        /// </summary>
        public string Get_Embed_Token_New(BIModel model, string ProjectId, string ReportId, string DatasetID,List<EffectiveIdentity> Identities, out string Embed_Token)
        {
            string returnString = string.Empty;
            Embed_Token = string.Empty;
            returnString = string.Empty;
            EmbedToken tokenResponse = new EmbedToken();
            try
            {
                if (!IsTokenAlive(model))
                {
                    Get_Token(model);
                }
                if (IsTokenAlive(model))
                {
                    BIModel refreshingmodel = TreeModelData.Instance.BIConnections.Children.Where(c => c.Id == model.Id).FirstOrDefault();
                    TokenCredentials tokenCredentials = new TokenCredentials(refreshingmodel.AccessToken, "Bearer");

                    using (var client = new PowerBIClient(new Uri(ApiUrl), tokenCredentials))
                    {
                        var biLookup = BiLookup.Where(l => l.Signature.Equals("project")).FirstOrDefault();

                        // The second argument carries the dataset id into the token request.
                        GenerateTokenRequest generateTokenRequestParameters = new GenerateTokenRequest("view", DatasetID);
                        tokenResponse = client.Reports.GenerateToken(new Guid(ProjectId), new Guid(ReportId), generateTokenRequestParameters);
                    }
                }
                Embed_Token = tokenResponse.Token;
            }
            catch (AdalSilentTokenAcquisitionException exception)
            {
                Logger4Net.WriteException(exception);
                returnString = exception.ErrorCode + "\n" + exception.Message;
            }
            catch (AdalServiceException exception)
            {
                Logger4Net.WriteException(exception);
                returnString = exception.ErrorCode + "\n" + exception.Message;
            }
            catch (AdalException exception)
            {
                Logger4Net.WriteException(exception);
                returnString = exception.ErrorCode + "\n" + exception.Message;
            }
            catch (Microsoft.Rest.HttpOperationException httpexception)
            {
                if (httpexception.Response.Content.Contains("requires effective identity to be provided"))
                {
                    if(Identities != null && Identities.Count() > 0)
                    {
                        // Only reached with a non-empty list, which the private method relies on
                        // when it indexes Identities[0].
                        returnString = Get_Embed_Token_ApplyIdentity_New(model, ProjectId, ReportId, DatasetID, Identities, out Embed_Token);
                    }
                    else
                    {
                        returnString = httpexception.Response.Content;
                    }
                }
                else
                    { returnString = httpexception.Response.Content; }
            }
            catch (System.Exception exception)
            {
                Logger4Net.WriteException(exception);
                returnString = exception.Message;
            }
            return returnString;
        }

        /// <summary>
        /// Retry path for the paginated call that attaches the identities. It has no
        /// HttpOperationException handler, so HTTP failures land in the general catch and return
        /// their message; it never calls back into the public methods.
        /// </summary>
        private string Get_Embed_Token_ApplyIdentity_Paginated(BIModel model, string ProjectId, string ReportId, List<EffectiveIdentity> Identities, out string Embed_Token)
        {
            string returnString = string.Empty;
            Embed_Token = string.Empty;
            EmbedToken tokenResponse = new EmbedToken();
            try
            {
                if (!IsTokenAlive(model))
                {
                    Get_Token(model);
                }
                if (IsTokenAlive(model))
                {
                    BIModel refreshingmodel = TreeModelData.Instance.BIConnections.Children.Where(c => c.Id == model.Id).FirstOrDefault();
                    TokenCredentials tokenCredentials = new TokenCredentials(refreshingmodel.AccessToken, "Bearer");

                    using (var client = new PowerBIClient(new Uri(ApiUrl), tokenCredentials))
                    {
                        var biLookup = BiLookup.Where(l => l.Signature.Equals("project")).FirstOrDefault();

                        // Default request with no identities; it is replaced below whenever the
                        // list is non-empty.
                        GenerateTokenRequest generateTokenRequestParameters = new GenerateTokenRequest("view", null, null, null);
                        if (Identities!= null && Identities.Count() > 0)
                        {
                            // Sends the identities as the fourth argument with no dataset id.
                            generateTokenRequestParameters = new GenerateTokenRequest("View", null, null, Identities, null);
                            // Reads the first identity's first role, if it has one. An identity
                            // with a null or empty role list logs the username alone.
                            Logger4Net.Write(LogLevel.Info, Identities[0].Username + Identities[0].Roles?.FirstOrDefault());
                        }
                        // Uses the group-scoped call, with ProjectId as the group and ReportId as
                        // the report.
                        tokenResponse = client.Reports.GenerateTokenInGroup(new Guid(ProjectId), new Guid(ReportId), generateTokenRequestParameters);
                    }
                }
                Embed_Token = tokenResponse.Token;
            }
            catch (AdalSilentTokenAcquisitionException exception)
            {
                Logger4Net.WriteException(exception);
                returnString = exception.ErrorCode + "\n" + exception.Message;
            }
            catch (AdalServiceException exception)
            {
                Logger4Net.WriteException(exception);
                returnString = exception.ErrorCode + "\n" + exception.Message;
            }
            catch (AdalException exception)
            {
                Logger4Net.WriteException(exception);
                returnString = exception.ErrorCode + "\n" + exception.Message;
            }
            catch (System.Exception exception)
            {
                Logger4Net.WriteException(exception);
                returnString = exception.Message;
            }
            return returnString;
        }
        /// <summary>
        /// Identity retry for Get_Embed_Token_New that includes DatasetID. If the request fails
        /// with a message containing "forbidden" in any letter case, it tries once more with only
        /// the first identity and no roles.
        /// </summary>
        private string Get_Embed_Token_ApplyIdentity_New(BIModel model, string ProjectId, string ReportId, string DatasetID, List<EffectiveIdentity> Identities, out string Embed_Token)
        {
            string returnString = string.Empty;
            Embed_Token = string.Empty;
            EmbedToken tokenResponse = new EmbedToken();
            try
            {
                if (!IsTokenAlive(model))
                {
                    Get_Token(model);
                }
                if (IsTokenAlive(model))
                {
                    BIModel refreshingmodel = TreeModelData.Instance.BIConnections.Children.Where(c => c.Id == model.Id).FirstOrDefault();
                    TokenCredentials tokenCredentials = new TokenCredentials(refreshingmodel.AccessToken, "Bearer");

                    using (var client = new PowerBIClient(new Uri(ApiUrl), tokenCredentials))
                    {
                        var biLookup = BiLookup.Where(l => l.Signature.Equals("project")).FirstOrDefault();

                        GenerateTokenRequest generateTokenRequestParameters = new GenerateTokenRequest("view");
                        if (Identities != null && Identities.Count() > 0)
                        {
                            // Carries both the dataset id and the full identity list, roles
                            // included.
                            generateTokenRequestParameters = new GenerateTokenRequest("View", DatasetID, null, Identities, null);
                        }
                        tokenResponse = client.Reports.GenerateTokenInGroup(new Guid(ProjectId), new Guid(ReportId), generateTokenRequestParameters);
                    }
                }
                Embed_Token = tokenResponse.Token;
            }
            catch (AdalSilentTokenAcquisitionException exception)
            {
                Logger4Net.WriteException(exception);
                returnString = exception.ErrorCode + "\n" + exception.Message;
            }
            catch (AdalServiceException exception)
            {
                Logger4Net.WriteException(exception);
                returnString = exception.ErrorCode + "\n" + exception.Message;
            }
            catch (AdalException exception)
            {
                Logger4Net.WriteException(exception);
                returnString = exception.ErrorCode + "\n" + exception.Message;
            }
            catch (System.Exception exception)
            {
                // ToUpper makes the match case-insensitive, so "Forbidden" and "forbidden" both
                // take the reduced-identity retry. In that branch the first exception is not
                // logged.
                if (exception.Message.ToUpper().Contains("FORBIDDEN"))
                {
                    try
                    {
                        // Keeps the first identity's username and datasets and passes null for
                        // roles. Any other identities in the list are dropped.
                        EffectiveIdentity ei = new EffectiveIdentity(Identities[0].Username, null, Identities[0].Datasets);
                        // Reassigns only the local parameter; the caller's list is left unchanged.
                        Identities = new List<EffectiveIdentity>();
                        Identities.Add(ei);

                        // This second attempt skips the token-alive check and reuses the stored
                        // access token as it stands.
                        BIModel refreshingmodel = TreeModelData.Instance.BIConnections.Children.Where(c => c.Id == model.Id).FirstOrDefault();
                        TokenCredentials tokenCredentials = new TokenCredentials(refreshingmodel.AccessToken, "Bearer");

                        using (var client = new PowerBIClient(new Uri(ApiUrl), tokenCredentials))
                        {
                            var biLookup = BiLookup.Where(l => l.Signature.Equals("project")).FirstOrDefault();

                            GenerateTokenRequest generateTokenRequestParameters = new GenerateTokenRequest("view");
                            // With the single identity just added, this condition holds, so the
                            // identity request is always used here.
                            if (Identities != null && Identities.Count() > 0)
                            {
                                generateTokenRequestParameters = new GenerateTokenRequest("View", DatasetID, null, Identities, null);
                            }
                            tokenResponse = client.Reports.GenerateTokenInGroup(new Guid(ProjectId), new Guid(ReportId), generateTokenRequestParameters);
                        }
                        Embed_Token = tokenResponse.Token;
                    }
                    catch (Exception ex)
                    {
                        // A failure of the second attempt is logged and its message returned, and
                        // Embed_Token stays empty.
                        Logger4Net.WriteException(ex);
                        returnString = ex.Message;
                    }
                }
                else
                {
                    Logger4Net.WriteException(exception);
                    returnString = exception.Message;
                }
            }
            return returnString;
        }
        /// <summary>
        /// Only messages of type Other named "browser" (any case) with non-null Data change the
        /// browser control. The as cast yields null when Data is not an EdgeBrowserControl, and the
        /// setter still raises OnBrowserChanged with that null.
        /// </summary>
        public void PostMessage(CustomDelegateArgs args)
        {
            if (args != null)
            {
                if (args.Type == CustomEventArgType.Other)
                {
                    if (args.Data != null && args.Name.Equals("browser", StringComparison.InvariantCultureIgnoreCase))
                    {
                        BrowserControl = args.Data as EdgeBrowserControl;
                    }
                }
            }
        }
    }
}
