using System;
using System.Net;
using Newtonsoft.Json;

namespace Selvivik.Entities
{
    public partial class BIModel
    {
        /// <summary>The date the user's cookie script was taken (Cookie_Container.RefreshUserCookieScript).</summary>
        [JsonIgnore]
        public DateTime Cookie_Date { get; set; }

        /// <summary>The cookies the browser held after the user's cookie script ran in it; null when none were injected.</summary>
        [JsonIgnore]
        public CookieContainer InjectedCookies { get; set; }

        /// <summary>The user's cookie script for Internet Explorer: the user's address on the first line, the script after it.</summary>
        [JsonIgnore]
        public string IEScriptText { get; set; }
    }
}
