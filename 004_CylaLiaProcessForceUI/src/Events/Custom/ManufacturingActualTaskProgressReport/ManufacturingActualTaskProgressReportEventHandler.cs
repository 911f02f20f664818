/*
 * Opens master data forms from link arrows in the "Rpt" matrix of a report form. A resource or
 * operation column first has its displayed code turned into the record's Code key by GetCodeFor.
 * An item column opens the item's master data directly. After a form opens, the bubble is
 * cancelled so the default link handling does not run. HandleEvent limits all of this to forms
 * whose FormTypeEx equals TypeEx.
 */
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Messaging;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Args;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingActualTaskProgressReport
{
    [EnableEvent("DORBEFEN_MORATRpt")]
    class ManufacturingActualTaskProgressReportEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Link clicks in any other item keep their default behaviour.
                if (itemEvent.ItemUID == "Rpt")
                {
                    // The event's row index is used to read this table, so its rows must match the
                    // matrix rows.
                    var dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                    if (itemEvent.ColUID == "U_RscCode")
                    {
                        // An unmatched resource code gives an empty string, which is still passed
                        // to the form opener.
                        string rsc = GetCodeFor("@DORBEFEN_ORSC", "U_RscCode", dataTable.GetValue("U_RscCode", itemEvent.Row));
                        var rscForm = FormOpener.OpenMasterDataForm("DORBEFEN_12", rsc, ObjectTypes.Resource, false);
                        rscForm.Items.Item("rscCodBox").Enabled = false;
                        // Cancelling the bubble keeps the default link action from also firing.
                        SetBubbleEvent(false);
                    }
                    else if (itemEvent.ColUID == "U_OprCode")
                    {
                        string opr = GetCodeFor("@DORBEFEN_OOPR", "U_OprCode", dataTable.GetValue("U_OprCode", itemEvent.Row));
                        var oprForm = FormOpener.OpenMasterDataForm("DORBEFEN_14", opr, ObjectTypes.Operation, false);
                        oprForm.Items.Item("oprCodBox").Enabled = false;
                        SetBubbleEvent(false);
                    }
                    else if (itemEvent.ColUID == "U_ItemCode")
                    {
                        // Items are opened by their code alone, with no lookup.
                        FormOpener.OpanItemMasterData(dataTable.GetValue("U_ItemCode", itemEvent.Row));
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception)
            {
                // This rethrow keeps the original stack trace and adds no handling.
                throw;
            }
        }

        private string GetCodeFor(string tableName, string Field, string Value)
        {
            // The query selects Code from tableName where Field equals Value.
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = tableName;
            qm.SetSimpleResultFields(new string[] { "Code" });
            qm.SetSimpleWhereFields(new string[] { Field });
            using (var routeInfo = qm.ExecuteSimpleParameters("", Value))
            {
                // No matching row gives an empty string, not null.
                if (routeInfo.RecordCount == 0)
                {
                    return "";
                }
                else
                {
                    return routeInfo.Fields.Item("Code").Value;
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This filter gates every other override in the handler.
            return itemEvent.FormTypeEx == TypeEx;
        }
    }
}
