/*
 * Reacts to two events on the item details form. After a data selection it copies the chosen item
 * code into a form data source and marks the form as changed. Before a picker opens in the
 * properties matrix code column, it loads the form into a document and uses that document's
 * property count to choose which choose-from-list the column opens.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemDetails
{
    using System.Linq;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools.DataSelector;
    using CylaLia.Core.UI.Tools.DataTableWrapper;
    using CylaLia.ProcessForce.API;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.ItemDetails;
    using CylaLia.ProcessForce.API.Queries;
    using CylaLia.ProcessForce.API.Queries.DTO;
    using SAPbouiCOM;

    internal partial class ItemDetailsEventHandler : ApplicationItemEvent
    {
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (evargs.Values != null)
            {
                // An empty selection ends the handler before any form lookup or freeze.
                if (evargs.Values.Count == 0)
                {
                    return;
                }
                SAPbouiCOM.Form UiForm;
                try
                {
                    // If the form cannot be found, the handler quietly ends.
                    UiForm = this.UiApplication.Forms.Item(FormUID);
                }
                catch
                {
                    return;
                }

                try
                {
                    // The finally block unfreezes the form, including when the default case
                    // returns.
                    UiForm.Freeze(true);
                    switch (evargs.Type)
                    {
                        case "CFL_ItemCodeC":
                            // Only the first selected row is used, and its U_ItemCode value is
                            // copied.
                            this.UiApplication.Forms.Item(FormUID).DataSources.UserDataSources.Item("CpyFDs").ValueEx = evargs.Values.First().Value["U_ItemCode"].ToString();
                            // Only OK mode moves to update mode; forms in other modes keep their
                            // mode.
                            if (UiForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                            {
                                UiForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            }

                            break;

                        default:
                            return;
                    }
                }
                finally
                {
                    UiForm.Freeze(false);
                }
            }
        }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPickerClickedBefore(FormUID, ref itemEvent);
            SAPbouiCOM.Form UiForm = itemEvent.CurrentForm;
            switch (itemEvent.ItemUID)
            {
                case "idtPrpMtx":
                    switch (itemEvent.ColUID)
                    {
                        case "prpCodCol":
                            // A document is filled from the form's current data so its property
                            // count can be compared with the clicked row.
                            IItemDetails itemDetails = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemDetailsDocument);
                            ((API.Core.UIUDOBean)itemDetails).LoadFromForm(UiForm);
                            Column col = ((Matrix)(UiForm.Items.Item("idtPrpMtx").Specific)).Columns.Item("prpCodCol");                            
                            // For example, with 3 properties, row 3 gets the multi-select list and
                            // rows 1 and 2 get the single one.
                            if (itemEvent.Row == itemDetails.Properties.Count)
                            {
                                col.ChooseFromListUID = "CFL_PrpCodeMulti";
                            }
                            else
                            {
                                col.ChooseFromListUID = "CFL_PrpCode";
                            }

                            // Both lists return their value through the same U_PrpCode alias.
                            col.ChooseFromListAlias = "U_PrpCode";
                          

                            break;
                    }

                    break;

                
            }
        }
    }
}
