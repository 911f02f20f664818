/*
 * Handles SAP Business One events for form type "65053": opening a bill of materials, preparing
 * the form on load, and opening a linked master data record. A press on item "57" opens the bill
 * of materials for the item code in field "40" and cancels SAP's own handling. On load, the form
 * stays visible only when BachSelectorEventHandler.OpenGenerateBatches is set. In that case it
 * stores the parent form's type and UID and copies a revision from the parent's "BatchData"
 * resource into the first matrix row. The "act_bcb" button combo looks up a code in @DORBEFEN_OABT
 * and opens that record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.UDO.Request;
using CylaLia.Core.UI.UDO;
using CylaLia.ProcessForce.UI.Events.SAP.BatchSelector;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Tools;
using SAPbouiCOM;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling;
using CylaLia.Core.UI.Tools;
using ItemUtils = CylaLia.ProcessForce.API.Tools.ItemUtils;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchDetails
{
    /// <summary>
    /// The attribute ties this handler to form type "65053", and HandleEvent checks the same type
    /// again for each incoming event.
    /// </summary>
    [EnableEvent("65053")]
    class BatchDetailsEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID.Equals("57"))
                {

                    var itemcode = (itemEvent.CurrentForm.Items.Item("40").Specific as EditText).Value;
                    // The revision comes from a shared holder under
                    // "additionalBatchDetails"/"revision", so its value depends on what other code
                    // stored there before this press.
                    var revision = FormDataHolder.GetResource("additionalBatchDetails", "revision");
                    if (!string.IsNullOrEmpty(revision))
                    {
                        // Only the branch with a stored revision checks that a bill of materials
                        // exists; the default-revision branch opens the form whenever a revision
                        // code is found.
                        if (ItemUtils.Technology.BillOfMaterialExists(string.Empty, itemcode, string.Empty, false))
                        {
                            FormOpener.OpenBillOfMaterials(itemcode, revision);
                            // Cancelling the bubble happens only when a form was opened, so if no
                            // revision or bill of materials is found, SAP's standard action for
                            // item "57" still runs.
                            SetBubbleEvent(false);
                        }
                    }
                    else
                    {
                        var revisionCode = ItemUtils.ItemDetails.GetDefaultRevision(string.Empty, itemcode).Code;
                        if (!string.IsNullOrEmpty(revisionCode))
                        {
                            FormOpener.OpenBillOfMaterials(itemcode, revisionCode, false);
                            SetBubbleEvent(false);
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The batch selector sets this flag before opening the form; without it the form
                // is hidden through both Visible and VisibleEx.
                if (!BachSelectorEventHandler.OpenGenerateBatches)
                {
                    itemEvent.CurrentForm.Visible = false;
                    itemEvent.CurrentForm.VisibleEx = false;
                }
                else
                {
                    var dsParentType = itemEvent.CurrentForm.DataSources.UserDataSources.Add("ParentType", BoDataType.dt_SHORT_TEXT, 100);
                    var dsParentForm = itemEvent.CurrentForm.DataSources.UserDataSources.Add("ParentForm", BoDataType.dt_SHORT_TEXT, 100);
                    dsParentType.ValueEx = BachSelectorEventHandler.ParentFormType;
                    dsParentForm.ValueEx = BachSelectorEventHandler.ParentFormUID;
                    // The flag is cleared once it has been used, so the next "65053" form is
                    // hidden unless the selector sets the flag again. The parent type and UID
                    // fields are not cleared.
                    BachSelectorEventHandler.OpenGenerateBatches = false;
                    Items items = itemEvent.CurrentForm.Items;
                    var item = items.Item("40");
                    EditText itemElement = item.Specific;
                    var itemCode = itemElement.Value;
                    var itemItem = items.Item("48");
                    Matrix grid = itemItem.Specific;

                    try
                    {
                        // The batch list is stored under the parent form's UID, so it can only be
                        // found while ParentFormUID still names the form that stored it.
                        List<BatchGeneratorMenuEventHandler.BatchGenerateItem> list = FormDataHolder.GetResource(BachSelectorEventHandler.ParentFormUID, "BatchData");

                        if (list != null)
                        {

                            // A row must match both the item code shown in field "40" and the
                            // document line picked in the selector; only the first match is used.
                            var batchGenerateItem = list.FirstOrDefault(p => p.ItemCode == itemCode
                                                                             &&
                                                                             p.DocLine ==
                                                                             BachSelectorEventHandler.SelectedDocLineNum);

                            // With no match, the matrix keeps its loaded values. Cell row 1 is the
                            // first row, because matrix rows start at 1.
                            if (batchGenerateItem != null)
                            {
                                (grid.Columns.Item("U_Revision").Cells.Item(1).Specific as EditText).Value = batchGenerateItem.Revision;
                                (grid.Columns.Item("U_RevisionDesc").Cells.Item(1).Specific as EditText).Value = batchGenerateItem.RevisionDscRiption;
                            }

                        }
                    }
                    finally
                    {
                        // The finally block releases the COM wrappers even when the lookup or the
                        // cell writes throw.
                        Memory.ReleaseComObject(grid, itemItem, itemElement, item, items);
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "65053";
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "act_bcb" && itemEvent.ItemChanged)
                {
                    Form form = itemEvent.CurrentForm;
                    ButtonCombo comboItem = form.Items.Item("act_bcb").Specific;
                    // The selected value is read before the caption is reset, and the reset puts
                    // the translated prompt back on the combo for the next selection.
                    var selected = comboItem.Selected.Value.Trim();
                    comboItem.Caption= Translation.GetTranslatedMessage("DORBEFEN_YouCanAlso");
                    if (selected == "DORBEFEN_OPEN")
                    {
                        var ds = form.DataSources.DBDataSources.Item("OBTN");
                        var itemcode= ds.GetValue("ItemCode", 0).Trim();
                        // SysNumber is read from the data source as a string, so a non-numeric
                        // value makes Convert.ToInt32 throw before any lookup happens.
                        var syscnt = Convert.ToInt32(ds.GetValue("SysNumber",0));
                        var adtCode=GetAdtCode(itemcode,syscnt);
                        // When no @DORBEFEN_OABT row exists for the batch, the user gets a short
                        // error on the status bar and no form opens.
                        if (string.IsNullOrEmpty(adtCode))
                        {
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_AddtBatchNotCreated"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            return;
                        }
                        FormOpener.OpenMasterDataForm("DORBEFEN_85", adtCode, ObjectTypes.DORBEFEN_OABD, false);
                    }

                }
            }
            catch
            {
                throw;
            }
        }

        private string GetAdtCode(string ic, int sys)
        {
            var query = new QueryManager();
            query.SimpleTableName= "@DORBEFEN_OABT";
            query.SetSimpleResultFields("Code");
            query.SetSimpleWhereFields(new string[] { "U_ItemCode", "U_SysNumber" });
            using (var q=query.ExecuteSimpleParameters("",ic, sys))
            {
                return q.Fields.Item("Code").Value;
            }
        }

        /// <summary>
        /// Maps tab item UIDs to pane levels: "27"→1, "28"→2, "29"→3, "31"→4. Any other UID leaves
        /// PaneLevel unchanged, although the form is still fetched.
        /// </summary>
        private void SwitchPanel(string itemUid, string Formuid)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(Formuid);

            switch (itemUid)
            {
                case "27":
                    form.PaneLevel = 1;
                    break;

                case "28":
                    form.PaneLevel = 2;
                    break;

                case "29":
                    form.PaneLevel = 3;
                    break;
                case "31":
                    form.PaneLevel = 4;
                    break;
                default:
                    break;
            }
        }
    }
}
