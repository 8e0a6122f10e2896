/*
 * Provides small predicates and accessors over KeyVal entries and BIModel users. Each Check method
 * tests whether an entry's key names one field, and each Get method returns that entry's Value
 * unchanged as an object. SearchUserName instead compares a user against the BIModel_Two property,
 * so its answer depends on that shared state when it is called.
 */
using Selvivik.Entities;
using System;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Selvivik.Common.Helper;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class ReportViewModel : SelvivikViewModelBase, IViewModel
    {
        bool CheckCUID(KeyVal k)
        {
            // Unlike the other key checks, this comparison is case-sensitive, so "sap_item_cuid"
            // does not match.
            return k.Key == "SAP_ITEM_CUID";
        }
        object GetCUIDValue(KeyVal k)
        {
            return k.Value;
        }

        bool CheckModelType(KeyVal k)
        {
            // Uppercasing the key first makes the match case-insensitive, so "Model_Type" and
            // "model_type" both match.
            return k.Key.ToUpper() == "MODEL_TYPE";
        }
        object GetModelTypeValue(KeyVal k)
        {
            return k.Value;
        }

        bool CheckPage_Name(KeyVal k)
        {
            return k.Key.ToUpper() == "PAGENAME";
        }
        object GetPageNameValue(KeyVal k)
        {
            return k.Value;
        }


        bool CheckRun_Format(KeyVal k)
        {
            return k.Key.ToUpper() == "RUNFORMAT";
        }
        bool SearchUserName(BIModel u)
        {
            // Re-reads BIModel_Two on every call, so reassigning it changes which user matches.
            return u.ActualUserName == BIModel_Two.ActualUserName;
        }
        bool CheckPath(KeyVal k)
        {
            return k.Key.ToUpper() == "PAGEPATH";
        }
        object GetPathNameValue(KeyVal k)
        {
            return k.Value;
        }

        bool CheckTableu_Content_Url(KeyVal k)
        {
            return k.Key.ToUpper() == "TABLEAU_CONTENT_URL";
        }
        object GetTableu_Content_UrlValue(KeyVal k)
        {
            return k.Value;
        }
        bool CheckProject_Id(KeyVal k)
        {
            return k.Key.ToUpper() == "PROJECT_ID";
        }
        object GetProject_IdValue(KeyVal k)
        {
            return k.Value;
        }
        bool CheckWorkbook_Id(KeyVal k)
        {
            return k.Key.ToUpper() == "WORKBOOK_ID";
        }
        object GetWorkbook_IdValue(KeyVal k)
        {
            return k.Value;
        }
    }
}
