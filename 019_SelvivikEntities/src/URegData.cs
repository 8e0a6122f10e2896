/*
 * Holds a registration form's contact and status fields as change-notifying properties, checks the
 * contact fields in ValidateData, and packs them into a text payload in SetZohoData. Setters store
 * into a backing field, then call the base OnPropertyChanged with a lambda naming the property.
 * ValidateData rebuilds ValidationMessage from looked-up message codes and returns true only when
 * nothing was added. SetZohoData reads a token from the shared config, escapes each contact value
 * through EscapeLeadValue into a fixed XML record, and stores the result in ZOHODATA.
 */
using System;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Text;
using System.Security;
using Selvivik.Common;

namespace Selvivik.Entities
{
    public class URegData : SelvivikViewModelBase
    {
        /// <summary>
        /// Most backing fields are public, so writing them directly skips OnPropertyChanged; the
        /// string fields start as empty strings, not null.
        /// </summary>
        public string _RegDataVisibility = string.Empty;
        public string _Tag = string.Empty;
        public string _KeyFileVisibility = string.Empty;

        public string _FNAME = string.Empty;
        public string _LNAME = string.Empty;
        public string _CNAME = string.Empty;
        public string _EMAIL = string.Empty;

        public bool _LI_Status;

        public string _FileName = string.Empty;


        /// <summary>
        /// These two start as null until assigned.
        /// </summary>
        public byte[] _URDATA;
        public string _URDATASTRING;

        public string _CONTACTNUMBER = string.Empty;

        /// <summary>
        /// Private, unlike most backing fields, so outside code changes it only through
        /// TrialRemaining, which always notifies.
        /// </summary>
        int _TrialRemaining;

        public DateTime _UpdateDate;

        public DateTime _CreatedDate;

        private string _ZohoData = string.Empty;

        /// <summary>
        /// Each setter here stores then notifies with no equality check, so assigning an unchanged
        /// value still raises a notification.
        /// </summary>
        public string RegDataVisibility
        {
            get
            {
                return _RegDataVisibility;
            }
            set
            {
                _RegDataVisibility = value;
                OnPropertyChanged(() => this.RegDataVisibility);
            }
        }

        public string Tag
        {
            get
            {
                return _Tag;
            }
            set
            {
                _Tag = value;
                OnPropertyChanged(() => this.Tag);
            }
        }

        public bool LI_Status
        {
            get
            {
                return _LI_Status;
            }
            set
            {
                _LI_Status = value;
                OnPropertyChanged(() => this.LI_Status);
            }
        }

        public string KeyFileVisibility
        {
            get
            {
                return _KeyFileVisibility;
            }
            set
            {
                _KeyFileVisibility = value;
                OnPropertyChanged(() => this.KeyFileVisibility);
            }
        }


        public string FIRSTNAME
        {
            get
            {
                return _FNAME;
            }
            set
            {
                _FNAME = value;
                OnPropertyChanged(() => this.FIRSTNAME);
            }
        }


        public string LASTNAME
        {
            get
            {
                return _LNAME;
            }
            set
            {
                _LNAME = value;
                OnPropertyChanged(() => this.LASTNAME);
            }
        }


        public string COMPANYNAME
        {
            get
            {
                return _CNAME;
            }
            set
            {
                _CNAME = value;
                OnPropertyChanged(() => this.COMPANYNAME);
            }
        }


        public string EMAIL
        {
            get
            {
                return _EMAIL;
            }
            set
            {
                _EMAIL = value;
                OnPropertyChanged(() => this.EMAIL);
            }
        }


        public byte[] URDATA
        {
            get
            {
                return _URDATA;
            }
            set
            {
                _URDATA = value;
                OnPropertyChanged(() => this.URDATA);
            }
        }

        public string URDATASTRING
        {
            get
            {
                return _URDATASTRING;
            }
            set
            {
                _URDATASTRING = value;
                OnPropertyChanged(() => this.URDATASTRING);
            }
        }

        public string FILENAME
        {
            get
            {
                return _FileName;
            }
            set
            {
                _FileName = value;
                OnPropertyChanged(() => this.FILENAME);
            }
        }


        public int TrialRemaining
        {
            get
            {
                return _TrialRemaining;
            }
            set
            {
                _TrialRemaining = value;
                OnPropertyChanged(() => this.TrialRemaining);
            }
        }

        public string CONTACTNUMBER
        {
            get
            {
                return _CONTACTNUMBER;
            }
            set
            {
                _CONTACTNUMBER = value;
                OnPropertyChanged(() => this.CONTACTNUMBER);
            }
        }

        public DateTime UPDATEDATE
        {
            get
            {
                return _UpdateDate;
            }
            set
            {
                _UpdateDate = value;
                OnPropertyChanged(() => this.UPDATEDATE);
            }
        }

        public DateTime CREATEDDATE
        {
            get
            {
                return _CreatedDate;
            }
            set
            {
                _CreatedDate = value;
                OnPropertyChanged(() => this.CREATEDDATE);
            }
        }

        public string ZOHODATA
        {
            get
            {
                return _ZohoData;
            }
            set
            {
                _ZohoData = value;
                OnPropertyChanged(() => this.ZOHODATA);
            }
        }

        /// <summary>
        /// ValidationMessage raises no change notification, unlike the other properties; its getter
        /// replaces null with an empty string, so it never returns null.
        /// </summary>
        private string _validationMessage;
        public string ValidationMessage
        {
            get
            {
                if (string.IsNullOrEmpty(_validationMessage))
                {
                    _validationMessage = string.Empty;
                }
                return _validationMessage;
            }
            set
            {
                _validationMessage = value;
            }
        }

        /// <summary>
        /// Checks first name, last name, company, email and contact number in that order, appending
        /// one message per failure so all problems are listed; email and number get a format check
        /// only when non-empty, so each adds at most one message.
        /// </summary>
        public bool ValidateData()
        {
            bool validateStatus = false;
            ValidationMessage = string.Empty;

            if (string.IsNullOrEmpty(this.FIRSTNAME))
            {
                // Only this message has no newline prefix; later ones start with "\n", so if first
                // name passes but another check fails, the text begins with a newline.
                ValidationMessage += GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV066").ToString();
            }
            if (string.IsNullOrEmpty(this.LASTNAME))
            {
                ValidationMessage += "\n" + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV068").ToString();
            }
            if (string.IsNullOrEmpty(this.COMPANYNAME))
            {
                ValidationMessage += "\n" + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV070").ToString();
            }

            // The empty test uses the untrimmed value, so a whitespace-only email skips this
            // branch and fails the format check instead.
            if (string.IsNullOrEmpty(this.EMAIL))
            {
                ValidationMessage += "\n" + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV072").ToString();
            }
            else
            {
                if (!Regex.IsMatch(this.EMAIL.Trim(), @"^[a-zA-Z][\w\.-]*[a-zA-Z0-9]@[a-zA-Z0-9][\w\.-]*[a-zA-Z0-9]\.[a-zA-Z][a-zA-Z\.]*[a-zA-Z]$"))
                {
                    ValidationMessage += "\n" + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV073").ToString();
                }
            }

            if (string.IsNullOrEmpty(this.CONTACTNUMBER))
            {
                ValidationMessage += "\n" + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV074").ToString();
            }
            else
            {
                // Optional single leading plus, then one or more digits or hyphens, checked on the
                // trimmed value: "+44-1234" passes, "555 1234" fails on the space.
                if (!Regex.IsMatch(this.CONTACTNUMBER.Trim(), @"^\+?[0-9-]+$"))
                {
                    ValidationMessage += "\n" + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV075").ToString();
                }
            }
            if (string.IsNullOrEmpty(ValidationMessage))
            {
                validateStatus = true;
            }

            return validateStatus;
        }

        /// <summary>
        /// Does not call ValidateData; it encodes whatever the properties hold at call time, with
        /// null values treated as empty.
        /// </summary>
        public void SetZohoData()
        {
            StringBuilder xmlData = new StringBuilder("");
            string authToken = string.Empty;
            authToken = ConfigSharedData.Instance.ConfigSettings["ZohoAuthToken"];
            // The token from config is inserted as read; AppendLine ends every piece, including
            // this header, with Environment.NewLine.
            xmlData.AppendLine("scope=crmapi&newFormat=1&authtoken=" + authToken + "&xmlData=");
            xmlData.AppendLine("<Leads>");
            xmlData.AppendLine("<row no=\"1\">");
            // Only the five user values go through EscapeLeadValue; the tags and fixed field
            // values are written literally.
            xmlData.AppendLine("<FL val=\"First Name\">" + EscapeLeadValue(FIRSTNAME) + "</FL>");
            xmlData.AppendLine("<FL val=\"Last Name\">" + EscapeLeadValue(LASTNAME) + "</FL>");
            xmlData.AppendLine("<FL val=\"Company\">" + EscapeLeadValue(COMPANYNAME) + "</FL>");
            xmlData.AppendLine("<FL val=\"Email\">" + EscapeLeadValue(EMAIL) + "</FL>");
            xmlData.AppendLine("<FL val=\"Phone\">" + EscapeLeadValue(CONTACTNUMBER) + "</FL>");
            xmlData.AppendLine("<FL val=\"Title\">BI Validator</FL>");
            xmlData.AppendLine("<FL val=\"Email Opt Out\">false</FL>");
            xmlData.AppendLine("<FL val=\"Lead Source\">BI Validator</FL>");
            xmlData.AppendLine("</row>");
            xmlData.AppendLine("</Leads>");
            ZOHODATA = xmlData.ToString();
        }

        /// <summary>
        /// XML-escapes first, then percent-encodes, so URL decoding yields XML-safe text: "A&amp;B"
        /// becomes "A&amp;amp;B", then "A%26amp%3BB". Null becomes an empty string, which stays
        /// empty.
        /// </summary>
        private static string EscapeLeadValue(string value)
        {
            return Uri.EscapeDataString(SecurityElement.Escape(value ?? string.Empty));
        }


    }
}
