/*
 * Notifying view-models for validation results of report pages and visuals. POWERBI_VALIDATION
 * carries a name, a status message and a RunStatus, which the page and visual classes derived from
 * it inherit. PageValidation adds a display name and an optional order, and VisualValidation adds
 * a visual type and layout values read from a nested dictionary. UserandRoles and Roles hold a
 * user name, an e-mail address and role names as strings. Every string property here reads back
 * string.Empty in place of null, so bound views never see null text.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;



namespace Selvivik.Entities
{
    public class POWERBI_VALIDATION : SelvivikViewModelBase
    {
        private string _name;

        private string _StatusMessage;
        
        private RunStatus _Status;


        /// <summary>
        /// Null is reported as string.Empty, but the field itself stays null. Setting null
        /// therefore raises a notification and reads back as an empty string. StatusMessage and the
        /// string properties of the derived classes follow the same pattern.
        /// </summary>
        public string name
        {
            get
            {
                if (_name == null)
                {
                    return string.Empty;
                }
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged(() => name);
            }
        }

        public string StatusMessage
        {
            get
            {
                if (_StatusMessage == null)
                {
                    return string.Empty;
                }
                return _StatusMessage;
            }
            set
            {
                _StatusMessage = value;
                OnPropertyChanged(() => StatusMessage);
            }
        }

        public RunStatus Status
        {
            get { return _Status; }
            set
            {
                _Status = value;
                OnPropertyChanged(() => Status);
            }
        }


    }

    public class PageValidation : POWERBI_VALIDATION
    {

        private string _displayName;

        private int? _Order;

        /// <summary>
        /// Each value goes through its property setter, so each raises its notification. A null
        /// order stays null, and a null display name reads back as empty.
        /// </summary>
        public PageValidation(string displayname, string name, int? order)
        {
            this.DisplayName = displayname;
            this.name = name;
            this.Order = order;
        }

        public string DisplayName
        {
            get
            {
                if (_displayName == null)
                {
                    return string.Empty;
                }
                return _displayName;
            }
            set
            {
                _displayName = value;
                OnPropertyChanged(() => DisplayName);
            }
        }

        public int? Order
        {
            get { return _Order; }
            set
            {
                _Order = value;
                OnPropertyChanged(() => Order);
            }
        }


    }

    public class VisualValidation : POWERBI_VALIDATION
    {


        private string _VisualType;
        private string _x;

        private string _y;

        private string _Z;

        private string _Width;

        private string _Height;

        /// <summary>
        /// Private parameterless constructor marked for Json.NET. Json.NET creates instances
        /// through it and then fills the public properties through their setters, bypassing the
        /// dictionary constructor.
        /// </summary>
        [JsonConstructor]
        private VisualValidation()
        {

        }
        
        /// <summary>
        /// Reads name and type from the top level, and x, y, z, width and height from the nested
        /// layout dictionary, converting each with ToString. Numbers therefore become text in the
        /// current culture: a layout x of 12.5 held as a double becomes "12.5", or "12,5" under a
        /// culture with a decimal comma. A missing key, a null value, or a layout that is not an
        /// IDictionary&lt;string, object&gt; makes the constructor throw.
        /// </summary>
        public VisualValidation(IDictionary<string, object> Visualobj)
        {
            this.name = Visualobj["name"].ToString();
            this.VisualType = Visualobj["type"].ToString();


            this.x = ((IDictionary<string, object>)Visualobj["layout"])["x"].ToString();

            this.Y = ((IDictionary<string, object>)Visualobj["layout"])["y"].ToString();

            this.Z = ((IDictionary<string, object>)Visualobj["layout"])["z"].ToString();

            this.Width = ((IDictionary<string, object>)Visualobj["layout"])["width"].ToString();

            this.Height = ((IDictionary<string, object>)Visualobj["layout"])["height"].ToString();


        }




        public string VisualType
        {
            get
            {
                if (_VisualType == null)
                {
                    return string.Empty;
                }
                return _VisualType;
            }
            set
            {
                _VisualType = value;
                OnPropertyChanged(() => VisualType);
            }
        }

        public string x
        {
            get
            {
                if (_x == null)
                {
                    return string.Empty;
                }
                return _x;
            }
            set
            {
                _x = value;
                OnPropertyChanged(() => x);
            }
        }

        public string Y
        {
            get
            {
                if (_y == null)
                {
                    return string.Empty;
                }
                return _y;
            }
            set
            {
                _y = value;
                OnPropertyChanged(() => Y);
            }
        }

        public string Z
        {
            get
            {
                if (_Z == null)
                {
                    return string.Empty;
                }
                return _Z;
            }
            set
            {
                _Z = value;
                OnPropertyChanged(() => Z);
            }
        }

        public string Width
        {
            get
            {
                if (_Width == null)
                {
                    return string.Empty;
                }
                return _Width;
            }
            set
            {
                _Width = value;
                OnPropertyChanged(() => Width);
            }
        }

        public string Height
        {
            get
            {
                if (_Height == null)
                {
                    return string.Empty;
                }
                return _Height;
            }
            set
            {
                _Height = value;
                OnPropertyChanged(() => Height);
            }
        }


    }

      public class UserandRoles : SelvivikViewModelBase
    {
        private string _UserName;
        private string _Email;

        private string _Roles;

         public string UserName
        {
            // Unlike POWERBI_VALIDATION, a null or empty value is written back into the field as
            // string.Empty on the first read, with no change notification. Email and Roles work
            // the same way.
            get
                {
                if (string.IsNullOrEmpty(_UserName))
                {
                    _UserName = string.Empty;
                }
                return _UserName;
            }
            set
            {
                _UserName = value;
                OnPropertyChanged(() => UserName);
            }

        }

        public string Email
        {
            get
                {
                if (string.IsNullOrEmpty(_Email))
                {
                    _Email = string.Empty;
                }
                return _Email;
            }
            set
            {
                _Email = value;
                OnPropertyChanged(() => Email);
            }

        }

        public string Roles
        {
            get
                {
                if (string.IsNullOrEmpty(_Roles))
                {
                    _Roles = string.Empty;
                }
                return _Roles;
            }
            set
            {
                _Roles = value;
                OnPropertyChanged(() => this.Roles);
            }

        }



    }
    /// <summary>
    /// Holds one role name; a null value is replaced by string.Empty on the first read, as in
    /// UserandRoles.
    /// </summary>
    public class Roles : SelvivikViewModelBase
    {
        private string _RoleName;
        public string RoleName
        {
            get
            {
                if (string.IsNullOrEmpty(_RoleName))
                {
                    _RoleName = string.Empty;
                }
                return _RoleName;
            }
            set
            {
                _RoleName = value;
                OnPropertyChanged(() => RoleName);
            }

        }
    }
}
