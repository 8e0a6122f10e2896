using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace Selvivik.Entities
{
    public partial class Cookie_Container
    {
        /// <summary>
        /// Makes the WebBrowser controls of this program render as Internet Explorer 11 does, not in
        /// the control's IE7 default: the per-user FEATURE_BROWSER_EMULATION value for this exe.
        /// </summary>
        public static void SetBrowserFeatureControl()
        {
            string exeName = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION"))
            {
                key.SetValue(exeName, 11001, RegistryValueKind.DWord);
            }
        }
    }
}
