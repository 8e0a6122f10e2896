using Selvivik.Entities;

namespace Selvivik.Data
{
    public partial class TreeModelData
    {
        /// <summary>
        /// The readable names of the server's account types, looked up by account id. Made empty
        /// on first read, so a lookup finds nothing until the names are set.
        /// </summary>
        public OBIEEAccountsCollection OBIEE_ACCOUNTS
        {
            get
            {
                if (_OBIEE_ACCOUNTS == null)
                {
                    _OBIEE_ACCOUNTS = new OBIEEAccountsCollection();
                }
                return _OBIEE_ACCOUNTS;
            }
            set
            {
                _OBIEE_ACCOUNTS = value;
                OnPropertyChanged(() => OBIEE_ACCOUNTS);
            }
        }
    }
}
