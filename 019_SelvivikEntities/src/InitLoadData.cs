/*
 * Notifying view-model for one init-load entry, holding an id, a load type string and an
 * InitLoadDataStatus.
 */
using System;

namespace Selvivik.Entities
{
    public class InitLoadData : SelvivikViewModelBase
    {
        private int _Id;
        public int Id
        {
            get { return _Id; }
            set
            {
                _Id = value;
                OnPropertyChanged(() => Id);
            }
        }

        private string _LoadType;
        public string LoadType
        {
            get { return _LoadType; }
            set
            {
                _LoadType = value;
                OnPropertyChanged(() => LoadType);
            }
        }
        private InitLoadDataStatus _LoadStatus;
        public InitLoadDataStatus LoadStatus
        {
            get { return _LoadStatus; }
            set
            {
                _LoadStatus = value;
                OnPropertyChanged(() => LoadStatus);
            }
        }
        public InitLoadData()
        {
            
        }
        /// <summary>
        /// Sets Id and LoadType through their properties, so both raise change notifications;
        /// LoadStatus keeps its default value.
        /// </summary>
        public InitLoadData(int _i_id, String _i_loadtype)
        {
            Id = _i_id;
            LoadType = _i_loadtype;
        }
    }
}
