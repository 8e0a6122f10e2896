/*
 * Wraps one MSAuthType value with a selection flag and an index for binding, and each setter
 * raises a change notification through the base class. The authType, IsSelected and i_index
 * properties are marked JsonIgnore, so among this class's own members Newtonsoft writes only
 * auth_Type_description, which is derived from authType on each read.
 */
using Selvivik.Common;
using Selvivik.Common.Helper;
using Newtonsoft.Json;

namespace Selvivik.Entities
{
    public class BIMSAuthType : SelvivikViewModelBase
    {
        private MSAuthType _auth_Type = MSAuthType.MWSStandard;
        bool _isSelected = true;
        private string _auth_Type_description = string.Empty;
        private int _i_index;

        public BIMSAuthType() : base() { }

        /// <summary>
        /// Assigns through the properties rather than the fields, so each value raises its own
        /// change notification as it is set.
        /// </summary>
        public BIMSAuthType(MSAuthType _type, bool _checked, int index)
        {
            authType = _type;
            IsSelected = _checked;
            i_index = index;
        }

        [JsonIgnore]
        public MSAuthType authType
        {
            get { return _auth_Type; }
            set
            {
                _auth_Type = value;
                OnPropertyChanged(() => authType);
            }
        }

        [JsonIgnore]
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged(() => IsSelected);
            }
        }

        [JsonIgnore]
        public int i_index
        {
            get { return _i_index; }
            set
            {
                _i_index = value;
                OnPropertyChanged(() => i_index);
            }
        }


        public string auth_Type_description
        {
            // Recomputed on every read and cached in the field. With no setter, Newtonsoft writes
            // this value but skips it when deserializing. If the helper returns something other
            // than a string, the cast yields null.
            get
            {
                _auth_Type_description = EnumHelper.GetEnumDescription(authType) as string;
                return _auth_Type_description;
            }
        }
    }
}
