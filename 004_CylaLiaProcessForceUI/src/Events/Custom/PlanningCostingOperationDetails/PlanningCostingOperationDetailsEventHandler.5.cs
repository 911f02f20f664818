/*
 * Handles SAP Business One item events for forms of type "DORBEFEN_PLCOPERDTLS". Header link
 * buttons open related documents or master data using fields of the form's source UDO. Grid link
 * columns first look up a record key by the clicked value and then open the matching form. Clicks
 * on folders change the pane level and the matrix the form Settings target, and okBtn closes the
 * form. When a link opens a form, the before-press handlers call SetBubbleEvent(false) so SAP's
 * default processing of that event stops.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.PlanningCostingOperationDetails;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
    using CylaLia.Core.UI.Attributes;

    /// <summary>
    /// HandleEvent compares FormTypeEx against the same form type string this attribute carries.
    /// </summary>
    [EnableEvent("DORBEFEN_PLCOPERDTLS")]
    public class PlanningCostingOperationDetailsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnFormLoadAfter(String FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(String FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnClickAfter(String FormUID, ref PItemEvent itemEvent)
        {
            // Every click reaches SwitchPanel; clicks on anything other than the three folders
            // only freeze and thaw the form.
            Form form = itemEvent.CurrentForm; 
            form.Freeze(true); 
            this.SwitchPanel(ref itemEvent); 
            form.Freeze(false); 
        }

        public override void OnItemPressedBefore(String FormUID, ref PItemEvent itemEvent)
        {
            // The source UDO is fetched on every press, whichever item was pressed, and its fields
            // are the keys for the linked forms.
            var sourceUdo = PlanningCostingOperationDetailsForm.GetSourceUdo();

            if (itemEvent.ItemUID.Equals("morLnkBtn"))
            {
                FormOpener.OpenDocumentForm("DORBEFEN_6", sourceUdo.DocEntry.ToString(), API.Core.ObjectTypes.ManufacturingOrder);
                this.SetBubbleEvent(false);
            }
            else if (itemEvent.ItemUID.Equals("revLnkBtn"))
            {
                var code = API.Tools.ItemUtils.ItemDetails.GetItemDetailCode("", sourceUdo.U_ItemCode);
                FormOpener.OpenMasterDataForm("DORBEFEN_1", code, API.Core.ObjectTypes.ItemDetails, false);
                this.SetBubbleEvent(false);
            }
            else if (itemEvent.ItemUID.Equals("rtgLnkBtn"))
            {
                // With an empty routing code nothing opens, but the event is still stopped from
                // bubbling.
                if (!string.IsNullOrEmpty(sourceUdo.U_RtgCode))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_13", sourceUdo.U_RtgCode, API.Core.ObjectTypes.Technology, false);
                }
                this.SetBubbleEvent(false);
            }
            else if (itemEvent.ItemUID.Equals("itemLnkBtn"))
            {
                FormOpener.OpenBillOfMaterials(sourceUdo.U_ItemCode, sourceUdo.U_Revision, false);
                this.SetBubbleEvent(false);
            }
        }

        public override void OnItemPressedAfter(String FormUID, ref PItemEvent itemEvent)
        {
            // Only okBtn acts here, after the press has been processed.
            if (itemEvent.ItemUID.Equals("okBtn"))
            {
                itemEvent.CurrentForm.Close();
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // If the item is not a Grid, the as cast yields null and the event passes through
            // untouched.
            var matrix = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as Grid;

            if (matrix == null)
            {
                return;
            }

            var dt = matrix.DataTable;

            if (itemEvent.ColUID.Equals("operCode"))
            {
                var operCode = dt.GetValue("operCode", itemEvent.Row);
                // The grid shows the operation code, but the form opens by key, so Code is read
                // from @DORBEFEN_OOPR where U_OprCode matches; a row showing operation X opens the
                // record whose U_OprCode is X.
                var docEntry = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OOPR", "Code", "U_OprCode", operCode);
                FormOpener.OpenMasterDataForm("DORBEFEN_14", docEntry, API.Core.ObjectTypes.Operation);
                this.SetBubbleEvent(false);
            }
            else if (itemEvent.ColUID.Equals("rscCode"))
            {
                var rscCode = dt.GetValue("rscCode", itemEvent.Row);
                // Same lookup for resources: Code from @DORBEFEN_ORSC where U_RscCode equals the
                // clicked value.
                var docEntry = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_ORSC", "Code", "U_RscCode", rscCode);
                FormOpener.OpenMasterDataForm("DORBEFEN_12", docEntry, API.Core.ObjectTypes.Resource);
                this.SetBubbleEvent(false);
            }
            else if (itemEvent.ColUID.Equals("itemCode"))
            {
                var itemCode = dt.GetValue("itemCode", itemEvent.Row);
                // The recordset is disposed by the using block; if it has no rows, no form opens
                // and bubbling stays on, so the default link action runs.
                using (CTRecordset rs = API.Tools.ItemUtils.Technology.GetBillOfMaterialCode("", itemCode))
                {
                    if (rs.RecordCount > 0)
                    {
                        // The bill of materials opens at the item's default revision, not at the
                        // revision stored on the source UDO.
                        string defRevision = API.Tools.ItemUtils.ItemDetails.GetDefaultRevision("", itemCode);
                        FormOpener.OpenBillOfMaterials(itemCode, defRevision);
                        this.SetBubbleEvent(false);
                    }
                }
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events from any other form type are left to other handlers.
            return itemEvent.FormTypeEx.Equals("DORBEFEN_PLCOPERDTLS");
        }

        #region Methods
        /// <summary>
        /// Maps each folder to a pane level and the matrix that form Settings target: folder01
        /// gives paRscTime on pane 1, folder02 gives paMatCost on pane 2, folder03 gives paRscCost
        /// on pane 3.
        /// </summary>
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                if (itemEvent.ItemUID == "folder01")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "paRscTime";
                    form.PaneLevel = 1;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "folder02")
                {
                    form.Freeze(true);
                    form.Settings.MatrixUID = "paMatCost";
                    form.Settings.Enabled = true;
                    form.PaneLevel = 2;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "folder03")
                {
                    form.Freeze(true);
                    form.Settings.MatrixUID = "paRscCost";
                    form.Settings.Enabled = true;
                    form.PaneLevel = 3;
                    form.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                // Failures while switching panes are shown in the status bar instead of
                // propagating out of the click handler.
                this.application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }
        }
        #endregion
    }
}
