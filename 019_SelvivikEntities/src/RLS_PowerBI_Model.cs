using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace Selvivik.Entities
{
    /// <summary>
    /// A Power BI row-level security model: its roles and the users given them. Roles_List and
    /// Users_List are the two lists as the repository stores them (UTF-8 JSON).
    /// </summary>
    public class RLS_PowerBI_Model
    {
        private ObservableCollection<UserandRoles> _usersList;
        private ObservableCollection<Roles> _roles;

        public int Id { get; set; }

        public string ModelName { get; set; }

        public string Description { get; set; }

        public string TableName { get; set; }

        public string Report_Name { get; set; }

        public string Partition { get; set; }

        public string Created_By { get; set; }

        public DateTime CREATED_DATE { get; set; }

        public string Updated_By { get; set; }

        public DateTime UPDATED_DATE { get; set; }

        public byte[] Roles_List { get; set; }

        public byte[] Users_List { get; set; }

        /// <summary>The users, read from Users_List the first time when the model was stored.</summary>
        public ObservableCollection<UserandRoles> UsersList
        {
            get { return _usersList ?? (_usersList = Read<UserandRoles>(Users_List)); }
            set { _usersList = value; }
        }

        /// <summary>The roles, read from Roles_List the first time when the model was stored.</summary>
        public ObservableCollection<Roles> Roles
        {
            get { return _roles ?? (_roles = Read<Roles>(Roles_List)); }
            set { _roles = value; }
        }

        /// <summary>
        /// The users' names, comma separated; empty when no user is given.
        /// </summary>
        private static ObservableCollection<T> Read<T>(byte[] json)
        {
            return (json == null || json.Length == 0 ? null : JsonConvert.DeserializeObject<ObservableCollection<T>>(Encoding.UTF8.GetString(json))) ?? new ObservableCollection<T>();
        }

        public string UserListString
        {
            get { return string.Join(",", UsersList.Where(u => u != null && !string.IsNullOrEmpty(u.UserName)).Select(u => u.UserName)); }
        }
    }
}
