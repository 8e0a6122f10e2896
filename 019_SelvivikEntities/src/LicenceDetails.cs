/*
 * Holds a licence for binding: the raw file bytes, the registration data and the licence fields as
 * text, and each setter raises a change notification. Each string getter replaces null with
 * string.Empty, so readers always get text. BISoftwareTypes creates a default list of seven BI
 * products the first time it is read. Clone makes a separate copy by sending the object through
 * XmlHelper serialization and back. If that fails, it logs the error and returns a fresh, empty
 * instance, so callers never receive null.
 */
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using System;

namespace Selvivik.Entities
{
    public class LicenceDetails : SelvivikViewModelBase
    {
        /// <summary>
        /// Stored and returned as the same array reference, so editing the array's contents raises
        /// no notification; only assigning a new array does.
        /// </summary>
        private byte[] _fileData;
        private URegData _RegisteredData;
        private string _CompanyName;
        private string _ContactEmail;
        private string _LicenseType;
        private string _LicenseStartDate;
        private string _LicenseEndDate;
        private string _NoOfUsers;
        private string _noOfRepUsers;
        private string _soft_type;
        /// <summary>
        /// Stays null until BISoftwareTypes is first read or assigned.
        /// </summary>
        private BISoftwareTypeCollection _BISoftwareTypes;

        public LicenceDetails() : base() { }


        public byte[] FileData
        {
            get
            {
                return _fileData;
            }
            set
            {
                _fileData = value;
                OnPropertyChanged(() => FileData);
            }
        }

        public URegData RegisteredData
        {
            get { return _RegisteredData; }
            set
            {
                _RegisteredData = value;
                OnPropertyChanged(() => RegisteredData);
            }
        }

        public string CompanyName
        {
            get
            {
                // A null or empty backing value is replaced by string.Empty and stored, so the
                // getter never returns null. Setting null still stores null and notifies, but the
                // next read yields string.Empty. Every string property below uses the same guard.
                if (string.IsNullOrEmpty(_CompanyName))
                {
                    _CompanyName = string.Empty;
                }
                return _CompanyName;
            }
            set
            {
                // OnPropertyChanged is called on every assignment; there is no equality check
                // here.
                _CompanyName = value;
                OnPropertyChanged(() => CompanyName);
            }
        }

        public string ContactEmail
        {
            get
            {
                if (string.IsNullOrEmpty(_ContactEmail))
                {
                    _ContactEmail = string.Empty;
                }
                return _ContactEmail;
            }
            set
            {
                _ContactEmail = value;
                OnPropertyChanged(() => ContactEmail);
            }
        }

        public string LicenseType
        {
            get
            {
                if (string.IsNullOrEmpty(_LicenseType))
                {
                    _LicenseType = string.Empty;
                }
                return _LicenseType;
            }
            set
            {
                _LicenseType = value;
                OnPropertyChanged(() => LicenseType);
            }
        }

        public string LicenseStartDate
        {
            get
            {
                if (string.IsNullOrEmpty(_LicenseStartDate))
                {
                    _LicenseStartDate = string.Empty;
                }
                return _LicenseStartDate;
            }
            set
            {
                _LicenseStartDate = value;
                OnPropertyChanged(() => LicenseStartDate);
            }
        }

        public string LicenseEndDate
        {
            get
            {
                if (string.IsNullOrEmpty(_LicenseEndDate))
                {
                    _LicenseEndDate = string.Empty;
                }
                return _LicenseEndDate;
            }
            set
            {
                _LicenseEndDate = value;
                OnPropertyChanged(() => LicenseEndDate);
            }
        }

        public string NoOfUsers
        {
            get
            {
                if (string.IsNullOrEmpty(_NoOfUsers))
                {
                    _NoOfUsers = string.Empty;
                }
                return _NoOfUsers;
            }
            set
            {
                _NoOfUsers = value;
                OnPropertyChanged(() => NoOfUsers);
            }
        }

        public string NoOfRepUsers
        {
            get
            {
                if (string.IsNullOrEmpty(_noOfRepUsers))
                {
                    _noOfRepUsers = string.Empty;
                }
                return _noOfRepUsers;
            }
            set
            {
                _noOfRepUsers = value;
                OnPropertyChanged(() => NoOfRepUsers);
            }
        }

        public string Soft_type
        {
            get
            {
                if (string.IsNullOrEmpty(_soft_type))
                {
                    _soft_type = string.Empty;
                }
                return _soft_type;
            }

            set
            {
                _soft_type = value;
                OnPropertyChanged(() => Soft_type);
            }
        }

        public BISoftwareTypeCollection BISoftwareTypes
        {
            get
            {
                // The default list is built only while the field is null. Building it raises no
                // change notification; only the setter does.
                if (_BISoftwareTypes == null)
                {
                    _BISoftwareTypes = new BISoftwareTypeCollection();
                    _BISoftwareTypes.Clear();
                    // The first argument runs from 0 to 6 and matches each entry's position. Only
                    // the OBIEE entry passes true as the last argument.
                    _BISoftwareTypes.Add(new BISoftwareType(0, BISoftware.OBIEE, "OBIEE", true));
                    _BISoftwareTypes.Add(new BISoftwareType(1, BISoftware.BUSINESS_OBJECTS, "BusinessObjects", false));
                    _BISoftwareTypes.Add(new BISoftwareType(2, BISoftware.COGNOS, "Cognos", false));
                    _BISoftwareTypes.Add(new BISoftwareType(3, BISoftware.TABLEAU, "Tableau", false));
                    _BISoftwareTypes.Add(new BISoftwareType(4, BISoftware.BI_PUBLISHER, "BI Publisher", false));
                    _BISoftwareTypes.Add(new BISoftwareType(5, BISoftware.MICROSTRATEGY, "MicroStrategy", false));
                    _BISoftwareTypes.Add(new BISoftwareType(6, BISoftware.POWER_BI, "Power BI", false));
                }
                return _BISoftwareTypes;
            }
            set
            {
                // Assigning null here makes the next read rebuild the seven default entries.
                _BISoftwareTypes = value;
                OnPropertyChanged(() => BISoftwareTypes);
            }
        }


        /// <summary>
        /// Returns object, so callers must cast to LicenceDetails. The result is built from the XML
        /// text, not from this instance.
        /// </summary>
        public object Clone()
        {
            try
            {
                string xml = XmlHelper.Serialize(this);
                LicenceDetails m = XmlHelper.Deserialize<LicenceDetails>(xml);
                return m;
            }
            catch (Exception ex)
            {
                // Any serialization or deserialization exception is logged and swallowed; the
                // caller then receives the empty instance below instead of a copy.
                Logger4Net.WriteException(ex);
            }
            return new LicenceDetails();
        }
    }
}
