/*
 * Handles link-arrow clicks in the "Rpt" matrix of the progress report form and opens master data
 * for the clicked resource, operation or item code. Resource and operation codes, read from the
 * "Data" data table, are first mapped to the matching record's Code by a table lookup. The code
 * box on the opened form is then disabled.
 */
using CylaLia.Core.ComponentModel;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Extensions;
using CylaLia.ProcessForce.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingActualTaskProgressReport
{
    [EnableEvent("DORBEFEN_MORATRpt")]
    class ManufacturingActualTaskProgressReportEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "Rpt")
            {
                DataTable dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");

                if (itemEvent.ColUID == "U_RscCode")
                {
                    // For example, if a row's U_RscCode matches a record in "@DORBEFEN_ORSC", that
                    // record's Code is used; if nothing matches, an empty string goes to the
                    // opener.
                    string Code = GetCodeFor("@DORBEFEN_ORSC", "U_RscCode", dataTable.GetValue("U_RscCode", (int)itemEvent.Row));
                    var frm = FormOpener.OpenMasterDataForm("DORBEFEN_12", Code, CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceMasterData);
                    frm.Items.Item("rscCodBox").Enabled = false;
                    // Cancelling the event stops the default link behaviour, since the form has
                    // already been opened here.
                    SetBubbleEvent(false);
                }

                if (itemEvent.ColUID == "U_OprCode")
                {
                    string Code = GetCodeFor("@DORBEFEN_OOPR", "U_OprCode", dataTable.GetValue("U_OprCode", (int)itemEvent.Row));
                    var frm = FormOpener.OpenMasterDataForm("DORBEFEN_14", Code, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTemplate);
                    frm.Items.Item("oprCodBox").Enabled = false;
                    SetBubbleEvent(false);
                }

                if (itemEvent.ColUID == "U_ItemCode")
                {                   
                    // Items are opened straight from the item code, with no Code lookup.
                    FormOpener.OpanItemMasterData((string)dataTable.GetValue("U_ItemCode", (int)itemEvent.Row));
                    SetBubbleEvent(false);
                }
            }
        }

        /// <summary>
        /// Runs a simple query that selects Code from tableName where Field equals Value, and
        /// returns "" when nothing matches. The using block disposes of the record set.
        /// </summary>
        private string GetCodeFor(string tableName, string Field, string Value)
        {
            QueryManager queryManager = new QueryManager();
            queryManager.SimpleTableName = tableName;
            queryManager.SetSimpleResultFields(new string[] { "Code" });
            queryManager.SetSimpleWhereFields(new string[] { Field });
            using (var recordSet = queryManager.ExecuteSimpleParameters(string.Empty, Value))
            {
                if (recordSet.RecordCount == 0) return ("");
                return recordSet.Fields.Item("Code").Value;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Handles only events from forms whose FormTypeEx equals TypeEx.
            return itemEvent.FormTypeEx == TypeEx;
        }
    }
}
