/*
 * Static predicates pick out site, item, model-type, page and run-format entries from KeyVal pairs
 * by key name, and paired getters return each entry's Value unchanged as object; one instance
 * check compares a model's user with BIModel_One's.
 */
using System;

using Selvivik.Common;
using Selvivik.Entities;
using DEntities = Selvivik.Entities;
using Selvivik.Common.Helper;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
    {
        #region Methods

        private static bool IsSiteIdKey(KeyVal k)
        {
            // Upper-casing the key first makes the match ignore case, so "SiteId" also qualifies.
            return k.Key.ToUpper() == "SITEID";
        }

        private static object GetSiteIdValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsSapItemCuidKey(KeyVal k)
        {
            // Unlike the other key checks, this compares exactly, so "sap_item_cuid" fails.
            return k.Key == "SAP_ITEM_CUID";
        }

        private static object GetSapItemCuidValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsModelTypeKey(KeyVal k)
        {
            return k.Key.ToUpper() == "MODEL_TYPE";
        }

        private static object GetModelTypeValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsPageNameKey(KeyVal k)
        {
            return k.Key.ToUpper() == "PAGENAME";
        }

        private static object GetPageNameValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsRunFormatKey(KeyVal k)
        {
            return k.Key.ToUpper() == "RUNFORMAT";
        }

        private static object GetRunFormatValue(KeyVal k)
        {
            return k.Value;
        }

        private bool IsSameActualUser(BIModel u)
        {
            // Reads BIModel_One at call time and compares names case-sensitively.
            return u.ActualUserName == BIModel_One.ActualUserName;
        }

        #endregion

    }
}
