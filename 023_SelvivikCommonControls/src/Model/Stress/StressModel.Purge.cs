/*
 * Exposes bindable properties that raise change notifications, and applies the purge option chosen
 * in the settings before a stress run by branching on that option's Id.
 */
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq.Expressions;
using Selvivik.CommonControls.Model.Stress;

namespace Selvivik.CommonControls.Model.Stress {
	public partial class StressModel : SelvivikViewModelBase {
		#region Properites
		public string Message {
			get {
				// A null field becomes empty and the trimmed text is stored back, so "  ok " is
				// read as "ok" from then on.
				if (string.IsNullOrEmpty(_message)) {
					_message = string.Empty;
				}
				if (!string.IsNullOrEmpty(_message)) {
					_message = _message.Trim();
				}
				return _message;
			}
			set {
				_message = value;
				OnPropertyChanged(() => Message);
			}
		}

		public WebResponseModelCollection WebResponseModelCollection {
			get {
				return _webResponseModelCollection;
			}
			set {
				_webResponseModelCollection = value;
				OnPropertyChanged(() => WebResponseModelCollection);
			}
		}

		/// <summary>
		/// Left out of XML serialization.
		/// </summary>
		[XmlIgnore]
		public Dictionary<string, int> ResponseCode {
			get {
				return _responseCode;
			}
			set {
				_responseCode = value;
				OnPropertyChanged(() => ResponseCode);
			}
		}
		#endregion

		private void ApplyPurgeSettings(StressSettings settings, StressRunParameters paramters) {
			try {
				string userName = paramters.UserName;
				if (settings.SelectedPurgeModel != null) {
					Logger4Net.Write(LogLevel.Debug, "Selected purge option: " + settings.SelectedPurgeModel.Name);
					// Id 2 sets and then resets the user session, in that order; Id 3 refreshes
					// the cache; any other Id does nothing.
					switch (settings.SelectedPurgeModel.Id) {
						case 2:
							SetUserSession(settings, paramters);
							ResetUserSession(settings, paramters);
							break;
						case 3:
							RefreshBIServerCache(settings, paramters);
							break;
					}
				}
			} catch (Exception ex) {
				// Failures are logged and not rethrown, so the caller carries on.
				Logger4Net.WriteException(ex);
			}
		}
	}
}
