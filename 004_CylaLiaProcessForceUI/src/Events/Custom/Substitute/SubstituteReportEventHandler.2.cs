/*
 * Intercepts link-arrow presses on the substitute report's data matrix. When the link in the
 * SubRevCode column is pressed, it reads that row's SubCode from the "Data" data table and looks
 * up the matching item code in the @DORBEFEN_OIDT table. It then opens the item master data form
 * for that item in place of the default link action. HandleEvent limits the handler to forms of
 * type DORBEFEN_SubRep.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Substitute
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.UI;

    [EnableEvent("DORBEFEN_SubRep")]
    internal class SubstituteReportEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "DataMtx" && itemEvent.ColUID == "SubRevCode")
            {
                var form = itemEvent.CurrentForm;
                var ds = form.DataSources;
                var dataTables = ds.DataTables;
                var table = dataTables.Item("Data");
                var rows = table.Rows;

                try
                {
                    // Matrix rows are 1-based and data table rows 0-based, so matrix row 3 reads
                    // table index 2; presses beyond the table's last row are ignored.
                    if (itemEvent.Row - 1 < rows.Count)
                    {
                        var subCode = (string)table.GetValue("SubCode", itemEvent.Row -1);
                        if (!string.IsNullOrEmpty(subCode))
                        {
                            // Reads U_ItemCode from the row whose Code equals subCode; an empty
                            // result leaves the default link handling untouched.
                            var itemCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OIDT", "Code", "U_ItemCode", subCode);
                            if (!string.IsNullOrEmpty(itemCode))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_1", itemCode, ObjectTypes.ItemCards, false);
                                // Cancelling the bubble here keeps the client from running its own
                                // link action after the item form has been opened.
                                SetBubbleEvent(false);
                            }
                        }
                    }
                }
                finally
                {
                    // The COM wrappers are released in reverse order of acquisition, whether or
                    // not the lookup throws.
                    Memory.ReleaseComObject(rows);
                    Memory.ReleaseComObject(table);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(ds);
                    Memory.ReleaseComObject(form);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_SubRep";
        }
    }
}
