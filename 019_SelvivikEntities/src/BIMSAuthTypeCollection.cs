/*
 * Builds a fixed, ordered list of nine authentication types as soon as it is constructed, with the
 * first entry preselected.
 */
using Selvivik.Common.Helper;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Selvivik.Entities
{
    public class BIMSAuthTypeCollection : ObservableCollection<BIMSAuthType>
    {
        public BIMSAuthTypeCollection() : base()
        {
            this.Clear();
            // Each entry's index equals its position, 0 to 8, and only MWSStandard starts
            // selected; for example, this[3] is MWSAnonymous with IsSelected false.
            this.Add(new BIMSAuthType(MSAuthType.MWSStandard, true, 0));
            this.Add(new BIMSAuthType(MSAuthType.MWSNTCredential, false, 1));
            this.Add(new BIMSAuthType(MSAuthType.MWSPassThru, false, 2));
            this.Add(new BIMSAuthType(MSAuthType.MWSAnonymous, false, 3));
            this.Add(new BIMSAuthType(MSAuthType.MWSLDAP, false, 4));
            this.Add(new BIMSAuthType(MSAuthType.MWSWarehousePassthru, false, 5));
            this.Add(new BIMSAuthType(MSAuthType.MWSSimpleSecurityPlugIn_MWSAuthTrusted, false, 6));
            this.Add(new BIMSAuthType(MSAuthType.MWSIntegrated, false, 7));
            this.Add(new BIMSAuthType(MSAuthType.MWSNone, false, 8));
        }
    }
}
