/*
 * Answers, as a JSON string, whether the Power BI capacity whose id the connection holds is
 * available. When IsTokenAlive returns false, Login_Authenticate is awaited first. A PowerBIClient
 * built with the connection's access token then checks the service plan and lists the capacities.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Configuration;
using System.Data;
using System.Windows;
using System.IO;
using System.Net;
using Newtonsoft.Json.Linq;
using Microsoft.PowerBI.Api;
using Microsoft.PowerBI.Api.Models;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using System.Net.Http;
using Microsoft.Rest;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Common;

namespace Selvivik.Data
{
	public partial class PowerBIServiceContext : IViewModel
	{
		/// <summary>
		/// This function checks the capacity status based on the connection Json.Also refresh the token if required.
		/// </summary>
		/// <param name="model"></param>
		/// <returns>string</returns>

		public async Task<string> Capacity_Check(BIModel model)
		{
			if (IsTokenAlive(model) == false)
			{
				var result_ = await Login_Authenticate(model);
			}
			JObject resultp = new JObject();
			try
			{
				using (var client = new PowerBIClient(new Uri("https://api.powerbi.com/"), new TokenCredentials(model.AccessToken, "Bearer")))
				{

					// Only this fixed service plan id leads to the capacity lookup; any other plan
					// answers Capacity_Unavailable.
					if (await GetServicePlanId(client) == "58fa3c24-4efc-4ea7-904a-b1e5195c16a2")
					{
						var capacities = await client.Capacities.GetCapacitiesAsync();
						List<PowerbiCapacities> a = new List<PowerbiCapacities>();
						foreach (var i in capacities.Value)
						{
							a.Add(new PowerbiCapacities() { State = ((State)i.State).ToString(), Capacity_Id = i.Id.ToString(), Capacity_Name = i.DisplayName });
						}
						// The State enum name is compared as text. A capacity id with no match
						// yields null, which is not "Paused", so Capacity_State is then written
						// with a null value.
						if (a.Where(c => c.Capacity_Id == model.Capcity_Id).Select(c => c.State).FirstOrDefault() != "Paused")
						{
							resultp.Add("Capacity_State", a.Where(c => c.Capacity_Id == model.Capcity_Id).Select(c => c.State).FirstOrDefault());
						}
						else
						{
							resultp.Add("Message", "Capacity_Unavailable");
						}
						return resultp.ToString();
					}
					else
					{
						resultp.Add("Message", "Capacity_Unavailable");
						return resultp.ToString();
					}
				}
			}
			catch (Exception ex)
			{
				// Failures of the plan or capacity calls are logged and come back as JSON with
				// Message and the exception text under Error. Login_Authenticate runs outside this
				// try, so its exceptions reach the caller.
				Logger4Net.WriteException(ex);
				resultp["Message"] = "Capacity_Unavailable";
				resultp["Error"] = ex.Message;
				return resultp.ToString();
			}

		}
	}
}
