/*
 * Fills a Catalog_RunModel with catalog XML and permissions data, and then compares the
 * PreRunModel and PostRunModel of this instance. Each run method takes benchmark bytes as they
 * are, or extracts the data from a web service catalog object when no bytes are given. Compare
 * reads the Settings flags and, for catalog XML, permissions and audit data, either runs the
 * matching comparison or marks that check as passed with no differences. Each comparison first
 * checks both run models for data and records a message and status for any side that lacks it, and
 * compares only when both sides have data. Results go to the status properties and the shared
 * Message text.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Data;

using Selvivik.Entities;
using Selvivik.Data;
using Selvivik.Common;
using Selvivik.Common.Helper;



namespace Selvivik.CommonControls.Model.Catalog
{
    public partial class EnvRunModel : SelvivikViewModelBase
    {
        #region METHODS

		/// <summary>
		/// Gets the catalog XML.
		/// </summary>
		/// <param name="BenchmarkData">The BenchMarkData as byte[]</param>
		/// <param name="runModel">The RunModel</param>
		/// <param name="catalog">CatalogObject</param>
		private void CatalogXMLRun(byte[] BenchmarkData, Catalog_RunModel runModel, object catalog)
        {
    
            // With no benchmark bytes the data comes from the supplied catalog object; otherwise
            // the bytes are stored directly.
            if (BenchmarkData == null)
            {
                         string s = string.Empty;
       
                dynamic cat = null;
                // The web service version decides which CatalogObject type the argument is cast
                // to. Storing it as dynamic lets the member access below work on either the 10G or
                // the 12C type. A null catalog casts to null, and an object of the other type
                // throws here.
                if (this.bIModel.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                {
                    cat = (Selvivik.Data.Service_10G.CatalogObject)catalog;
                    

                }
                else
                {
                    
                    cat = (Selvivik.Data.Service_12C.CatalogObject)catalog;
                    
                }
                if (cat != null)
                {
                    s = cat.catalogObject;
                    // When the service reports an error with a non-empty message, the status
                    // becomes Error, the message goes to Messages and the log, and the method
                    // returns without touching the data fields.
                    if (cat.errorInfo != null)
                    {
                        string sError = cat.errorInfo.message.ToString();
                        if (!string.IsNullOrEmpty(sError))
                        {
                            runModel.CatalogXML_status = Entities.EStatus.Error;
                            Messages = sError;
                            Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Info, sError);
                            return;
                        }
                    }
                }
                else
                {
                    // A null catalog object sets NotFound here and ends the run, leaving the
                    // catalog data fields as they were.
                    runModel.CatalogXML_status = Entities.EStatus.NotFound;
                    return;
                }
                // The unchanged text is kept so the catch can restore it if the reshaping below
                // throws.
                string sPretty = s;
                try
                {
                    // Splitting on "\r\n", "\n" and "\n\r" with empty entries removed drops every
                    // line break. "<Catalog>" is appended to the first remaining line and
                    // "</Catalog>" to the last, so the joined result is one line. Example: "<?xml
                    // ...?>\n<a/>\n<b/>" becomes "<?xml ...?><Catalog><a/><b/></Catalog>", which
                    // puts the wrapper element right after the declaration line.
                    string[] substrings = (new string[] { "\r\n", "\n", "\n\r" });
                    string[] sresult = s.Split(substrings, StringSplitOptions.RemoveEmptyEntries);
                    string sTemp = "";
                    s = "";
                    for (int j = 0; j < sresult.Length; j++)
                    {
                        if (j == 0)
                        {
                            sTemp = sresult[j] + "<Catalog>";
                        }
                        else if (j == (sresult.Length - 1))
                        {
                            sTemp = sresult[j] + "</Catalog>";
                        }
                        else
                        {
                            sTemp = sresult[j];
                        }
                        s += sTemp;
                    }
                }
                catch
                {
                    s = sPretty;
                }
                // The reshaped text passes through XmlHelper.ReAlignxml and is stored as UTF-8
                // bytes. The string field is decoded back from those same bytes, so both fields
                // hold the same text.
                s = XmlHelper.ReAlignxml(s);
                runModel.CatalogXML_data = Encoding.UTF8.GetBytes(s);
                runModel.CatalogXML_dataString = Encoding.UTF8.GetString(runModel.CatalogXML_data);
                runModel.CatalogXML_status = Entities.EStatus.Pass;
            }
            else
            {
                try
                {

                    // Benchmark bytes are stored unchanged and decoded with Encoding.Default,
                    // unlike the UTF-8 used on the service path. Any exception here sets NotFound
                    // instead of Error.
                    runModel.CatalogXML_data = BenchmarkData;
                    runModel.CatalogXML_dataString = Encoding.Default.GetString(runModel.CatalogXML_data);
                    runModel.CatalogXML_status = Entities.EStatus.Pass;
                }
                catch
                {
                    runModel.CatalogXML_status = Entities.EStatus.NotFound;
                }
            }
        }

		/// <summary>
		/// Gets the permissions run.
		/// </summary>
		/// <param name="BenchmarkData">The BenchMarkData as Byte[]</param>
		/// <param name="runModel">RunModel</param>
		/// <param name="catalog">CatalogObject</param>
		public void Permissions_Run(byte[] BenchmarkData, Catalog_RunModel runModel, object catalog)
        {
            // This follows the same two paths as CatalogXMLRun. Unlike that method, a null catalog
            // gives Error here rather than NotFound.
            if (BenchmarkData == null)
            {
                     string s = string.Empty;
 
                dynamic cat = null;
                // The same version-based cast as in CatalogXMLRun lets CatalogPermissions receive
                // either CatalogObject type through dynamic.
                if (this.bIModel.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                {
                    cat = (Selvivik.Data.Service_10G.CatalogObject)catalog;
                }
                else
                {
                    cat = (Selvivik.Data.Service_12C.CatalogObject)catalog;
                }
                if (cat != null)
                {
                    try
                    {
                        // Encoding.GetBytes throws on a null string rather than returning null, so
                        // a null result from CatalogPermissions ends up in the catch. On this path
                        // only the byte field is set, and Permissions_datastring is left as it
                        // was.
                        s = this.CatalogPermissions(cat);
                        runModel.Permissions_data = Encoding.UTF8.GetBytes(s);
                        if (runModel.Permissions_data != null)
                        {
                            runModel.Permissions_Status = EStatus.Pass;
                        }
                    }
                    catch
                    {
                        runModel.Permissions_Status = EStatus.Error;
                        // The error text is looked up by code in the shared message collection and
                        // appended to Message. The data is cleared so the comparison later treats
                        // this side as missing.
                        Message += GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                        runModel.Permissions_data = null;
                    }
                }
                else
                {
                    runModel.Permissions_Status = EStatus.Error;
                    Message += GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                    runModel.Permissions_data = null;
                    return;
                }
            }
            else
            {
                try
                {
                    runModel.Permissions_data = BenchmarkData;
                    // Benchmark bytes are kept unchanged and also decoded with Encoding.Default
                    // into the string field. A failure here gives NotFound.
                    runModel.Permissions_datastring = Encoding.Default.GetString(runModel.Permissions_data);
                    runModel.Permissions_Status = EStatus.Pass;
                }
                catch
                {
                    runModel.Permissions_Status = EStatus.NotFound;
                }

            }
        }

		/// <summary>
		/// Compares this instance.
		/// </summary>
		public void Compare()
        {
            // The three checks run independently, in this order, and all three append to the same
            // Message. A check turned off in Settings is reported as Pass with No_Differences, so
            // it does not show as a failure.
            if (this.Settings.IsCatalogXML)
            {
                this.CompareCatalogXML();
            }
            else
            {
                Catalogxml_run_status = EStatus.Pass;
                this.Catalogxml_Differences = EStatus.No_Differences;

            }
            if (this.Settings.IsPermissions)
            {
                this.ComparePermissionsXML();

            }
            else
            {
                this.Permissions_differences = EStatus.No_Differences;
                this.Permissions_RunStatus = EStatus.Pass;
            }
            if (this.Settings.IsAuditdata)
            {
                this.CompareAuditDataXML();
            }
            else
            {
                this.AuditData_differences = EStatus.No_Differences;
                this.AuditData_RunStatus = EStatus.Pass;
            }
        }

        /// <summary>
        /// Compare Audit Data Xml
        /// </summary>
        private void CompareAuditDataXML()
        {
            // IfFound stays true only while both sides have audit data. Each missing side clears
            // it, which skips the parse and compare below.
            bool IfFound = true;
            // A side counts as missing when its run model is null, its data is null or its data is
            // empty. NotFound on the run model's own status carries through as NotFound; any other
            // missing case is reported as Differences_Found.
            if (this.PreRunModel == null || this.PreRunModel.Audit_data == null || PreRunModel.Audit_data.Length == 0)
            {
                string sMessage = string.Empty;
                if (this.PreRunModel != null && this.PreRunModel.AuditData_Status == EStatus.NotFound)
                {
                    sMessage += " Audit Data One Result Not Found.";
                    AuditData_differences = EStatus.NotFound;
                }
                else
                {
                    sMessage += " Audit Data One Result missing.";
                    AuditData_differences = EStatus.Differences_Found;
                }
                this.Message += sMessage;
                if (this.PreRunModel != null)
                {
                    // The pre side appends to its Error text, while the post side below assigns
                    // its Error, replacing any earlier text.
                    this.PreRunModel.Error += sMessage;
                }
                IfFound = false;
                AuditData_RunStatus = EStatus.Error;
            }

            if (this.PostRunModel == null || this.PostRunModel.Audit_data == null || PostRunModel.Audit_data.Length == 0)
            {
                string sMessage = string.Empty;
                if (this.PostRunModel != null && this.PostRunModel.AuditData_Status == EStatus.NotFound)
                {
                    sMessage += " Audit Data Two Result Not Found.";
                    this.AuditData_differences = EStatus.NotFound;
                }
                else
                {
                    sMessage += " Audit Data Two Result missing.";
                    this.AuditData_differences = EStatus.Differences_Found;
                }
                this.Message += sMessage;
                if (this.PostRunModel != null)
                {
                    this.PostRunModel.Error = sMessage;
                }
                IfFound = false;
                this.AuditData_RunStatus = EStatus.Error;
            }
            // When both sides are missing, the result is NotFound no matter what the two blocks
            // above chose. Example: pre has NotFound status and post has no data with another
            // status; the second block sets Differences_Found, and this step resets it to
            // NotFound.
            if (this.PreRunModel == null || this.PreRunModel.Audit_data == null || PreRunModel.Audit_data.Length == 0)
            {
                if (this.PostRunModel == null || this.PostRunModel.Audit_data == null || PostRunModel.Audit_data.Length == 0)
                {
                    AuditData_differences = EStatus.NotFound;
                }
            }


            if (IfFound)
            {
                string data1 = Encoding.Default.GetString(PreRunModel.Audit_data);
                string data2 = Encoding.Default.GetString(PostRunModel.Audit_data);
                DataTable dataTOne = new DataTable();
                DataTable dataTTwo = new DataTable();
                DataSet dataSet = new DataSet();

                // With XmlResolver null, no external resource is resolved. DTDs are parsed, and
                // entity expansion is capped at 1024 characters. The same settings object is used
                // for both readers.
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.XmlResolver = null;
                settings.ProhibitDtd = false;
                settings.DtdProcessing = DtdProcessing.Parse;
                settings.MaxCharactersFromEntities = 1024;
                using (XmlReader reader = XmlReader.Create(new StringReader(data1), settings))
                {
                    // Only the first table of each DataSet is compared. A document that yields no
                    // tables leaves the empty DataTable created above.
                    dataSet.ReadXml(reader);
                    if (dataSet.Tables.Count > 0)
                    {
                        dataTOne = dataSet.Tables[0];
                    }

                    // A new DataSet is made for the second document so its tables do not merge
                    // with those read from the first.
                    dataSet = new DataSet();
                    using (XmlReader reader2 = XmlReader.Create(new StringReader(data2), settings))
                    {
                        dataSet.ReadXml(reader2);
                        if (dataSet.Tables.Count > 0)
                        {
                            dataTTwo = dataSet.Tables[0];
                        }
                    }
                }

                FilterDataTable_Report fdRep = new FilterDataTable_Report();
                // The tables are compared with an empty RunSettingsCollection. If the comparison
                // itself does not succeed, the run status is Error and its message is appended,
                // while AuditData_differences keeps whatever value it had before.
                Selvivik.Data.CompareResults compRes = fdRep.DiffCompareTables(dataTOne, dataTTwo, new RunSettingsCollection());
                if (compRes.SuccessfullyCompared)
                {
                    if (!compRes.IsDataEqual)
                    {
                        Message += "Found Audit Data Differences.";
                        this.AuditData_RunStatus = EStatus.Fail;
                        this.AuditData_differences = EStatus.Differences_Found;
                    }
                    else
                    {
                        this.AuditData_RunStatus = EStatus.Pass;
                        this.AuditData_differences = EStatus.No_Differences;
                    }
                }
                else
                {
                    this.AuditData_RunStatus = EStatus.Error;
                    Message += compRes.ErrMsg;
                }
            }
        }

        /// <summary>
        /// Compare Permissions Xml
        /// </summary>
        private void ComparePermissionsXML()
        {

            // This follows the same checks and order as CompareAuditDataXML. Here the early return
            // below stops the method when either side is missing.
            bool IfFound = true;

            // A side counts as missing when its run model is null, its data is null or its data is
            // empty. NotFound on the run model's status carries through; any other missing case
            // counts as Differences_Found.
            if (this.PreRunModel == null || this.PreRunModel.Permissions_data == null || PreRunModel.Permissions_data.Length == 0)
            {
                string sMessage = string.Empty;
                if (this.PreRunModel != null && this.PreRunModel.Permissions_Status == EStatus.NotFound)
                {
                    sMessage += " Permissions One Result Not Found.";
                    Permissions_differences = EStatus.NotFound;
                }
                else
                {
                    sMessage += " Permissions One Result missing.";
                    Permissions_differences = EStatus.Differences_Found;
                }
                this.Message += sMessage;
                if (this.PreRunModel != null)
                {
                    this.PreRunModel.Error += sMessage;
                }
                IfFound = false;
                this.Permissions_RunStatus = EStatus.Error;
            }
            if (this.PostRunModel == null || this.PostRunModel.Permissions_data == null || PostRunModel.Permissions_data.Length == 0)
            {
                string sMessage = string.Empty;
                if (this.PostRunModel != null && this.PostRunModel.Permissions_Status == EStatus.NotFound)
                {
                    sMessage += " Permissions Two Result Not Found.";
                    this.Permissions_differences = EStatus.NotFound;
                }
                else
                {
                    sMessage += " Permissions Two Result missing.";
                    this.Permissions_differences = EStatus.Differences_Found;
                }
                this.Message += sMessage;
                if (this.PostRunModel != null)
                {
                    // As with audit data, the post side's Error is replaced while the pre side's
                    // is appended.
                    this.PostRunModel.Error = sMessage;
                }
                IfFound = false;
                this.Permissions_RunStatus = EStatus.Error;
            }

            // When both sides lack permissions data, NotFound replaces the result chosen above.
            if (this.PreRunModel == null || this.PreRunModel.Permissions_data == null || PreRunModel.Permissions_data.Length == 0)
            {
                if (this.PostRunModel == null || this.PostRunModel.Permissions_data == null || PostRunModel.Permissions_data.Length == 0)
                {
                    Permissions_differences = EStatus.NotFound;
                }
            }

            if (!IfFound)
            {
                return;
            }

            string data1 = Encoding.Default.GetString(PreRunModel.Permissions_data);
            string data2 = Encoding.Default.GetString(PostRunModel.Permissions_data);
            DataTable dataTOne = new DataTable();
            DataTable dataTTwo = new DataTable();
            DataSet dataSet = new DataSet();
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.XmlResolver = null;
            settings.ProhibitDtd = false;
            settings.DtdProcessing = DtdProcessing.Parse;
            settings.MaxCharactersFromEntities = 1024;

            // Each document is parsed into its own DataSet, and only its first table, if any, is
            // kept for the comparison.
            using (XmlReader reader = XmlReader.Create(new StringReader(data1), settings))
            {
                dataSet.ReadXml(reader);
                if (dataSet.Tables.Count > 0)
                {
                    dataTOne = dataSet.Tables[0];
                }
            }
            dataSet = new DataSet();

            using (XmlReader reader2 = XmlReader.Create(new StringReader(data2), settings))
            {
                dataSet.ReadXml(reader2);
                if (dataSet.Tables.Count > 0)
                {
                    dataTTwo = dataSet.Tables[0];
                }
            }

            // A failed comparison sets Error and appends ErrMsg, and leaves
            // Permissions_differences unchanged. A completed comparison sets both statuses from
            // IsDataEqual.
            FilterDataTable_Report fdRep = new FilterDataTable_Report();
            Selvivik.Data.CompareResults compRes = fdRep.DiffCompareTables(dataTOne, dataTTwo, new RunSettingsCollection());
            if (compRes.SuccessfullyCompared)
            {
                if (!compRes.IsDataEqual)
                {
                    Message += "Found Permissions Differences.";
                    this.Permissions_RunStatus = EStatus.Fail;
                    this.Permissions_differences = EStatus.Differences_Found;
                }
                else
                {
                    this.Permissions_RunStatus = EStatus.Pass;
                    this.Permissions_differences = EStatus.No_Differences;
                }
            }
            else
            {
                this.Permissions_RunStatus = EStatus.Error;
                Message += compRes.ErrMsg;
            }

        }

        /// <summary>
        /// Compares the CatalogXML.
        /// </summary>
        private void CompareCatalogXML()
        {
            // Unlike the other two comparisons, a side here counts as missing only when its model
            // or data is null. An empty byte array is therefore compared like any other data.
            bool IfFound = true;

            if (this.PreRunModel == null || this.PreRunModel.CatalogXML_data == null)
            {
                string sMessage = string.Empty;
                if (this.PreRunModel != null && this.PreRunModel.CatalogXML_status == EStatus.NotFound)
                {
                    sMessage += " Catalog XML One  Result Not Found.";
                    this.Catalogxml_Differences = EStatus.NotFound;
                }
                else
                {
                    sMessage += " Catalog XML One Result missing.";
                    Catalogxml_Differences = EStatus.Differences_Found;
                }
                this.Message += sMessage;
                if (this.PreRunModel != null)
                {
                    this.PreRunModel.Error += sMessage;
                }
                IfFound = false;
                Catalogxml_run_status = EStatus.Error;
            }
            if (this.PostRunModel == null || this.PostRunModel.CatalogXML_data == null)
            {
                string sMessage = string.Empty;
                if (this.PostRunModel != null && this.PostRunModel.CatalogXML_status == EStatus.NotFound)
                {
                    sMessage += " Catalog XML Two Result Not Found.";
                    this.Catalogxml_Differences = EStatus.NotFound;
                }
                else
                {
                    sMessage += " Catalog XML Two Result missing.";
                    Catalogxml_Differences = EStatus.Differences_Found;
                }
                this.Message += sMessage;
                if (this.PostRunModel != null)
                {
                    // Here the post side's Error is appended to, as is the pre side's.
                    this.PostRunModel.Error += sMessage;
                }
                IfFound = false;
                Catalogxml_run_status = EStatus.Error;
            }

            // When both sides lack catalog data, NotFound replaces the result chosen above.
            if (this.PreRunModel == null || this.PreRunModel.CatalogXML_data == null)
            {
                if (this.PostRunModel == null || this.PostRunModel.CatalogXML_data == null)
                {
                    Catalogxml_Differences = EStatus.NotFound;
                }
            }

            if (IfFound)
            {

                // Both byte arrays are decoded with Encoding.Default and compared as exact,
                // case-sensitive strings. Any difference in whitespace, attribute order or line
                // breaks counts as a difference, so the ReAlignxml step in CatalogXMLRun shapes
                // what counts as equal.
                string data1 = Encoding.Default.GetString(PreRunModel.CatalogXML_data);
                string data2 = Encoding.Default.GetString(PostRunModel.CatalogXML_data);
                if (!data1.Equals(data2))
                {
                    Message += "Found Catalog XML Differences.";
                    Catalogxml_Differences = EStatus.Differences_Found;
                    Catalogxml_run_status = EStatus.Fail;
                }
                else
                {
                    Catalogxml_Differences = EStatus.No_Differences;
                    Catalogxml_run_status = EStatus.Pass;
                }
                // Message is set to an empty string when null, and only after a comparison has
                // actually run.
                Message = (Message == null) ? "" : Message;
            }
        }
        #endregion
    }
}
