/*
 * Finds a report's cid in the client-state XML and fills sheets from a connection that carries
 * this model's content URL. ExtractReportcidOfColumnSelectors realigns ClientStateXML, stores the
 * result back, and scans it for matching container elements. pop_sheets hands PopulateSheets a
 * cloned connection. Both methods log exceptions and swallow them.
 */
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.IO;
using System.Linq;
using System.Xml;

namespace Selvivik.CommonControls.Model.Upgrade
{
    public partial class UpgradeCompareModel : SelvivikViewModelBase
    {
        /// <summary>
        /// Returns the cid of the last sawst:container whose itemName matches reportName, ignoring
        /// case and outer spaces. For example, itemName " Sales " matches reportName "sales". If
        /// nothing matches, or parsing throws, it returns an empty string.
        /// </summary>
        public String ExtractReportcidOfColumnSelectors(string reportName)
        {

            String cid = String.Empty;
            // The realigned XML replaces ClientStateXML, so the change outlives this call. The
            // debug log below realigns it again but does not store that result.
            this.ClientStateXML = this.ReAlignxml(this.ClientStateXML);
            Logger4Net.Write(LogLevel.Debug, "Xml while extracting report cuid from column selectors: " + Environment.NewLine);
            Logger4Net.Write(LogLevel.Debug, ReAlignxml(ClientStateXML));
            try
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.XmlResolver = null;
                settings.ProhibitDtd = false;
                settings.DtdProcessing = DtdProcessing.Parse;
                settings.MaxCharactersFromEntities = 1024;
                using (XmlReader reader = XmlReader.Create(new StringReader(this.ClientStateXML), settings))
                {

                    // MoveToContent skips non-content nodes before each test, and Read advances a
                    // single node. As a result, nested containers are visited too, and a later
                    // match overwrites an earlier cid.
                    while (!reader.EOF)
                    {
                        reader.MoveToContent();
                        if (reader.NodeType == XmlNodeType.Element && reader.Name.Trim().ToLower() == "sawst:container" && reader.HasAttributes)
                        {
                            string contentConesionName = Convert.ToString(reader.GetAttribute("itemName"));
                            string contentConesionCuid = Convert.ToString(reader.GetAttribute("cid"));
                            if (!String.IsNullOrEmpty(contentConesionName) && contentConesionName.ToLower().Trim() == reportName.ToLower().Trim())
                            {
                                cid = contentConesionCuid;
                            }
                        }
                        reader.Read();

                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return cid;
        }

        /// <summary>
        /// Populates the sheets using a copy of the connection with the Tableau content URL set
        /// </summary>
        public void pop_sheets()
        {
            try
            {
                BIModel conn = (BIModel)ConnectionOneModel.Clone();
                // The URL is set on the object that Clone returns, not on ConnectionOneModel
                // itself.
                conn.tableau_content_url = tableau_content_url;
                PopulateSheets(conn);

            }
            catch (Exception ex)
            {
                // Errors from cloning or populating are only logged, so callers get no sign that
                // the sheets were not filled.
                Logger4Net.WriteException(ex);

            }
        }




    }
}
