/*
 * Pairs of helpers, one pair per report platform, pick a key/value entry by a fixed key name and
 * return that entry's value as an object. Each filter tests only the key, and each bind returns
 * only the value. The Siebel user check reads this instance's BIModel_Two, so that field must be
 * set first.
 */
using System;
using Selvivik.Common;
using Newtonsoft.Json;
using Selvivik.Common.Helper;
using Microsoft.PowerBI.Api.Models;
using Selvivik.Entities;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
    {

        /// <summary>
        /// Unlike the other filters, this one does not upper-case the key, so "sap_item_cuid" does
        /// not match.
        /// </summary>
        static bool FilterPowerBiReportsWithSameName(KeyVal k)
        {
            return (k.Key == "SAP_ITEM_CUID");
        }
        static object BindPowerBiReportItemsSource_PowerBi(KeyVal k)
        {
            return k.Value;

        }
        static bool FilterSapReportsWithSameName(KeyVal k)
        {
            // Upper-casing makes the match case-insensitive, so "model_type" matches, while a null
            // key throws NullReferenceException.
            return (k.Key.ToUpper() == "MODEL_TYPE");
        }
        static object BindSapReportItemsSource(KeyVal k)
        {
            return k.Value;

        }

        static bool FilterMicrostrategyReportsWithSameName(KeyVal k)
        {
            return (k.Key.ToUpper() == "PAGENAME");
        }
        static object BindMicrostrategyReportItemsSource(KeyVal k)
        {
            return k.Value;

        }
        static bool FilterCognosReportsWithSameName(KeyVal k)
        {
            return (k.Key.ToUpper() == "RUNFORMAT");
        }
        static object BindCognosReportItemsSource(KeyVal k)
        {
            return k.Value;

        }

        /// <summary>
        /// Matches a model whose ActualUserName equals BIModel_Two's. The comparison is
        /// case-sensitive, and two null names count as equal.
        /// </summary>
        bool BindSiebelReportsWithSameName(BIModel u)
        {
            return u.ActualUserName == BIModel_Two.ActualUserName;
        }
        static bool FilterSiebelReportsWithSameName(KeyVal k)
        {
            return (k.Key.ToUpper() == "PAGEPATH");
        }
        static object BindSiebelReportItemsSource(KeyVal k)
        {
            return k.Value;

        }
        static bool FilterTableauReportsWithSameName(KeyVal k)
        {
            return (k.Key.ToUpper() == "TABLEAU_CONTENT_URL");
        }
        static object BindTableauReportItemsSource(KeyVal k)
        {
            return k.Value;

        }
        static bool FilterQlikReportsWithSameName(KeyVal k)
        {
            return (k.Key.ToUpper() == "PROJECT_ID");
        }
        static object BindQlikReportItemsSource(KeyVal k)
        {
            return k.Value;

        }
        static bool FilterQlikSenseReportsWithSameName(KeyVal k)
        {

            // Same case-insensitive rule as the other upper-cased filters.
            return (k.Key.ToUpper() == "WORKBOOK_ID");
        }
        static object BindQlikSenseReportItemsSource(KeyVal k)
        {
            return k.Value;

        }
    }

   
}
