/*
 * Wraps a pooled Selenium web driver with an idle watchdog. The constructor starts a repeating
 * timer whose period comes from the CookieSessionRefreshInterval setting, and OnResetState marks
 * the object valid and records the activity time. On each tick the driver is shut down once it has
 * been idle for longer than that setting.
 */
using System;
using Selvivik.Common;
using Selvivik.Common.GenericClasses;
using Selvivik.Common.Logging;
using OpenQA.Selenium;
using Timer = System.Timers.Timer;

namespace Selvivik.Entities
{
	public class DriverPooledObject : PooledObject<IWebDriver>, IDisposable
	{
		public DateTime LastActivityAt
		{
			get
			{
				return this._lastActivityAt;
			}
		}

		public DriverPooledObject(IWebDriver driver) : base(driver)
		{
			int num = 0;
			int.TryParse(ConfigSharedData.Instance.ConfigSettings["CookieSessionRefreshInterval"].ToString(), out num);
			bool flag = num == 0;
			if (flag)
			{
				num = 1200000;
			}
			// The setting is read as seconds, so a value of 600 gives a 600,000 ms period.
			this.maintenanceTimer = new Timer((double)(num * 1000));
			this.maintenanceTimer.Elapsed += this.maintenanceTimer_Elapsed;
			this.maintenanceTimer.Start();
		}

		protected override void OnResetState()
		{
			base.State = ResourceState.VALID;
			this._lastActivityAt = DateTime.Now;
		}

		protected override void OnReleaseResources()
		{
		}

		private void maintenanceTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			TimeSpan timeSpan = DateTime.Now.Subtract(this._lastActivityAt);
			int num = 0;
			int.TryParse(ConfigSharedData.Instance.ConfigSettings["CookieSessionRefreshInterval"].ToString(), out num);
			// With a setting of 600, a driver last reset 660 seconds ago is shut down, while one
			// reset 540 seconds ago is left for a later tick.
			bool flag = timeSpan.TotalSeconds > (double)num;
			if (flag)
			{
				this.maintenanceTimer.Stop();
				this.maintenanceTimer.Dispose();
				try
				{
					base.Dispose();
					IWebDriver resource = base.Resource;
					try
					{
						// Errors while closing the window are swallowed so that Quit and Dispose
						// below still run.
						bool flag2 = !string.IsNullOrEmpty(resource.CurrentWindowHandle);
						if (flag2)
						{
							resource.SwitchTo().Window(resource.CurrentWindowHandle);
							resource.Close();
							resource.Quit();
						}
					}
					catch
					{
					}
					resource.Quit();
					resource.Dispose();
				}
				catch (Exception ex)
				{
					Logger4Net.WriteException(ex);
				}
			}
		}

		/// <summary>
		/// Url is read only as a probe, and any exception the driver throws is reported as not
		/// alive.
		/// </summary>
		public bool isDriverAlive()
		{
			try
			{
				_ = base.Resource.Url;
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		private Timer maintenanceTimer;

		private DateTime _lastActivityAt = DateTime.Now;
	}
}
