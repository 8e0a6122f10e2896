/*
 * Holds the options for a dashboard test run, bound to the UI, and saves and restores them as one
 * pipe-delimited string through ToString and LoadSettings. Numeric defaults come lazily from
 * ConfigSharedData settings whenever a stored value is below 1. The choices of BI connection come
 * from the children of the first root in TreeModelData that are Power BI or Tableau. The
 * constructor fills the compare types from config tokens before any load, so LoadSettings can
 * match a saved compare type by name. validateInputs collects one error message per invalid
 * option.
 */
using System;
using System.Collections.ObjectModel;

using System.Linq;
using System.Text;
using System.Diagnostics.CodeAnalysis;

using System.Data;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Entities;
using Selvivik.Common;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Newtonsoft.Json;
using Selvivik.Data;

namespace Selvivik.CommonControls.Model.Dashboard
{
	public class DashboardSettings : SelvivikViewModelBase
	{
		/// <summary>
		/// Filled by the constructor; the property is JsonIgnore, so the list is rebuilt from
		/// config rather than serialized.
		/// </summary>
		private CompareTypeCollection _compareCollection = new CompareTypeCollection();
		private int _percentageVariation = 100;
		private bool _NotifyEmail = true;

		/// <summary>
		/// Reads both compare tokens from config; a failure here throws out of the constructor,
		/// since nothing catches it.
		/// </summary>
		public DashboardSettings()
		{
			var appearanceCompare = ConfigSharedData.Instance.ConfigSettings["ComparePDFApperanceString"].ToString();
			var textCompare = ConfigSharedData.Instance.ConfigSettings["ComparePDFTextString"].ToString();

			CompareCollection.Add(new CompareTypeData { Type = "Text", Token = textCompare });
			CompareCollection.Add(new CompareTypeData { Type = "Appearance", Token = appearanceCompare });

			// _compareType has no initializer, so it is always null here and Text, added first,
			// becomes the default.
			if (CompareType == null)
			{
				CompareType = CompareCollection.FirstOrDefault();

			}

		}

		/// <summary>
		/// Returns each failing check's message from the shared error-code collection on its own
		/// line, or an empty string when all checks pass. The third check needs a BI model only
		/// when a different environment is chosen.
		/// </summary>
		public string validateInputs()
		{
			StringBuilder sb = new StringBuilder("");

			if (PercentageVariation <= 0)
			{
				sb.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV207").ToString());
			}
			if (TimeOut <= 0)
			{
				sb.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV208").ToString());
			}
			if (DifferentEnvironment && BIModel == null)
			{
				sb.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV209").ToString());
			}
			return sb.ToString();

		}

		/// <summary>
		/// When below 1 the value is re-read from "ParallelExecutioinCount". If the text is not a
		/// number, TryParse leaves 0, so the next read tries the config again. If the lookup
		/// throws, the value becomes 1. Example: a config value of "4" gives 4, and setting 0 later
		/// brings back 4 on the next read.
		/// </summary>
		public int ParallelReports
		{
			get
			{
				if (_parallelReports < 1)
				{
					try
					{
						int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["ParallelExecutioinCount"].ToString(), out _parallelReports);
					}
					catch
					{
						_parallelReports = 1;
					}
				}
				return _parallelReports;
			}
			set
			{
				_parallelReports = value;
				OnPropertyChanged(() => ParallelReports);
			}
		}
		/// <summary>
		/// Uses the same config key as ParallelReports, so both default to the same number.
		/// </summary>
		public int NoOfUsers
		{
			get
			{
				if (_noOfUsers < 1)
				{
					try
					{
						int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["ParallelExecutioinCount"].ToString(), out _noOfUsers);
					}
					catch
					{
						_noOfUsers = 1;
					}
				}
				return _noOfUsers;
			}
			set
			{
				_noOfUsers = value;
				OnPropertyChanged(() => NoOfUsers);
			}
		}
		/// <summary>
		/// Defaults from "CommonTimeOut". The 360 fallback applies only when the lookup throws;
		/// text that is not a number leaves 0.
		/// </summary>
		public int TimeOut
		{
			get
			{
				if (_timeOut < 1)
				{
					try
					{
						int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out _timeOut);
					}
					catch
					{
						_timeOut = 360;
					}
				}
				return _timeOut;
			}
			set
			{
				_timeOut = value;
				OnPropertyChanged(() => TimeOut);
			}
		}

		[JsonIgnore]
		public CompareTypeCollection CompareCollection
		{
			get { return _compareCollection; }
			set { _compareCollection = value; OnPropertyChanged(() => CompareCollection); }
		}
		public CompareTypeData CompareType
		{ get { return _compareType; } set { _compareType = value; OnPropertyChanged(() => CompareType); } }

		private int _parallelReports;
		private int _noOfUsers;
		private int _timeOut;
		private CompareTypeData _compareType;

		/// <summary>
		/// Built again on every read, so BIModel's getter and each LoadSettings lookup see the
		/// current tree contents. An empty tree gives an empty list.
		/// </summary>
		[JsonIgnore]
		public BIModelCollection BICollection
		{
			get
			{
				BIModelCollection coll = new BIModelCollection();
				if (TreeModelData.Instance.Collection.Count > 0)
				{
					var bi = TreeModelData.Instance.Collection.FirstOrDefault().Children.Where(c => c.BI_Type.softwareType.Equals(BISoftware.POWER_BI) || c.BI_Type.softwareType.Equals(BISoftware.TABLEAU)).ToList();
					if (bi != null)
					{
						coll = new BIModelCollection(bi);
					}
					return coll;
				}
				else
				{
					return new BIModelCollection();
				}
			}
		}
		[JsonIgnore]
		public BIModel PreSelectedModel
		{
			get
			{
				BIModel bIModel = null;
				_PreSelectedModel = null;

				return bIModel;
			}
			set
			{
				_PreSelectedModel = value;

			}
		}
		/// <summary>
		/// Null reads as empty and the result is trimmed; the BIModel setter fills this field.
		/// </summary>
		public string Connection_Name
		{
			get
			{
				if (string.IsNullOrEmpty(_connection_name))
				{
					_connection_name = string.Empty;
				}
				return _connection_name.Trim();
			}
			set
			{
				_connection_name = value;
				OnPropertyChanged(() => Connection_Name);
			}
		}
		public string User_Name
		{
			get
			{
				if (string.IsNullOrEmpty(_user_name))
				{
					_user_name = string.Empty;
				}
				return _user_name.Trim();
			}
			set
			{
				_user_name = value;
				OnPropertyChanged(() => User_Name);
			}
		}

		/// <summary>
		/// If no model is set, the getter picks the first entry of BICollection. The setter copies
		/// the model's Name and ActualUserName into Connection_Name and User_Name. Setting null
		/// leaves those two unchanged, and the next read falls back to the first entry again.
		/// </summary>
		[JsonIgnore]
		public BIModel BIModel
		{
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
				if (value != null)
				{
					Connection_Name = value.Name;
					User_Name = value.ActualUserName;
				}
				OnPropertyChanged(() => BIModel);
			}
		}
		/// <summary>
		/// Defaults to 100 and reads as at least 1; a lower stored value is clamped and written
		/// back without a notification.
		/// </summary>
		public int PercentageVariation
		{
			get
			{
				if (_percentageVariation < 1)
				{
					_percentageVariation = 1;
				}
				return _percentageVariation;
			}
			set
			{
				_percentageVariation = value;
				OnPropertyChanged(() => PercentageVariation);
			}
		}

		public bool DifferentEnvironment
		{
			get { return _differentEnvironment; }
			set { _differentEnvironment = value; OnPropertyChanged(() => DifferentEnvironment); }
		}

		public bool NotifyEmail
		{
			get { return _NotifyEmail; }
			set { _NotifyEmail = value; OnPropertyChanged(() => NotifyEmail); }
		}

		private string _connection_name;
		private string _user_name;
		private BIModel _bIModel;
		private BIModel _PreSelectedModel;
		private bool _differentEnvironment;

		/// <summary>
		/// The field order here must match the indices read in LoadSettings. Requires CompareType
		/// to be non-null; without a connection for another environment its id and name are empty.
		/// Example:
		/// "4|4|360|Text|100|True|False|12|Sales|False|True|False|False|10".
		/// </summary>
		public override string ToString()
		{
			StringBuilder strb = new StringBuilder("");

			strb.Append(ParallelReports);
			strb.Append("|" + NoOfUsers);
			strb.Append("|" + TimeOut);
			// Booleans below print as "True" or "False", which bool.Parse in LoadSettings accepts.
			strb.Append("|" + CompareType.Type);
			strb.Append("|" + PercentageVariation);
			strb.Append("|" + NotifyEmail);
			strb.Append("|" + DifferentEnvironment);
			// Reading BIModel runs its fallback, so the id and name are filled whenever any Power
			// BI or Tableau model exists, even if DifferentEnvironment is false.
			strb.Append("|" + BIModel?.Id);
			strb.Append("|" + BIModel?.Name);
            strb.Append("|" + Generate_Prompt_Data);
            strb.Append("|" + Only_Dashboard);
            strb.Append("|" + Only_Prompts);
            strb.Append("|" + BothDashboardAndPrompts);
            strb.Append("|" + NoOfPromptDataRecords);
            return strb.ToString();
		}

		/// <summary>
		/// Reads the string written by ToString. The first three fields are required; each later
		/// field is applied only if present, so a shorter string leaves later options at their
		/// current values. Any parse or index error is logged and stops loading, keeping the fields
		/// already set.
		/// </summary>
		public void LoadSettings(string settings)
		{
			try
			{

				if (!string.IsNullOrEmpty(settings))
				{
					string[] values = settings.Split(
										   new[] { '|' });
					// With fewer than three fields this throws IndexOutOfRangeException, which the
					// catch logs.
					this.ParallelReports = Convert.ToInt32(values[0]);
					this.NoOfUsers = Convert.ToInt32(values[1]);
					this.TimeOut = Convert.ToInt32(values[2]);
					if (values.Length >= 4)
					{
						// A type name with no match sets CompareType to null.
						this.CompareType = CompareCollection.Where(t => t.Type == values[3]).FirstOrDefault();
					}
					if (values.Length >= 5)
					{
						this.PercentageVariation = Convert.ToInt32(values[4]);
					}
					if (values.Length >= 6)
					{
						this.NotifyEmail = bool.Parse(values[5].ToString());
					}
					if (values.Length >= 7)
					{
						this.DifferentEnvironment = bool.Parse(values[6].ToString());
					}
					// Uses the DifferentEnvironment value just loaded, so the BI fields are
					// ignored when it is False.
					if (DifferentEnvironment)
					{
						if (values.Length >= 8)
						{
							// An id with no match falls back to the first model. An empty id field
							// makes Convert.ToInt32 throw when the list is non-empty, which ends
							// loading through the catch.
							BIModel bi = BICollection.Where(r => r.Id == Convert.ToInt32(values[7].ToString())).FirstOrDefault();
							if (bi == null)
							{
								bi = BICollection.FirstOrDefault();
							}
							this.BIModel = bi;
						}
						if (values.Length >= 9)
						{

							BIModel tbis = BIModel != null ? BIModel.Children.Where(r => r.Name == values[8].ToString()).FirstOrDefault() : null;
							if (tbis == null)
							{
								if (BIModel != null)
								{
									tbis = BIModel.Children.FirstOrDefault();
								}
								else
								{
									tbis = BICollection.FirstOrDefault();
								}
							}
						}
					}
                    // Fields 9 to 13 hold the prompt options; nothing here keeps Only_Dashboard,
                    // Only_Prompts and BothDashboardAndPrompts mutually exclusive.
                    if(values.Length >= 10)
                    {
                        this.Generate_Prompt_Data = bool.Parse(values[9].ToString());
                    }
                    if (values.Length >= 11)
                    {
                        this.Only_Dashboard = bool.Parse(values[10].ToString());
                    }
                    if (values.Length >= 12)
                    {
                        this.Only_Prompts = bool.Parse(values[11].ToString());
                    }
                    if (values.Length >= 13)
                    {
                        this.BothDashboardAndPrompts = bool.Parse(values[12].ToString());
                    }
                    if (values.Length >= 14)
                    {
                        this.NoOfPromptDataRecords = Convert.ToInt32(values[13].ToString());
                    }
                }
            }
            catch (Exception e)
			{
				// The exception is not rethrown, so the caller cannot tell a partial load from a
				// full one.
				Logger4Net.WriteException(e);
			}
		}
        private bool _Generate_Prompt_Data;
        public bool Generate_Prompt_Data
        {
            get { return _Generate_Prompt_Data; }
            set { _Generate_Prompt_Data = value; OnPropertyChanged(() => Generate_Prompt_Data); }
        }

        /// <summary>
        /// Only_Dashboard is the one prompt flag that defaults to true.
        /// </summary>
        private bool _Only_Dashboard = true;
        public bool Only_Dashboard
        {
            get { return _Only_Dashboard; }
            set { _Only_Dashboard = value; OnPropertyChanged(() => Only_Dashboard); }
        }

        private bool _Only_Prompts;
        public bool Only_Prompts
        {
            get { return _Only_Prompts; }
            set { _Only_Prompts = value; OnPropertyChanged(() => Only_Prompts); }
        }

        private bool _BothDashboardAndPrompts;
        public bool BothDashboardAndPrompts
        {
            get { return _BothDashboardAndPrompts; }
            set { _BothDashboardAndPrompts = value; OnPropertyChanged(() => BothDashboardAndPrompts); }
        }

        /// <summary>
        /// Defaults to 10 and reads as at least 1, in the same way as PercentageVariation.
        /// </summary>
        private int _NoOfPromptDataRecords = 10;
        public int NoOfPromptDataRecords
        {
            get 
            {
                if (_NoOfPromptDataRecords < 1)
                {
                    _NoOfPromptDataRecords = 1;
                }
                return _NoOfPromptDataRecords;
            }
            set { _NoOfPromptDataRecords = value; OnPropertyChanged(() => NoOfPromptDataRecords); }
        }
    }

	/// <summary>
	/// Type is the name saved by ToString and matched in LoadSettings. Token is JsonIgnore, so
	/// serialized settings keep only the name.
	/// </summary>
	public class CompareTypeData
	{
		public string Type { get; set; }

		[JsonIgnore]
		public string Token { get; set; }
	}
	/// <summary>
	/// A plain observable list; the DashboardSettings constructor fills it with the Text and
	/// Appearance entries.
	/// </summary>
	public class CompareTypeCollection : ObservableCollection<CompareTypeData>
	{
		public CompareTypeCollection()
		{

		}

	}
}
