/*
 * Turns a string into a single command-line argument that survives both the Windows argument
 * quoting rules and the cmd.exe caret escaping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.TreeView;
using System.Windows.Controls.Primitives;
using System.Collections.ObjectModel;
using Telerik.Windows.Data;
using System.Collections;
using Selvivik.Entities;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Data;
using Selvivik.Common;
using System.Net;
using System.IO;
using System.Data;
using System.Threading;
using Selvivik.Controls;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.DataCompare;
using System.Web;
using System.Runtime.Remoting.Messaging;
using Selvivik.Common.Logging;
using BusinessObjects.DSWS.Session;
using Selvivik.Common.Events;
using Microsoft.PowerBI.Api.Models;
using BrowserProperties = Selvivik.Entities.BrowserProperties;
using System.Threading.Tasks;
using Microsoft.Practices.Prism;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
    {

        private static string EscapeCmdArgument(string value)
        {
            // A null value is treated as empty, so the result is then ^"^", which is still one
            // empty argument.
            value = value ?? string.Empty;
            // Each quote and the backslashes before it are escaped: the backslashes are doubled
            // and the quote gets its own backslash, so a\"b becomes a\\\"b.
            value = Regex.Replace(value, @"(\\*)""", "$1$1\\\"");
            // Trailing backslashes are doubled so they cannot escape the closing quote added next,
            // e.g. C:\dir\ becomes C:\dir\\.
            value = Regex.Replace(value, @"(\\+)$", "$1$1");
            value = "\"" + value + "\"";
            // Every cmd.exe metacharacter, the added quotes included, gets a caret, so "a b"
            // becomes ^"a^ b^".
            return Regex.Replace(value, @"([()\][%!^""`<>&|;, *?])", "^$1");
        }
    }
}
