/*
 * A view model for one Tableau BI entry, bound to the UI through the Telerik ViewModelBase change
 * notifications. The static CreateBiObject builds it from a BIModel. GetActualName derives a
 * display name from Path. Clone copies most fields into a new instance. The string getters turn
 * null into an empty string and store it, so reads never yield null. Only Name, Path and Icon
 * raise change notifications when set.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.Entities;
using Selvivik.Common.Logging;
using System;

namespace Selvivik.CommonControls.Model
{
    public class TableauObject : Telerik.Windows.Controls.ViewModelBase, IBIObject
    {
        private string _id;
        private string _name;
        private string _path;
        private string _restApiPath;
        private byte[] _icon;
        private BIModelType _type;
        /// <summary>
        /// Starts empty, but the setter does no normalising, so Tag can still become null.
        /// </summary>
        private string _tag = string.Empty;
        /// <summary>
        /// The setter raises no notification, so a bound view does not refresh when Id changes.
        /// </summary>
        public string Id 
        {
            get
            {
                if (string.IsNullOrEmpty(_id))
                {
                    _id = string.Empty;
                }
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public string Name { get
            {
                if (string.IsNullOrEmpty(_name))
                {
                    _name = string.Empty;
                }
                return _name;
            }
            set 
            {
                _name = value;
                // The lambda names the property for the notification, so bindings on Name refresh.
                this.OnPropertyChanged(() => this.Name);
            }
        }
        
        public string Path
        {
            get
            {
                if (string.IsNullOrEmpty(_path))
                {
                    _path = string.Empty;
                }
                return _path;
            }
            set
            {
                _path = value;
                this.OnPropertyChanged(() => this.Path);
            }
        }

        public string RestApiPath
        {
            get
            {
                if (string.IsNullOrEmpty(_restApiPath))
                {
                    _restApiPath = string.Empty;
                }
                return _restApiPath;
            }
            set
            {
                _restApiPath = value;
            }
        }

        /// <summary>
        /// Unlike the string properties, the Icon getter leaves null as it is.
        /// </summary>
        public byte[] Icon
        {
            get { return _icon; }
            set 
            {  
                _icon = value;
                this.OnPropertyChanged(() => this.Icon);
            }
        }

        public BIModelType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public string UserId { get; set; }

        public string ProjectId { get; set; }

        public string SiteId { get; set; }

        public string WorkBookId { get; set; }

        public string ViewId { get; set; }

        public string WorksheetId { get; set; }

        public string Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }
        /// <summary>
        /// Splits Path on "/sheets/" and returns the segment after the first marker. For example,
        /// "Finance/sheets/Sales" splits into "Finance" and "Sales", so the result is "Sales".
        /// Without the marker the split yields one part and Name is returned. With two markers,
        /// only the text between them is returned.
        /// </summary>
        public string GetActualName()
        {
            string actualName = Name;
            try
            {
                // Path never returns null, so this branch catches an empty path. It logs the case
                // and falls back to Name.
                if (string.IsNullOrEmpty(Path))
                {
                    Logger4Net.Write(LogLevel.Error, "Path attribute is null.");
                    return actualName;
                }
                string[] splitedNames = Path.Split(new string[] { "/sheets/" }, StringSplitOptions.None);
                if (splitedNames.Length >= 2)
                {
                    actualName = splitedNames[1];
                }
            }
            catch (Exception)
            {
            }
            return actualName;
        }
        
        /// <summary>
        /// Returns null for any model type other than Tableau, so callers must check the result. A
        /// null biModel throws when ModelType is read.
        /// </summary>
        public static TableauObject CreateBiObject(BIModel biModel)
        {
            TableauObject returnVal = null;

            // TabObject if model type is Tableau
            if (biModel.ModelType == BIModelType.Tableau)
            {
                returnVal = new TableauObject();
                returnVal.Name = biModel.Name;
                returnVal.Type = biModel.ModelType;
                // The content URL becomes Path, which GetActualName later splits to find the sheet
                // name.
                returnVal.Path = biModel.tableau_content_url;
                returnVal.RestApiPath = biModel.SAP_Rest_Url;
                returnVal.ViewId = biModel.View_id;
                returnVal.SiteId = biModel.SiteId;
                returnVal.WorkBookId = biModel.Workbook_id;
                returnVal.UserId = biModel.Tab_UserId;
                returnVal.ProjectId = biModel.Project_Id;
                returnVal.WorksheetId = biModel.Worksheet_Id;
            }
            return returnVal;
        }

        /// <summary>
        /// Icon, Id and Tag are not copied, so the clone keeps their defaults: null
        /// for Icon, empty strings for Id and Tag.
        /// </summary>
        public IBIObject Clone()
        {
            // The values are read through the getters, so a null Name, Path or RestApiPath arrives
            // in the clone as an empty string.
            return new TableauObject
            {
                Name = this.Name,
                Type = this.Type,
                Path = this.Path,
                RestApiPath = this.RestApiPath,
                ViewId = this.ViewId,
                SiteId = this.SiteId,
                WorkBookId = this.WorkBookId,
                UserId = this.UserId,
                ProjectId = this.ProjectId,
                WorksheetId = this.WorksheetId
            };
        }
    }
}
