/*
 * Holds the options for a security run and saves or restores them as one pipe-separated string.
 * Unset numeric options fall back to configuration values. The choice of BI connection comes from
 * the first root of the shared TreeModelData tree and is filtered to four BI software types.
 * Choosing a BIModel copies its name and user into Connection_Name and User_Name. ToString writes
 * the fields in a fixed order, and LoadSettings reads them back in that same order and looks the
 * model up again by id. Properties marked JsonIgnore are left out of Newtonsoft JSON output.
 */
using System;
using System.Linq;
using System.Security;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Common.Logging;
using Newtonsoft.Json;

namespace Selvivik.CommonControls.Model.Security
{
    public class SecuritySettings : SelvivikViewModelBase
    {
        #region Private Values

        /// <summary>
        /// The default of 1 means the configuration fallback in the getter is used only after a
        /// value below 1 has been assigned.
        /// </summary>
        private int _parallelAccounts = 1;
        /// <summary>
        /// The default of 0 makes the first read of TimeOut consult the configuration.
        /// </summary>
        private int _timeOut;
        private bool _NotifyEmail = true;
        private BIModel _PreSelectedModel;
        private string _connection_name;
        private string _user_name;
        private BIModel _bIModel;

        #endregion Private Values

        #region Proprties

        public int ParallelAccounts
        {
            get
            {

                // TryParse writes directly into the field. With config "4" the field becomes 4.
                // With "abc" it becomes 0, so 0 is returned and the next read tries the
                // configuration again. The catch sets 1 only when reading the setting throws.
                if (_parallelAccounts < 1)
                {
                    try
                    {
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["ParallelExecutioinCount"].ToString(),
                            out _parallelAccounts);
                    }
                    catch { _parallelAccounts = 1; }
                }
                return _parallelAccounts;
            }
            set
            {
                _parallelAccounts = value;
                OnPropertyChanged(() => ParallelAccounts);
            }
        }

        public int TimeOut
        {
            get
            {
                // Works like ParallelAccounts. A failed parse leaves 0 and retries on the next
                // read, while an exception while reading the setting sets 360.
                if(_timeOut < 1)
                {
                    try
                    {
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out _timeOut);
                    }
                    catch { _timeOut = 360; }
                }
                return _timeOut;
            }
            set {
                _timeOut = value;
                OnPropertyChanged(() => TimeOut);
            }
        }

        public bool NotifyEmail
        {
            get { return _NotifyEmail; }
            set
            {
                _NotifyEmail = value;
                OnPropertyChanged(() => NotifyEmail);
            }
        }

        [JsonIgnore]
        public BIModelCollection BICollection
        {
            // The collection is built fresh on every read and is never cached. With an empty tree,
            // the result is an empty collection.
            get
            {
                var tempCollection = new BIModelCollection();

                if (TreeModelData.Instance.Collection.Count > 0)
                {
                    var tempList = TreeModelData.Instance.Collection
                        .FirstOrDefault().Children.Where(c => c.BI_Type.softwareType.Equals(BISoftware.BUSINESS_OBJECTS) || c.BI_Type.softwareType.Equals(BISoftware.POWER_BI) || c.BI_Type.softwareType.Equals(BISoftware.TABLEAU) || c.BI_Type.softwareType.Equals(BISoftware.QlikView))
                        .ToList();

                    if (tempList != null) tempCollection = new BIModelCollection(tempList);

                    return tempCollection;
                }
                else { return new BIModelCollection(); }
            }
        }

        [JsonIgnore]
        public BIModel PreSelectedModel { get { return _PreSelectedModel; } set { _PreSelectedModel = value; } }

        public string Connection_Name {
            get {
                if (string.IsNullOrEmpty(this._connection_name))
                {
                    this._connection_name = string.Empty;
                }
                // Trimmed on read, so "  conn " is returned as "conn" while the stored field keeps
                // its spaces.
                return this._connection_name.Trim();
            }
            set {
                this._connection_name = value;
            OnPropertyChanged(() => Connection_Name);
            }
        }

        public string User_Name
        {
            get { if (string.IsNullOrEmpty(this._user_name)) { this._user_name = string.Empty; } return this._user_name.Trim(); }
            set { this._user_name = value; OnPropertyChanged(() => User_Name); }
        }
        
        [JsonIgnore]
        public BIModel BIModel
        {
            // If nothing has been chosen, the first entry of BICollection is picked lazily. With
            // no entries, this returns null.
            get
            {
                if (_bIModel == null && BICollection.Count > 0)
                {
                    _bIModel = BICollection.FirstOrDefault();
                }
                return _bIModel;
            }
            set
            {
                _bIModel = value;
                // A null value clears the selection but leaves Connection_Name and User_Name as
                // they were.
                if (value != null)
                {
                    Connection_Name = value.Name;
                    User_Name = value.ActualUserName;
                }
                OnPropertyChanged(() => BIModel);
            }
        }

        #endregion

        public override string ToString()
        {
            // Produces "parallel|timeout|notify|modelId|user", for example "2|360|True|7|ADMIN".
            // LoadSettings reads the fields back in this order. Reading BIModel here can trigger
            // its lazy selection of the first entry.
            return ParallelAccounts + "|" + TimeOut + "|" + NotifyEmail + "|" + BIModel.Id + "|" + User_Name;
        }

        /// <summary>
        /// Restores values written by ToString. Fields 0 to 2 are assigned before the model is
        /// resolved, so if a later step throws, for example with fewer than five fields or an
        /// unknown id, those values stay set. The exception is logged and not rethrown.
        /// </summary>
        public void LoadSettings(string settings)
        {
            try
            {
                if (!string.IsNullOrEmpty(settings))
                {
                    string[] values = settings.Split('|');
                    ParallelAccounts = Convert.ToInt32(values[0]);
                    TimeOut = Convert.ToInt32(values[1]);
                    NotifyEmail = Convert.ToBoolean(values[2].ToString());
                    // Searches BICollection, which is rebuilt from the tree on each access, for
                    // the model whose Id equals field 3.
                    BIModel tempModel= this.BICollection.Where(c => c.Id == Convert.ToInt32(values[3].ToString())).FirstOrDefault();
                    BIModelCollection temCollection = Data.TreeModelData.Instance.GetUserCollection(tempModel.Mapping);
                    if (tempModel != null)
                    {
                        string Name = values[4].ToString();
                        // With a user name in field 4, the matching entry is chosen by a
                        // case-insensitive comparison, so "admin" matches "ADMIN". With an empty
                        // field, the entry whose user matches the model's own ActualUserName is
                        // chosen.
                        if (!string.IsNullOrEmpty(Name))
                            BIModel = temCollection.Where(r => r.ActualUserName.ToUpper() == Name.ToUpper()).FirstOrDefault();
                        else
                            BIModel = temCollection.Where(r => r.ActualUserName == tempModel.ActualUserName).FirstOrDefault();
                    }
                    else
                        BIModel = temCollection.Where(r => r.ActualUserName == tempModel.ActualUserName).FirstOrDefault();
                    User_Name = BIModel.ActualUserName;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
