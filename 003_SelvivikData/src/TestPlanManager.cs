/*
 * Wraps the DBManager create, update and remove calls for a test plan with logging. Each method
 * writes an info line naming the plan only after the database call returns, and on any exception
 * logs it and rethrows it to the caller.
 */
using System;

using Selvivik.Entities;
using Selvivik.Data;
using Selvivik.Common.Logging;
using Selvivik.Common;
using Selvivik.ArchitectedInterfaces;

namespace Selvivik.Data
{
    public class TestPlanManager
    {
        public static void SaveToDataBase(TestPlan testPlan)
        {
            try
            {
                DBManager.CreateTestPlan(testPlan);
                // The message template is looked up by code in the shared collection and formatted
                // with the plan name; a failure here is also caught and rethrown, even though the
                // database call has already succeeded.
                Logger4Net.Write(LogLevel.Info, String.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV144").ToString(), testPlan.Name ));
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
                throw e;
            };
        }

        public static void UpdateToDatabase(TestPlan testPlan)
        {
            try
            {
                DBManager.UpdateTestPlan(testPlan);
                Logger4Net.Write(LogLevel.Info, String.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV143").ToString(), testPlan.Name ));
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
                throw e;
            };

        }

        public static void RemoveTPFromDatabase(TestPlan testPlan)
        {
            try
            {
                DBManager.RemoveTestPlan(testPlan);
                Logger4Net.Write(LogLevel.Info, testPlan.Name + " has been removed.");


            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
                throw e;
            }
        }
    }
        
}
