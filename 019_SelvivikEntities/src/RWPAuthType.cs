/*
 * Wraps SAPAuthType values in bindable items that carry a selection flag and a position index, and
 * seeds a collection with eight of them. The collection constructor builds each item through the
 * three-argument constructor, whose property setters raise change notifications.
 * auth_Type_description is recomputed from authType through EnumHelper on every read, so it
 * follows the current enum value. authType, IsSelected and i_index are marked JsonIgnore, while
 * the description carries no such attribute.
 */
using Selvivik.Common.Helper;
using Newtonsoft.Json;
using System.Collections.ObjectModel;

 

namespace Selvivik.Entities
{
    public class BISAPAuthType : SelvivikViewModelBase
    {
        private SAPAuthType _auth_Type;
         

        [JsonIgnoreAttribute]
        public SAPAuthType authType
        {
            get { return _auth_Type; }
            set { _auth_Type = value; OnPropertyChanged(() => authType); }
        }

        private bool _isSelected = true;
        [JsonIgnoreAttribute]
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; OnPropertyChanged(() => IsSelected); }
        }

        private int _i_index;
        [JsonIgnoreAttribute]
        public int i_index
        {
            get { return _i_index; }
            set { _i_index = value; OnPropertyChanged(() => i_index); }
        }

        private string _auth_Type_description = string.Empty;

        public string auth_Type_description
        {
            get
            {
                // The field is overwritten on every get, so it never holds an old description; the
                // property has no setter and raises no change notification of its own.
                _auth_Type_description = EnumHelper.GetEnumDescription(authType);
                return _auth_Type_description;
            }
        }
        public BISAPAuthType()
        {
        }

 

        public BISAPAuthType(SAPAuthType _type, bool _checked, int index)
        {
            authType = _type;
            IsSelected = _checked;
            i_index = index;
        }
    }

 

    public class BISAPAuthTypeCollection : ObservableCollection<BISAPAuthType>
    {
        public BISAPAuthTypeCollection()
        {
            // The collection is newly built, so Clear finds nothing to remove; indexes run 0 to 7,
            // and secEnterprise, secPSE1 and secSiebel7 start selected.
            this.Clear();
            Add(new BISAPAuthType(SAPAuthType.secEnterprise, true, 0));
            Add(new BISAPAuthType(SAPAuthType.secLDAP, false, 1));
            Add(new BISAPAuthType(SAPAuthType.secOraApps, false, 2));
            Add(new BISAPAuthType(SAPAuthType.secPSE1, true, 3));
            Add(new BISAPAuthType(SAPAuthType.secpsenterprise, false, 4));
            Add(new BISAPAuthType(SAPAuthType.secSAPR3, false, 5));
            Add(new BISAPAuthType(SAPAuthType.secSiebel7, true, 6));
            Add(new BISAPAuthType(SAPAuthType.secWinAD, false, 7));
        }
    }
}
