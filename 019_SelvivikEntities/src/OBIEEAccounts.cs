/*
 * Holds one account read from a server as a bindable model, plus an observable list of such
 * accounts. The class is exported through MEF under its own type. The constructors map a type name
 * onto OBIEEAccountType and store the name, description, CUID and id. Every string property stores
 * what it is given but returns a trimmed, never-null value, and every setter raises a
 * property-change notification. OBIEEAccountsCollection only adds construction and bulk-append
 * helpers on top of ObservableCollection.
 */
using Selvivik.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Selvivik.Entities
{
	[Export(typeof(OBIEEAccounts))]
	public class OBIEEAccounts : SelvivikViewModelBase
	{
		private bool _is_selected;

		private string _name;

		private string _acc_role;
		private string _acc_created_at;
		private string _acc_updated_at;

		private string _description;

		public bool Is_selected
		{

			get
			{
				return _is_selected;
			}

			set
			{
				_is_selected = value;
				OnPropertyChanged(() => Is_selected);
			}


		}
		#region Properties
		/// <summary>
		/// Leaves every field unset: the string getters then return an empty string, and
		/// Account_Type keeps the enum's default value.
		/// </summary>
		public OBIEEAccounts() { }
		/// <summary>
		/// An account of a server that gives no CUID or id (OBIEE's own users, groups and roles).
		/// </summary>
		public OBIEEAccounts(string acc_name, string acc_desc, string acc_type) : this(acc_name, acc_desc, acc_type, null, null) { }
		/// <summary>
		/// acc_type is compared case-insensitively against the enum names, and any text that
		/// matches none of them falls back to Users. For example, "roles" gives Roles and "Admin"
		/// gives Users. A null acc_type throws NullReferenceException at ToUpper. Account_Role and
		/// the two date strings are not set here.
		/// </summary>
		public OBIEEAccounts(string acc_name, string acc_desc, string acc_type, string acc_Cuid, string acc_id)
		{
			OBIEEAccountType ac_n_t = OBIEEAccountType.Users;
			if (acc_type.ToUpper() == OBIEEAccountType.Users.ToString().ToUpper())
			{
				ac_n_t = OBIEEAccountType.Users;
			}
			else if (acc_type.ToUpper() == OBIEEAccountType.CatalogGroups.ToString().ToUpper())
			{
				ac_n_t = OBIEEAccountType.CatalogGroups;
			}
			else if (acc_type.ToUpper() == OBIEEAccountType.Roles.ToString().ToUpper())
			{
				ac_n_t = OBIEEAccountType.Roles;
			}
			else if (acc_type.ToUpper() == OBIEEAccountType.Privileges.ToString().ToUpper())
			{
				ac_n_t = OBIEEAccountType.Privileges;
			}
			else if (acc_type.ToUpper() == OBIEEAccountType.Projects.ToString().ToUpper())
			{
				ac_n_t = OBIEEAccountType.Projects;
			}
			else if (acc_type.ToUpper() == OBIEEAccountType.DataSources.ToString().ToUpper())
			{
				ac_n_t = OBIEEAccountType.DataSources;
			}
			else if (acc_type.ToUpper() == OBIEEAccountType.Workbook.ToString().ToUpper())
			{
				ac_n_t = OBIEEAccountType.Workbook;
			}

			// Assignment goes through the properties, so each value raises its own change
			// notification.
			this.Account_Name = acc_name;
			this.Account_Desc = acc_desc;
			this.Account_Type = ac_n_t;
			this.Account_Cuid = acc_Cuid;
			this.Account_id = acc_id;

		}

		public string Account_Name
		{

			get
			{
				// A null or empty field is replaced by string.Empty without raising a
				// notification. Trimming happens only on read, so the field keeps the raw text: "
				// Admin " is stored as is and returned as "Admin".
				if (string.IsNullOrEmpty(_name))
				{
					_name = string.Empty;
				}

				return _name.Trim(); ;
			}
			set
			{
				_name = value;
				OnPropertyChanged(() => Account_Name);
			}
		}

		public string Account_Role
		{

			get
			{
				if (string.IsNullOrEmpty(_acc_role))
				{
					_acc_role = string.Empty;
				}

				return _acc_role.Trim();
			}
			set
			{
				_acc_role = value;
				OnPropertyChanged(() => Account_Role);
			}
		}

		public string Acc_created_At
		{

			get
			{
				if (string.IsNullOrEmpty(_acc_created_at))
				{
					_acc_created_at = string.Empty;
				}

				return _acc_created_at.Trim();
			}
			set
			{
				_acc_created_at = value;
				OnPropertyChanged(() => Acc_created_At);
			}
		}

		public string Acc_updated_at
		{

			get
			{
				if (string.IsNullOrEmpty(_acc_updated_at))
				{
					_acc_updated_at = string.Empty;
				}

				return _acc_updated_at.Trim();
			}
			set
			{
				_acc_updated_at = value;
				OnPropertyChanged(() => Acc_updated_at);
			}
		}

		public string Account_Desc
		{

			get
			{
				if (string.IsNullOrEmpty(_description))
				{
					_description = string.Empty;
				}

				return _description.Trim();
			}
			set
			{
				_description = value;
				OnPropertyChanged(() => Account_Desc);
			}
		}

		private string _Account_id;
		public string Account_id
		{

			get
			{
				if (string.IsNullOrEmpty(_Account_id))
				{
					_Account_id = string.Empty;
				}

				return _Account_id.Trim();
			}
			set
			{
				_Account_id = value;
				OnPropertyChanged(() => Account_id);
			}
		}

		private string _Account_Cuid;

		public string Account_Cuid
		{

			get
			{
				if (string.IsNullOrEmpty(_Account_Cuid))
				{
					_Account_Cuid = string.Empty;
				}

				return _Account_Cuid.Trim();
			}
			set
			{
				_Account_Cuid = value;
				OnPropertyChanged(() => Account_Cuid);
			}
		}


		private OBIEEAccountType _type;

		public OBIEEAccountType Account_Type
		{

			get
			{
				return _type;
			}
			set
			{
				_type = value;
				OnPropertyChanged(() => Account_Type);
			}
		}

		#endregion

	}


	/// <summary>
	/// Every constructor copies the items in enumeration order through Add, so each item raises
	/// CollectionChanged. Passing a null list throws NullReferenceException at the foreach.
	/// </summary>
	public class OBIEEAccountsCollection : System.Collections.ObjectModel.ObservableCollection<OBIEEAccounts>
	{
		public OBIEEAccountsCollection() { }
		public OBIEEAccountsCollection(List<OBIEEAccounts> list)
		{
			foreach (OBIEEAccounts obj in list)
			{
				this.Add(obj);
			}
		}

		public OBIEEAccountsCollection(IEnumerable<OBIEEAccounts> list)
		{
			foreach (OBIEEAccounts obj in list)
			{
				this.Add(obj);
			}
		}

		/// <summary>
		/// Appends the items of another collection. Passing this same collection modifies it while
		/// it is being enumerated, which throws InvalidOperationException.
		/// </summary>
		public void Add(OBIEEAccountsCollection list)
		{
			foreach (OBIEEAccounts obj in list)
			{
				this.Add(obj);
			}
		}

		/// <summary>
		/// A null item gives an empty collection instead of one holding null.
		/// </summary>
		public OBIEEAccountsCollection(OBIEEAccounts item)
		{
			if (item != null)
			{
				this.Add(item);
			}
		}

		public OBIEEAccountsCollection(System.Collections.ObjectModel.ObservableCollection<OBIEEAccounts> list)
		{
			foreach (OBIEEAccounts obj in list)
			{
				this.Add(obj);
			}
		}
	}
}
