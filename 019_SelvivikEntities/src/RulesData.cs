/*
 * Describes one validation rule and the column it applies to as bindable data: the table and
 * schema, the column's data type, a pick-list reference and a display colour. It derives from
 * Telerik's ViewModelBase. Every setter stores the value and then raises a property-changed
 * notification named by a lambda, even when the value is unchanged.
 */
using System.Linq.Expressions;
using Telerik.Windows.Controls;

namespace Selvivik.Entities
{
	public class RulesData : ViewModelBase
	{
		public int RuleID
		{
			get
			{
				return this._ruleID;
			}
			set
			{
				this._ruleID = value;
				OnPropertyChanged<int>(() => this.RuleID);
			}
		}

		public int RuleNum
		{
			get
			{
				return this._ruleNum;
			}
			set
			{
				this._ruleNum = value;
				OnPropertyChanged<int>(() => this.RuleNum);
			}
		}

		/// <summary>
		/// IsCustomRule is kept as a string rather than a bool, so its values are whatever callers
		/// write, and nothing here parses it.
		/// </summary>
		public string IsCustomRule
		{
			get
			{
				return this._isCustomRule;
			}
			set
			{
				this._isCustomRule = value;
				OnPropertyChanged<string>(() => this.IsCustomRule);
			}
		}

		public string RuleDesc
		{
			get
			{
				return this._ruleDesc;
			}
			set
			{
				this._ruleDesc = value;
				OnPropertyChanged<string>(() => this.RuleDesc);
			}
		}

		/// <summary>
		/// CustomRuleXML is held as raw text and is not parsed or checked against RuleName or
		/// RuleDesc here.
		/// </summary>
		public string CustomRuleXML
		{
			get
			{
				return this._customRuleXML;
			}
			set
			{
				this._customRuleXML = value;
				OnPropertyChanged<string>(() => this.CustomRuleXML);
			}
		}

		public string RuleName
		{
			get
			{
				return this._ruleName;
			}
			set
			{
				this._ruleName = value;
				OnPropertyChanged<string>(() => this.RuleName);
			}
		}

		public string ColumnName
		{
			get
			{
				return this._columnName;
			}
			set
			{
				this._columnName = value;
				OnPropertyChanged<string>(() => this.ColumnName);
			}
		}

		public int ColumnID
		{
			get
			{
				return this._columnID;
			}
			set
			{
				this._columnID = value;
				OnPropertyChanged<int>(() => this.ColumnID);
			}
		}

		public string MsgType
		{
			get
			{
				return this._msgType;
			}
			set
			{
				this._msgType = value;
				OnPropertyChanged<string>(() => this.MsgType);
			}
		}

		public string TableName
		{
			get
			{
				return this._tableName;
			}
			set
			{
				this._tableName = value;
				OnPropertyChanged<string>(() => this.TableName);
			}
		}

		/// <summary>
		/// TableName and DbSchema are separate strings, and nothing here joins them into a
		/// qualified name or validates either one.
		/// </summary>
		public string DbSchema
		{
			get
			{
				return this._dbSchema;
			}
			set
			{
				this._dbSchema = value;
				OnPropertyChanged<string>(() => this.DbSchema);
			}
		}

		/// <summary>
		/// ExistorNot, Select and ForeGroundColor are free strings with no validation in this
		/// class.
		/// </summary>
		public string ExistorNot
		{
			get
			{
				return this._existorNot;
			}
			set
			{
				this._existorNot = value;
				OnPropertyChanged<string>(() => this.ExistorNot);
			}
		}

		/// <summary>
		/// PickListID starts at 0 until it is set, as do RuleID, RuleNum and ColumnID, so a value
		/// of 0 cannot be told apart from unset.
		/// </summary>
		public int PickListID
		{
			get
			{
				return this._pickListID;
			}
			set
			{
				this._pickListID = value;
				OnPropertyChanged<int>(() => this.PickListID);
			}
		}

		public string ColumnDatatype
		{
			get
			{
				return this._columnDatatype;
			}
			set
			{
				this._columnDatatype = value;
				OnPropertyChanged<string>(() => this.ColumnDatatype);
			}
		}

		public string Select
		{
			get
			{
				return this._select;
			}
			set
			{
				this._select = value;
				OnPropertyChanged<string>(() => this.Select);
			}
		}

		public string ForeGroundColor
		{
			get
			{
				return this._foreGroundColor;
			}
			set
			{
				this._foreGroundColor = value;
				OnPropertyChanged<string>(() => this.ForeGroundColor);
			}
		}

		/// <summary>
		/// String fields start as null and int fields as 0, and the setters assign them with no
		/// null or range checks.
		/// </summary>
		private int _ruleID;

		private int _ruleNum;

		private string _isCustomRule;

		private string _ruleDesc;

		private string _customRuleXML;

		private string _ruleName;

		private string _columnName;

		private int _columnID;

		private string _msgType;

		private string _tableName;

		private string _dbSchema;

		private string _existorNot;

		private int _pickListID;

		private string _columnDatatype;

		private string _select;

		private string _foreGroundColor;
	}
}
