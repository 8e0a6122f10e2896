using Selvivik.Common.Helper;
using Telerik.Windows.Controls;

namespace Selvivik.Entities
{
    /// <summary>
    /// One SDK a BusinessObjects connection may go through; Id is the number stored with the
    /// connection.
    /// </summary>
    public class BISAPSdkType : ViewModelBase
    {
        private int _id;
        private SAPSdkType _softwareType;

        public BISAPSdkType()
        {
        }

        public BISAPSdkType(int id, SAPSdkType type)
        {
            _id = id;
            _softwareType = type;
        }

        public int Id { get { return _id; } set { _id = value; OnPropertyChanged(() => Id); } }

        public SAPSdkType softwareType { get { return _softwareType; } set { _softwareType = value; OnPropertyChanged(() => softwareType); OnPropertyChanged(() => softwareType_description); } }

        public string softwareType_description
        {
            get { return EnumHelper.GetEnumDescription(softwareType) as string; }
        }
    }
}
