/*
 * Keeps license data on a lazily created shared instance and turns the license's comma-separated
 * software-type string into a collection of typed entries. Reading BISoftwareTypes while it is
 * null builds the collection from Instance.LICENSEDATA.Soft_type, and LICENSEDATA itself is
 * created empty on first read. Because the build reads the shared Instance and then caches,
 * Soft_type must be set on Instance before BISoftwareTypes is first read.
 */
using System;

using Selvivik.Common;
using System.Xml.Serialization;

namespace Selvivik.Entities
{
    #region Class LicenseModelData

    public class LicenseModelData : SelvivikViewModelBase
    {
        #region "Constructors"
        public LicenseModelData()
        {
        }
        #endregion

        #region Singleton Code

        static readonly object sysobj = new object();
        private static LicenseModelData instance = null;
        public static LicenseModelData Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from each creating one.
                if (instance == null)
                {
                    lock (sysobj)
                    {
                        if (instance == null)
                        {
                            instance = new LicenseModelData();
                        }
                    }
                }
                return instance;
            }
        }

        #endregion
        #region "Properties"
        private BISoftwareTypeCollection _BISoftwareTypes;
        public BISoftwareTypeCollection BISoftwareTypes
        {
            get
            {
                // Built on first read and then cached; assigning null makes the next read build it
                // again.
                if (_BISoftwareTypes == null)
                    GetSoftwareTypes();

                return _BISoftwareTypes;
            }
            set
            {
                _BISoftwareTypes = value;
                OnPropertyChanged(() => BISoftwareTypes);
            }
        }
        #endregion

        #region "Methods"

        private void GetSoftwareTypes()
        {
            this._BISoftwareTypes = new BISoftwareTypeCollection();
            this._BISoftwareTypes.Clear();

            // Reads the shared singleton's license data, not this object's own LICENSEDATA, even
            // when called on a separate instance.
            var softwareTypeStr = LicenseModelData.Instance.LICENSEDATA.Soft_type;

            if (!string.IsNullOrEmpty(softwareTypeStr))
            {
                string[] strSplit1 = { "," };
                // Empty pieces are dropped, so a string of only commas yields no tokens and falls
                // through to the default entry below.
                string[] splitValues1 = softwareTypeStr.Split(strSplit1, StringSplitOptions.RemoveEmptyEntries);
                if (splitValues1 != null && splitValues1.Length > 0)
                {
                    foreach (var s in splitValues1)
                    {
                        // Each token is upper-cased and trimmed before matching, so case and
                        // surrounding spaces don't matter, and some names also accept a space or
                        // no separator in place of the underscore; unrecognized tokens are
                        // skipped, and a repeated token adds a duplicate entry.
                        if (s.ToString().ToUpper().Trim() == "OBIEE")
                            this._BISoftwareTypes.Add(new BISoftwareType(0, BISoftware.OBIEE, "OBIEE", true));

                        if (s.ToString().ToUpper().Trim() == "BUSINESS_OBJECTS" || s.ToString().ToUpper().Trim() == "BUSINESSOBJECTS")
                            this._BISoftwareTypes.Add(new BISoftwareType(1, BISoftware.BUSINESS_OBJECTS, "BusinessObjects", true));

                        if (s.ToString().ToUpper().Trim() == "COGNOS")
                            this._BISoftwareTypes.Add(new BISoftwareType(2, BISoftware.COGNOS, "Cognos", true));

                        if (s.ToString().ToUpper().Trim() == "TABLEAU")
                            this._BISoftwareTypes.Add(new BISoftwareType(3, BISoftware.TABLEAU, "Tableau", true));

                        if (s.ToString().ToUpper().Trim() == "BI_PUBLISHER" || s.ToString().ToUpper().Trim() == "BI PUBLISHER")
                            this._BISoftwareTypes.Add(new BISoftwareType(4, BISoftware.BI_PUBLISHER, "BI Publisher", true));

                        if (s.ToString().ToUpper().Trim() == "MICROSTRATEGY")
                            this._BISoftwareTypes.Add(new BISoftwareType(5, BISoftware.MICROSTRATEGY, "MicroStrategy", true));

                        if (s.ToString().ToUpper().Trim() == "POWER_BI" || s.ToString().ToUpper().Trim() == "POWER BI")
                            this._BISoftwareTypes.Add(new BISoftwareType(6, BISoftware.POWER_BI, "Power BI", true));                        
                    }
                }
                else
                {
                    // Reached only when splitting leaves nothing; a string whose tokens are all
                    // unrecognized ends with an empty collection instead.
                    this._BISoftwareTypes.Add(new BISoftwareType(0, BISoftware.OBIEE, "OBIEE", true));
                }
            }
            else
            {
                this._BISoftwareTypes.Add(new BISoftwareType(0, BISoftware.OBIEE, "OBIEE", true));
            }
        }

        #endregion

        #region "variables"

        private LicenceDetails _LICENSEDATA;

        public LicenceDetails LICENSEDATA
        {
            get
            {
                // Created empty on first read, without raising change notification.
                if (_LICENSEDATA == null)
                {
                    this._LICENSEDATA = new LicenceDetails();
                }
                return _LICENSEDATA;
            }
            set
            {
                _LICENSEDATA = value;
                OnPropertyChanged(() => LICENSEDATA);
            }
        }
        #endregion
    }

    #endregion
}
