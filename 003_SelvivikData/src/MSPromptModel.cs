/*
 * Holds the string fields of a prompt record as a bindable view model. Each getter turns a null or
 * empty backing value into string.Empty and stores it, so readers never get null. Each setter
 * stores the value as given, null included, and raises a change notification through the base
 * class's OnPropertyChanged. A null written by a setter is therefore replaced on the next read.
 * That replacement raises no notification.
 */
using Selvivik.Entities;
using System;

namespace Selvivik.Data
{
    /// <summary>
    /// XmlInclude names this type so an XmlSerializer working through a base-type reference still
    /// recognises instances of it.
    /// </summary>
    [Serializable, System.Xml.Serialization.XmlInclude(typeof(MSPromptModel))]
    public class MSPromptModel : SelvivikViewModelBase
    {
        #region Public Variables
        private String _id = null;

        public String Id
        {
            get
            {
                // Null and empty are both replaced, so later reads return the stored empty string
                // directly.
                if (string.IsNullOrEmpty(_id))
                {
                    _id = string.Empty;
                }
                return _id;

            }
            set
            {
                this._id = value;
                // The lambda identifies the property for the base class's notification without a
                // hard-coded name string, so a rename keeps the two in step.
                OnPropertyChanged(() => Id);
            }
        }

        private String _Prompt_Label = null;

        public String Prompt_Label
        {
            get
            {
                if (string.IsNullOrEmpty(_Prompt_Label))
                {
                    _Prompt_Label = string.Empty;
                }
                return _Prompt_Label;

            }
            set
            {
                this._Prompt_Label = value;
                OnPropertyChanged(() => Prompt_Label);
            }
        }



        private String _Prompt_PT = null;
        public String Prompt_PT
        {
            get
            {
                if (string.IsNullOrEmpty(_Prompt_PT))
                {
                    _Prompt_PT = string.Empty;
                }
                return _Prompt_PT;

            }
            set
            {
                this._Prompt_PT = value;
                OnPropertyChanged(() => Prompt_PT);
            }
        }

        private String _Prompt_PIN = null;
        public String Prompt_PIN
        {
            get
            {
                if (string.IsNullOrEmpty(_Prompt_PIN))
                {
                    _Prompt_PIN = string.Empty;
                }
                return _Prompt_PIN;

            }
            set
            {
                this._Prompt_PIN = value;
                OnPropertyChanged(() => Prompt_PIN);
            }
        }

        private String _Prompt_TP = null;


        public String Prompt_TP
        {
            get
            {
                if (string.IsNullOrEmpty(_Prompt_TP))
                {
                    _Prompt_TP = string.Empty;
                }
                return _Prompt_TP;

            }
            set
            {
                this._Prompt_TP = value;
                OnPropertyChanged(() => Prompt_TP);
            }
        }

        private String _Prompt_PA_XML = null;

        public String Prompt_PA_XML
        {
            get
            {
                // Stored and returned as plain text; nothing here parses or checks the XML.
                if (string.IsNullOrEmpty(_Prompt_PA_XML))
                {
                    _Prompt_PA_XML = string.Empty;
                }
                return _Prompt_PA_XML;

            }
            set
            {
                this._Prompt_PA_XML = value;
                OnPropertyChanged(() => Prompt_PA_XML);
            }
        }

        private String _Prompt_ANS_XML = null;
        public String Prompt_ANS_XML
        {
            get
            {
                if (string.IsNullOrEmpty(_Prompt_ANS_XML))
                {
                    _Prompt_ANS_XML = string.Empty;
                }
                return _Prompt_ANS_XML;

            }
            set
            {
                this._Prompt_ANS_XML = value;
                OnPropertyChanged(() => Prompt_ANS_XML);
            }
        }

        #endregion
    }
}
