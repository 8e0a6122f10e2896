/*
 * Gets Power BI access tokens from Azure AD through ADAL and records each token on a BIModel, with
 * its expiry and the serialized token cache. The first two methods each use one fixed flow: an
 * interactive sign-in or a username and password. The third chooses a flow from model.App_Type,
 * copies the result to the model's child items and saves the model through UpDateExistingModel.
 * The first method rethrows most failures, while the other two catch them and return the message
 * as a string, which stays empty when the method succeeds.
 */
using Selvivik.Common;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using LogLevel = Selvivik.Common.Logging.LogLevel;
using Selvivik.Entities;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Microsoft.PowerBI.Api;
using Microsoft.PowerBI.Api.Models;
using Microsoft.Rest;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Management.Automation;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows;

namespace Selvivik.Data
{
    public partial class PowerBIServiceContext : Selvivik.Entities.IViewModel
    {
        #region Methods



        public async Task GeneratePowerBIOAuthAccessTokenAsync(BIModel model)
        {
            AuthenticationResult result = null;

            // PromptBehavior.Always makes the sign-in dialog appear even when a usable token may
            // already be cached.
            var pp = new PlatformParameters(PromptBehavior.Always);

            try
            {
                // A fresh cache is created on every call so that Serialize below holds exactly
                // what this sign-in produced; the bytes are kept on the model for silent reuse
                // later.
                var TC = new TokenCache();
                var authenticationContext = new AuthenticationContext(AuthorityURL, TC);
                result = await authenticationContext.AcquireTokenAsync(ResourceURL, model.ApplicationId, new Uri(RedirectURL), pp).ConfigureAwait(false);

                if (result != null)
                {
                    model.TokenCache = TC.Serialize();
                    model.AccessToken = result.AccessToken;
                    // ExpiresOn is a DateTimeOffset; its string form carries an offset, so
                    // DateTime.Parse returns the moment as local time.
                    model.ExpiresOn = DateTime.Parse(result.ExpiresOn.ToString());
                    model.Is_AD_Generated = true;
                }
            }
            catch (AdalSilentTokenAcquisitionException aex)
            {
                // The text is concatenated first, and string.Format then puts the method name at
                // the {0} placeholder after the messages.
                Logger4Net.Write(LogLevel.Error, string.Format(aex.Message + ". \n " + aex.InnerException.Message + "{0} Method Exit", MethodBase.GetCurrentMethod().Name));
                throw new Exception(aex.Message + ". \n " + aex.InnerException.Message);
            }
            catch (AdalServiceException asex)
            {
                Logger4Net.Write(LogLevel.Error, string.Format(asex.Message + ". \n " + asex.InnerException.Message + "{0} Method Exit", MethodBase.GetCurrentMethod().Name));
                throw new Exception(asex.Message + ". \n " + asex.InnerException.Message); ;
            }
            catch (AdalException ex)
            {
                Logger4Net.Write(LogLevel.Error, string.Format(ex.Message + "{0} Method Exit", MethodBase.GetCurrentMethod().Name));
                throw ex;
            }
            catch (WebException webe)
            {
                throw webe;
            }                
            catch (Exception e)
            {
                // Any other exception is only logged, so the task completes normally and the model
                // keeps its earlier token values.
                Logger4Net.Write(LogLevel.Error, e.Message);
            }
        }

        
        /// <summary>
        /// Non-interactive form of the method above: it signs in with the model's user name and
        /// password and reports failure through the returned string instead of throwing.
        /// </summary>
        public async Task<string> GeneratePowerBIOAuthAccessToken1Async(BIModel model)
        {

            string ErrMsg = "";
            AuthenticationResult result = null;
           
            var pp = new PlatformParameters(PromptBehavior.Always);
            try
            {
                TokenCache TC = new TokenCache();
                var authenticationContext = new AuthenticationContext(AuthorityURL, TC);

                var userCredentials = new UserPasswordCredential(model.UserName, model.Password);

                var clientCredential = new ClientCredential(model.ApplicationId, model.ApplicationSecret);


                result = await authenticationContext.AcquireTokenAsync(ResourceURL, model.ApplicationId, userCredentials).ConfigureAwait(false);

                if (result != null)
                {
                    model.TokenCache = TC.Serialize();
                    model.AccessToken = result.AccessToken;
                    model.ExpiresOn = DateTime.Parse(result.ExpiresOn.ToString());
                    model.Is_AD_Generated = true;
                }
            }
            catch (AdalSilentTokenAcquisitionException aex)
            {                
                Logger4Net.WriteException(aex);
                ErrMsg = aex.ErrorCode + "\n" + aex.Message;
            }
            catch (AdalServiceException asex)
            {                
                Logger4Net.WriteException(asex);
                // Only the service exception adds the HTTP status code to the returned message.
                ErrMsg = ("Response Code: " + asex.StatusCode + ". " + asex.ErrorCode + "\n" + asex.Message);
            }
            catch (AdalException ex)
            {
                Logger4Net.WriteException(ex);
                ErrMsg = ex.ErrorCode + "\n" + ex.Message; ;
            }
            catch (Exception e)
            {
                // The inner exception's message is used when one exists; otherwise the outer
                // exception's message is used.
                Logger4Net.Write(LogLevel.Error, (e.InnerException ?? e).Message);                
                ErrMsg = (e.InnerException ?? e).Message;
            }

            return ErrMsg;
        }


        public async Task<string> GeneratePowerBIOauth1Async(BIModel model)
        {
            string ErrMsg = "";
            // The class-level AccessToken takes the model's current token before any refresh, so
            // it keeps that value if every branch fails.
            AccessToken = model.AccessToken;
            // A single cache serves all branches; its serialized bytes are written to the model
            // and to every child when a result arrives.
            var Cache = new TokenCache();
            AuthenticationResult result;

            try
            {
                if (model.App_Type.Equals(PowerBiAppType.BI_POWERBI_USER_AUTHENTICATION))
                {
                    // This branch builds an authority for the model's tenant (root endpoint +
                    // tenant id + "/") and uses the client-credentials flow with the application
                    // id and secret.
                    var ADALurl = aadRootAuthorizationEndpoint + model.Tenant_Id + "/";
                    var authenticationContext = new AuthenticationContext(ADALurl, Cache);
                    var clientCredential = new ClientCredential(model.ApplicationId, model.ApplicationSecret);
                    result = await authenticationContext.AcquireTokenAsync(ResourceURL, clientCredential).ConfigureAwait(false);
                }
                else if (model.App_Type.Equals(PowerBiAppType.BI_POWERBI_FORGO_AUTH_AND_SERVICE_ACCOUNT))
                {
                    bool Aquire_token = true;
                    // A silent attempt is made only when stored cache bytes exist, meaning the
                    // array is non-null and not empty.
                    if(model.TokenCache != null && (model.TokenCache).Count() > 0)
                    {
             
                        try
                        {
                            Cache.Deserialize(model.TokenCache);
                            var authenticationContext = new AuthenticationContext(AuthorityURL, Cache);
                            // If the silent call fails for any reason, Aquire_token stays true and
                            // the interactive prompt below runs with the same cache.
                            result = await authenticationContext.AcquireTokenSilentAsync(ResourceURL, model.ApplicationId).ConfigureAwait(false);
                            Aquire_token = false;
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                            Aquire_token = true;
                            result = null;                        
                        }
                    }
                    else
                    {
                        result = null;
                    }
                    if (Aquire_token == true)
                    {
                        var authenticationContext = new AuthenticationContext(AuthorityURL, Cache);
                        PlatformParameters pp = new PlatformParameters(PromptBehavior.Always);
                        result = await authenticationContext.AcquireTokenAsync(ResourceURL, model.ApplicationId, new Uri(RedirectURL), pp).ConfigureAwait(false);
                    }
                }
                else if (model.App_Type.Equals(PowerBiAppType.Power_Shell))
                {
                    PowerShellHandler.Command("cd c:\\WINDOWS/SYSTEM32");
                    string ExecuteCmd_log = PowerShellHandler.Command("Login-PowerBI");
                    // Sign-in counts as successful only when the output of Login-PowerBI contains
                    // "TenantId".
                    if (ExecuteCmd_log.Contains("TenantId"))
                    {
                        ExecuteCmd_log = PowerShellHandler.Command("Get-PowerBIAccessToken -AsString");
                        if (ExecuteCmd_log.StartsWith("Bearer"))
                        {
                            // Substring(7) removes the "Bearer " prefix, which is six letters plus
                            // a space.
                            model.AccessToken = ExecuteCmd_log.Substring(7);
                            // The expiry is not read from the token; it is set 55 minutes ahead of
                            // the local clock.
                            model.ExpiresOn = DateTime.Now.AddMinutes(55);
                            UpDateExistingModel(model);
                        }
                        else
                        {
                            ErrMsg = ExecuteCmd_log; 
                        }
                    }
                    else
                    {
                        ErrMsg = ExecuteCmd_log;
                    }
                    // result is set to null so the ADAL block below is skipped, which leaves
                    // TokenCache, Token_Duration and the children unchanged for PowerShell tokens.
                    result = null;
                }
                else
                {
                    // Any other App_Type falls back to the username-and-password flow against the
                    // common authority.
                    var authenticationContext = new AuthenticationContext(AuthorityURL, Cache);
                    var userCredentials = new UserPasswordCredential(model.UserName, model.Password);
                    result = await authenticationContext.AcquireTokenAsync(ResourceURL, model.ApplicationId,userCredentials).ConfigureAwait(false);
                }

                if (result != null)
                {             
                    DateTime dt = DateTime.Parse(result.ExpiresOn.ToString());
                    // Token_Duration is the number of whole minutes left: an expiry 59.8 minutes
                    // ahead gives 59, because the int cast truncates.
                    var Expiry_Minutes = dt.Subtract(DateTime.Now);
                    model.Token_Duration = (int)Expiry_Minutes.TotalMinutes;
                    model.TokenCache = Cache.Serialize();
                    model.AccessToken = result.AccessToken;
                    model.ExpiresOn = DateTime.Parse(result.ExpiresOn.ToString());
                    model.Is_AD_Generated = true;              
                    // Every item that FindItem yields from the Children selector gets the same
                    // token, expiry and cache as the parent.
                    model.Children.FindItem(p => p.Children).ToList().ForEach(p =>

                    {
                        p.Token_Duration = (int)Expiry_Minutes.TotalMinutes;
                        p.TokenCache = Cache.Serialize();
                        p.AccessToken = result.AccessToken;
                        p.ExpiresOn = DateTime.Parse(result.ExpiresOn.ToString());
                        p.Is_AD_Generated = true;                   
                    });

                    // The model is saved only after its children are updated, so a single save
                    // stores both.
                    UpDateExistingModel(model);
                }
            }
            catch (AdalSilentTokenAcquisitionException aex)
            {
                Logger4Net.WriteException(aex);
                ErrMsg = aex.ErrorCode + "\n" + aex.Message;
            }
            catch (AdalServiceException asex)
            {
                Logger4Net.WriteException(asex);
                // Unlike the username-and-password method, this message leaves out the HTTP status
                // code.
                ErrMsg = asex.ErrorCode + "\n" + asex.Message;
            }
            catch (AdalException ex)
            {
                Logger4Net.WriteException(ex);
                ErrMsg = ex.ErrorCode + "\n" + ex.Message;
            }
            catch (Exception e)
            {
                Logger4Net.Write(LogLevel.Error, (e.InnerException ?? e).Message);
                ErrMsg = (e.InnerException ?? e).Message;
            }
            return ErrMsg;
        }
        #endregion
    }
}
