/*
 * Captures a benchmark of one catalog object for an environment run and writes captured bytes to
 * files under the application's Catalog folder. Benchmark clears the previously captured data,
 * then dispatches on the BI software type of bIModel: OBIEE objects are fetched through the 10G or
 * 11G web service and passed to the CatalogXML, Permissions and Audit benchmark steps, while
 * Tableau and Power BI work on a clone of the environment's model. Each area selected in
 * CatalogSettings ends with a status of Pass or Error, plus result and update texts looked up by
 * code in the shared message collection. Areas that are not selected are set to Pass with an empty
 * result. Each run records start and end times, a rounded duration and IsDirty, and Benchmark ends
 * by resetting final_Status and raising its change notice; the CreateXmlFile overloads save a byte
 * array under a name built from Path plus a new GUID.
 */
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Newtonsoft.Json;
using System;
using System.Data;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Controls;

namespace Selvivik.CommonControls.Model.Catalog
{
    public partial class EnvRunModel : SelvivikViewModelBase
    {
        /// <summary>
        /// Saves runModel.CatalogXML_data to a new file and stores the chosen path in
        /// runModel.CatalogFilePath; the path is assigned before the write, so it is set even when
        /// writing fails.
        /// </summary>
        public bool CreateXmlFile(Catalog_RunModel runModel)
        {
            // Set to false only when the file write itself throws.
            bool success = true;
            try
            {
                string tempPath = System.IO.Path.Combine(ConfigurationHelper.AppDirectory, "Catalog");
                string extension = ".xml";
                try
                {
                    // The bytes are decoded as UTF-8 only to pick the extension; if the data is
                    // null the MemoryStream constructor throws, the error is logged, and the
                    // extension stays ".xml".
                    using (System.IO.StreamReader rdr = new StreamReader(new System.IO.MemoryStream(runModel.CatalogXML_data), Encoding.UTF8))
                    {
                        string content = rdr.ReadToEnd();
                        // Lower-casing lets "<?XML" match too, but nothing is trimmed, so content
                        // with leading whitespace gets ".txt".
                        if (content.ToLower().StartsWith("<?xml"))
                        {
                            extension = ".xml";
                        }
                        else
                        {
                            extension = ".txt";
                        }
                    }
                }
                catch(Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                // Spaces, backslashes, "//", "/" and ":" in Path become "_"; "//" is replaced
                // before "/" so a double slash yields one underscore. For example, "/shared/My
                // Report" gives Catalog\_shared_My_Report followed by a GUID and the extension.
                runModel.CatalogFilePath = System.IO.Path.Combine(tempPath + "\\" + this.Path.Replace(" ", "_").Replace("\\", "_").Replace("//", "_").Replace("/", "_").Replace(":", "_") + Guid.NewGuid().ToString() +  extension);
                // Any file already at this name is removed before writing.
                if (System.IO.File.Exists(runModel.CatalogFilePath))
                {
                    System.IO.File.Delete(runModel.CatalogFilePath);
                }
                if (!System.IO.File.Exists(runModel.CatalogFilePath))
                {
                    // The Catalog folder under the application directory is created on first use.
                    if (!System.IO.Directory.Exists(tempPath))
                    {
                        System.IO.Directory.CreateDirectory(tempPath);
                    }
                    try
                    {
                        // FileMode.Create truncates an existing file, and the whole byte array is
                        // written from offset 0.
                        using (System.IO.FileStream file = new System.IO.FileStream(runModel.CatalogFilePath, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                        {
                            file.Write(runModel.CatalogXML_data, 0, runModel.CatalogXML_data.Length);
                            file.Close();
                        }
                        success = true;
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                        success = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors outside the write, such as building the name from Path, are logged
                // together with the message for code 0xBIV058.
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV058").ToString());
            }
            return success;
        }

        /// <summary>
        /// Same steps as the other overload, but for a raw byte array whose path goes to
        /// BenchmarkLocation; the name rule differs because spaces are removed and colons are kept.
        /// </summary>
        public bool CreateXmlFile(byte[] Benchmark_Data)
        {
            bool success = true;
            try
            {
                string tempPath = System.IO.Path.Combine(ConfigurationHelper.AppDirectory, "Catalog");
                string extension = ".xml";
                try
                {
                    using (System.IO.StreamReader rdr = new StreamReader(new System.IO.MemoryStream(Benchmark_Data), Encoding.UTF8))
                    {
                        string content = rdr.ReadToEnd();
                        if (content.ToLower().StartsWith("<?xml"))
                        {
                            extension = ".xml";
                        }
                        else
                        {
                            extension = ".txt";
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                // For example, "/shared/My Report" becomes "_shared_MyReport" plus a GUID and the
                // extension; only "\\", "//" and "/" become "_".
                this.BenchmarkLocation = System.IO.Path.Combine(tempPath + "\\" + this.Path.Replace("\\", "_").Replace("//", "_").Replace("/", "_").Replace(" ", "") + Guid.NewGuid().ToString()+ extension);
                if (System.IO.File.Exists(this.BenchmarkLocation))
                {
                    System.IO.File.Delete(this.BenchmarkLocation);
                }
                if (!System.IO.File.Exists(this.BenchmarkLocation))
                {
                    if (!System.IO.Directory.Exists(tempPath))
                    {
                        System.IO.Directory.CreateDirectory(tempPath);
                    }
                    try
                    {
                        using (System.IO.FileStream file = new System.IO.FileStream(this.BenchmarkLocation, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                        {
                            file.Write(Benchmark_Data, 0, Benchmark_Data.Length);
                            file.Close();
                        }
                        success = true;
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                        success = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV058").ToString());
            }

            return success;
        }


        public void Benchmark(CatalogSettings Settings)
        {
            // Captured data from an earlier run is cleared so a failed capture cannot leave old
            // bytes behind.
            this.Messages = string.Empty;
            this.Permissions_data = null;
            this.CatalogXML_data = null;
            this.Audit_Data = null;
            Logger4Net.Write(LogLevel.Info, "Benchmarking " + this.Path);
            _reportTimeOut = Settings.TimeOut;
            try
            {
                // A software type with no case captures nothing, but final_Status is still reset
                // below.
                switch (bIModel.BI_Type.softwareType)
                {
                    case BISoftware.OBIEE:
                        BenchMark_OBIEEObject(bIModel, Settings);
                        break;
                    case BISoftware.TABLEAU:
                        // Tableau and Power BI work on a clone of the environment's model, which
                        // is given this model's session, cookie and model type, so the capture
                        // reuses the session that is already open.
                        // A connection without a working session signs in first, as a plan's run checks it.
                        TableauServiceContext.Instance.CheckBISession(new System.Collections.Generic.List<BIModel> { bIModel }).GetAwaiter().GetResult();
                        BIModel tableauModel = (BIModel)this.EnvObject.BiModel.Clone();
                        tableauModel.SessionId = bIModel.SessionId;
                        tableauModel.Additional_cookie = bIModel.Additional_cookie;
                        tableauModel.ModelType = ModelType;
                        BenchMark_TableauObject(tableauModel, Settings);
                        break;
                    case BISoftware.POWER_BI:
                        // Power BI gets the same cloned model with the session, cookie and model
                        // type copied over, but no session check is made first.
                        BIModel powerBIModel = (BIModel)this.EnvObject.BiModel.Clone();
                        powerBIModel.SessionId = bIModel.SessionId;
                        powerBIModel.Additional_cookie = bIModel.Additional_cookie;
                        powerBIModel.ModelType = ModelType;
                        BenchMark_PowerBIObject(powerBIModel, Settings);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception from a capture routine lands here: each selected area is marked
                // Error, and all three result texts are cleared whether selected or not.
                if (Settings.IsCatalogXML)
                    this.Access = EStatus.Error;
                this.CatalogXML_BenchmarkResult = string.Empty;
                if (Settings.IsPermissions)
                    this.Permissions_Status = EStatus.Error;
                this.Permissions_benchmarkResult = string.Empty;
                if (Settings.IsAuditdata)
                    this.Audit_Status = EStatus.Error;
                this.Audit_benchmarkResult = string.Empty;
                // The message for code 0xBIV216 is followed directly by the exception text.
                this.Messages = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString() + ex.Message;
                Logger4Net.WriteException(ex);
            }
            // final_Status is reset and announced after every run, whether it succeeded or failed.
            this.final_Status = EStatus.None;
            this.OnPropertyChanged(() => this.final_Status);
        }

        /// <summary>
        /// Fetches the object once and reuses it for each selected area; only the catalog XML
        /// decoding has its own handler, so failures in the fetch, Permissions_Benchmark or
        /// AuditData_Benchmark propagate to the handler in Benchmark.
        /// </summary>
        private void BenchMark_OBIEEObject(BIModel bIModel, CatalogSettings Settings)
        {
            this.BenchmarkStartTime = DateTime.Now;
            // A null Path is replaced by an empty string before it is used to fetch the object and
            // in the log line.
            if (Path == null)
                this.Path = "";
            dynamic newObject = null;
            // Version5 of the OBIEE web service uses the 10G call, and any other version uses the
            // 11G call; the result is dynamic, so both shapes are passed unchanged to the
            // benchmark steps.
            if (bIModel.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
            {
                newObject = BIServiceContext.Instance.GetCatalogObject_10G(bIModel, this.Path);
            }
            else
            {
                newObject = BIServiceContext.Instance.GetCatalogObject_11G(bIModel, this.Path);
            }
            if (Settings.IsCatalogXML)
            {
                // CatalogXML_Benchmark is expected to fill CatalogXML_data, which the check below
                // inspects.
                this.CatalogXML_Benchmark(newObject);
                if (this.CatalogXML_data != null)
                {
                    try
                    {
                        using (StreamReader rdr = new StreamReader(new System.IO.MemoryStream(this.CatalogXML_data), Encoding.UTF8))
                        {
                            string content = rdr.ReadToEnd();
                            this.Access = EStatus.Pass;
                            // Content that starts with "<!DOCTYPE" after trimming is treated as an
                            // error page rather than catalog XML, so Access becomes Error.
                            if (content.Trim().StartsWith("<!DOCTYPE"))
                            {
                                this.Access = EStatus.Error;
                                this.CatalogXML_BenchmarkResult = string.Empty;
                                this.Messages = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                            }
                            else
                            {
                                this.Access = EStatus.Pass;
                                this.CatalogXML_BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                            }
                        };
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                        this.Access = EStatus.Error;
                        this.CatalogXML_BenchmarkResult = string.Empty;
                        this.Messages = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString() + ex.Message;
                    }
                }
                else if (EnvObject.ObjectType != null)
                {
                    // With no XML captured, only a folder counts as Pass (type compared trimmed
                    // and case-insensitively); any other known type is an Error.
                    if (EnvObject.ObjectType.Trim().ToUpper() != "FOLDER")
                    {
                        this.Access = EStatus.Error;
                        this.CatalogXML_BenchmarkResult = string.Empty;
                        // In this method messages are appended, so notes from earlier steps are
                        // kept.
                        this.Messages += GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                    }
                    else
                    {
                        this.Access = EStatus.Pass;
                        this.CatalogXML_BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                        this.Messages += "Cannot view data of this object type";
                    }
                }
                else
                {
                    this.Access = EStatus.Pass;
                    this.CatalogXML_BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                    this.Messages += "Cannot view data of this object type";
                }
                // The update text for code 0xBIV217 is set whichever branch above was taken.
                this.CatalogXML_BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
            }
            else
            {
                this.Access = EStatus.Pass;
                this.CatalogXML_BenchmarkResult = string.Empty;
            }
            if (Settings.IsPermissions)
            {
                // This step has no local handler, so an exception here skips the audit step and
                // the timing below.
                this.Permissions_Benchmark(newObject);
                this.Permissions_BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
            }
            else
            {
                this.Permissions_Status = EStatus.Pass;
                this.Permissions_benchmarkResult = string.Empty;
            }
            if (Settings.IsAuditdata)
            {
                this.AuditData_Benchmark(newObject);
                this.Audit_benchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
            }
            else
            {
                this.Audit_Status = EStatus.Pass;
                this.Audit_benchmarkResult = string.Empty;
            }
            this.BenchmarkEndTime = DateTime.Now;
            // Both times are set in this method, so the check always passes here. For example, a
            // start at 10:00:00.000 and an end at 10:00:03.456 give 3.46 seconds.
            if (this.BenchmarkEndTime != null && this.BenchmarkStartTime != null)
            {
                this.BenchmarkRunDuration = Math.Round((this.BenchmarkEndTime.Value - this.BenchmarkStartTime.Value).TotalSeconds, 2);
            }
            // IsDirty marks the model as changed after a completed benchmark.
            this.IsDirty = true;
            Logger4Net.Write(LogLevel.Info, Path + " benchmarked.");
        }
        /// <summary>
        /// Benchmarks a Tableau object in three independent stages, each with its own handler, so a
        /// failure in catalog, permissions or audit capture does not stop the others.
        /// </summary>
        private void BenchMark_TableauObject(BIModel tableauModel, CatalogSettings settings)
        {
            // The same reset as in Benchmark is repeated here.
            this.Messages = string.Empty;
            this.Permissions_data = null;
            this.CatalogXML_data = null;
            this.Audit_Data = null;
            try
            {
                Logger4Net.Write(LogLevel.Info, "Benchmarking " + this.Path);
                _reportTimeOut = settings.TimeOut;
                this.BenchmarkStartTime = DateTime.Now;
                this.Path = this.Path == null ? string.Empty : this.Path;

                try
                {
                    if (settings.IsCatalogXML)
                    {
                        // Both the clone and the original bIModel are passed; the returned text is
                        // kept in CatalogXML and as UTF-8 bytes.
                        string catalogXml = GetTableauCatalogXml(tableauModel, this.bIModel);
                        this.CatalogXML = catalogXml;
                        this.CatalogXML_data = System.Text.Encoding.UTF8.GetBytes(catalogXml);
                        // A null string makes GetBytes throw and is handled below as an Error; an
                        // empty string gives zero bytes and falls through to the object type
                        // checks.
                        if (this.CatalogXML_data != null && this.CatalogXML_data.Length > 0)
                        {
                            this.Access = EStatus.Pass;
                            this.CatalogXML_BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                        }
                        else if (EnvObject.ObjectType != null)
                        {
                            if (EnvObject.ObjectType.Trim().ToUpper() != "FOLDER")
                            {
                                this.Access = EStatus.Error;
                                this.CatalogXML_BenchmarkResult = string.Empty;
                                // Unlike the OBIEE path, Messages is replaced here rather than
                                // appended, so only the latest stage's note survives.
                                this.Messages = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                            }
                            else
                            {
                                this.Access = EStatus.Pass;
                                this.CatalogXML_BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                                this.Messages = "Cannot view data of this object type";
                            }
                        }
                        else
                        {
                            this.Access = EStatus.Pass;
                            this.CatalogXML_BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                            this.Messages = "Cannot view data of this object type";
                        }
                        this.CatalogXML_BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                    }
                    else
                    {
                        this.Access = EStatus.Pass;
                        this.CatalogXML_BenchmarkResult = string.Empty;
                    }

                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                    this.Access = EStatus.Error;
                    this.CatalogXML_BenchmarkResult = string.Empty;
                    this.Messages = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString() + ex.Message;
                }


                // Permissions capture runs even when the catalog stage failed.
                try
                {
                    if (settings.IsPermissions)
                    {
                        string permissionsXml = GetTableauPermissionsXml(tableauModel, this.bIModel);
                        this.Permissions_BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                        this.Permissions_data = System.Text.Encoding.UTF8.GetBytes(permissionsXml);
                        // Empty permissions text counts as an Error, and the empty byte array is
                        // dropped to null.
                        if (this.Permissions_data != null && this.Permissions_data.Length > 0)
                        {
                            this.Permissions_Status = EStatus.Pass;
                            this.Permissions_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                        }
                        else
                        {
                            this.Permissions_Status = EStatus.Error;
                            this.Permissions_benchmarkResult = string.Empty;
                            this.Messages = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                            this.Permissions_data = null;
                        }
                    }
                    else
                    {
                        this.Permissions_Status = EStatus.Pass;
                        this.Permissions_benchmarkResult = string.Empty;
                    }
                }
                catch (Exception)
                {
                    // Exceptions in this stage are not logged; the status becomes Error and any
                    // captured bytes are discarded.
                    this.Permissions_Status = EStatus.Error;
                    this.Permissions_benchmarkResult = string.Empty;
                    this.Messages = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                    this.Permissions_data = null;
                }


                try
                {
                    if (settings.IsAuditdata)
                    {
                        // The audit update text is set before fetching, so it is present even when
                        // the fetch throws.
                        this.Audit_benchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                        string auditXml = GetTableauAuditsXml(tableauModel, this.bIModel);
                        this.Audit_Data = System.Text.Encoding.UTF8.GetBytes(auditXml);
                        if (this.Audit_Data != null && this.Audit_Data.Length > 0)
                        {
                            this.Audit_Status = EStatus.Pass;
                            this.Audit_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                        }
                        else
                        {
                            this.Audit_Status = EStatus.Error;
                            this.Audit_benchmarkResult = string.Empty;
                            this.Messages = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                            this.Audit_Data = null;
                        }
                    }
                    else
                    {
                        this.Audit_Status = EStatus.Pass;
                        this.Audit_benchmarkResult = string.Empty;
                        // Audit_Data is nulled when audit is not selected, though the reset at the
                        // top already cleared it.
                        this.Audit_Data = null;
                    }
                }
                catch (Exception)
                {
                    this.Audit_Status = EStatus.Error;
                    this.Audit_benchmarkResult = string.Empty;
                    this.Messages = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                    this.Audit_Data = null;
                }

                // Duration is computed as in the OBIEE path: seconds rounded to two decimals.
                this.BenchmarkEndTime = DateTime.Now;
                if (this.BenchmarkEndTime != null && this.BenchmarkStartTime != null)
                {
                    this.BenchmarkRunDuration = Math.Round((this.BenchmarkEndTime.Value - this.BenchmarkStartTime.Value).TotalSeconds, 2);
                }
                this.IsDirty = true;
                Logger4Net.Write(LogLevel.Info, this.Path + " benchmarked.");
            }
            catch (Exception ex)
            {
                // Only failures outside the three stage handlers reach here, such as in logging or
                // timing; they are logged without changing any status.
                Logger4Net.WriteException(ex);
            }


            // final_Status is reset and announced here as well, and Benchmark repeats this after
            // the method returns.
            this.final_Status = EStatus.None;
            this.OnPropertyChanged(() => this.final_Status);
        }
    }
}
