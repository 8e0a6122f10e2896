/*
 * Runs a table of browser steps (Command, Target, Value) in an Edge browser control: the
 * constructor creates or adopts the control on the application dispatcher. Execute_Script then
 * walks the rows on the control's own dispatcher without blocking the caller. Step results,
 * timers, images and the run's duration collect in ResponseData, and the caller's AutoResetEvent
 * is set once the last step ends or a verification fails. The control is disposed here only if
 * this class created it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Common.Security;
using Selvivik.Controls.EdgeBrowser.Views;
using static Selvivik.Common.DelegateFactory;

namespace Selvivik.Controls.EdgeBrowser
{
    /// <summary>
    /// Runs a Command/Target/Value step table in an embedded Edge browser (the caller's control, or a
    /// new one) and signals the wait handle when the steps are done; values the steps name go into
    /// ResponseData.
    /// </summary>
    public class EdgeBrowserProcess : IDisposable
    {
        private readonly AutoResetEvent waitHandle;
        private readonly PostMessageDelegate callBack;
        private readonly bool ownsControl;
        /// <summary>
        /// Seconds, used as the polling limit of RUNSCRIPTANDWAIT; a setting that does not parse
        /// leaves it 0.
        /// </summary>
        private readonly int browserTimeout;
        private EdgeBrowserControl browserControl;

        public Dictionary<string, object> ResponseData { get; } = new Dictionary<string, object>();

        public EdgeBrowserProcess(string navigationUrl, string cookieUrl, List<System.Net.Cookie> browserCookies, string browserPoolKey, AutoResetEvent waitHandle, bool usePooling, bool isCapture, bool applyCookiesInHeaders, EdgeBrowserControl browserControl, PostMessageDelegate callBack)
        {
            this.waitHandle = waitHandle;
            this.callBack = callBack;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out this.browserTimeout);
            // A control handed in belongs to the caller and is left alive by Dispose.
            this.ownsControl = browserControl == null;
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                this.browserControl = browserControl ?? new EdgeBrowserControl();
                // Without a cookie address the cookies are set for the navigation address; test
                // plan id 0 is passed.
                this.browserControl.Init_EdgeBrowser(navigationUrl, string.IsNullOrEmpty(cookieUrl) ? navigationUrl : cookieUrl, browserPoolKey, browserCookies ?? new List<System.Net.Cookie>(), 0, applyCookiesInHeaders);
            });
        }

        public bool CanUseBrowser
        {
            get
            {
                bool canUse = false;
                // The WebView2 is bound to its dispatcher thread, so the flag is read there.
                ApplicationDispatcher.Instance.Dispatch(() => canUse = this.browserControl.CanUseBrowser);
                return canUse;
            }
        }

        public EdgeBrowserControl GetBrowserResource()
        {
            return this.browserControl;
        }

        /// <summary>
        /// Starts the steps on the browser's thread and returns; the wait handle is signalled at the end.
        /// </summary>
        public void Execute_Script(DataTable dataScripts)
        {
            // Cleared before starting so a waiter never reads the previous run's duration; other
            // keys from earlier runs stay.
            this.ResponseData.Remove("RunDuration");
            // The rows are copied now because the steps run later on the browser's thread.
            List<DataRow> rows = dataScripts.AsEnumerable().ToList();
            this.browserControl.Dispatcher.BeginInvoke(new Action(async () =>
            {
                Stopwatch run = Stopwatch.StartNew();
                foreach (DataRow row in rows)
                {
                    try
                    {
                        // Commands match case-insensitively and without surrounding spaces; only
                        // Value is decrypted.
                        if (!await this.RunStep(row["Command"].ToString().Trim().ToUpper(), row["Target"].ToString(), Decrypt(row["Value"].ToString())))
                        {
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A throwing step is logged and the run moves on to the next row.
                        Logger4Net.WriteException(ex);
                    }
                }
                // Written before the handle is set, so the waiter always finds it.
                this.ResponseData["RunDuration"] = run.Elapsed;
                this.waitHandle.Set();
            }));
        }

        /// <summary>
        /// One step; false ends the run (a failed VERIFYVALUE).
        /// </summary>
        private async Task<bool> RunStep(string command, string target, string value)
        {
            switch (command)
            {
                case "OPEN":
                    this.browserControl.Navigate(target);
                    break;
                case "STARTTIMER":
                case "STOPTIMER":
                    if (!string.IsNullOrWhiteSpace(value)) this.ResponseData[value] = DateTime.Now;
                    break;
                case "VERIFYVALUE":
                    object verify = await this.Run(target.Trim());
                    // The script's result is lowercased and must then equal value exactly; a null
                    // result fails.
                    if (verify == null || verify.ToString().ToLower() != value)
                    {
                        this.ResponseData["VerifyError"] = target + " value verification failed.";
                        return false;
                    }
                    break;
                case "RUNSCRIPTANDWAIT":
                    Stopwatch wait = Stopwatch.StartNew();
                    do
                    {
                        object result = await this.Run(target);
                        // An empty value runs the script once; otherwise it repeats until the
                        // result matches value, ignoring case.
                        if (string.IsNullOrEmpty(value) || (result != null && result.ToString().Equals(value, StringComparison.OrdinalIgnoreCase))) break;
                        // The pause between tries is the SleepTimeWhileExcectingJS setting, in
                        // milliseconds.
                        await Task.Delay(Convert.ToInt32(ConfigSharedData.Instance.ConfigSettings["SleepTimeWhileExcectingJS"].ToString()));
                    }
                    while (wait.ElapsedMilliseconds <= this.browserTimeout * 1000L);
                    // Running out of time is not a failure: the step returns true and the run goes
                    // on. With a 30-second timeout polling stops after 30000 ms; the do-while
                    // always runs the script at least once, even with timeout 0.
                    break;
                case "RUNSCRIPT":
                case "RUNSCRIPTANDPOST":
                    // Posting needs a callback and a non-blank value, which also names the
                    // result's key.
                    bool post = command == "RUNSCRIPTANDPOST" && this.callBack != null && !string.IsNullOrWhiteSpace(value);
                    // LIVEPREVIEW goes out before the script runs, REPORTPAGE after its result is
                    // stored.
                    if (post) this.callBack(new CustomDelegateArgs { Type = CustomEventArgType.LIVEPREVIEW, Message = value });
                    object scriptResult = await this.Run(target.Trim());
                    if (!string.IsNullOrWhiteSpace(value)) this.ResponseData[value] = scriptResult;
                    if (post) this.callBack(new CustomDelegateArgs { Type = CustomEventArgType.REPORTPAGE, Name = value, Data = this.ResponseData });
                    break;
                case "GETIMAGE":
                    byte[] image = await this.browserControl.CaptureAsync();
                    if (!string.IsNullOrWhiteSpace(value)) this.ResponseData[value] = image;
                    break;
                default:
                    // Unknown commands are only logged; the run continues.
                    Logger4Net.Write(LogLevel.Debug, "Edge browser step not run here: " + command);
                    break;
            }
            return true;
        }

        /// <summary>
        /// A script that starts with "return" runs as a function body, so its value comes back.
        /// </summary>
        private Task<object> Run(string script)
        {
            // A bare return is not valid at the top level, so "return document.title" becomes
            // "(function(){ return document.title })();" and yields the title.
            return this.browserControl.RunScriptAsync(script.Trim().ToLower().StartsWith("return") ? "(function(){ " + script + " })();" : script);
        }

        private static string Decrypt(string value)
        {
            if (string.IsNullOrEmpty(value)) return value;
            try
            {
                string plain = SecurityCryptography.Crypt(value, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false);
                // A value that does not decrypt, or decrypts to nothing, is used as written, so
                // plain values work too.
                return string.IsNullOrEmpty(plain) ? value : plain;
            }
            catch
            {
                return value;
            }
        }

        public void Dispose()
        {
            // Disposal goes through the dispatcher that owns the control.
            if (this.ownsControl && this.browserControl != null)
            {
                ApplicationDispatcher.Instance.Dispatch(() => this.browserControl.Dispose());
            }
        }
    }
}
