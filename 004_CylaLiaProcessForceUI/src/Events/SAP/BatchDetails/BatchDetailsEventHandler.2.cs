/*
 * Handles item events on form type 65053. Pressing item 57 opens a Bill of Materials for the item
 * code in field 40 and suppresses the standard action when it does. On load, the form stays hidden
 * unless BachSelectorEventHandler.OpenGenerateBatches is set; otherwise the parent form is
 * recorded in user data sources and the first matrix row is filled from the "BatchData" list held
 * for that parent. Picking "DORBEFEN_OPEN" in the act_bcb combo looks up the additional batch
 * table record by item code and system number, then opens it or reports an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Attributes.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Globals;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Events.SAP.BatchSelector;
using CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.DataRecords;
using CylaLia.ProcessForce.API.Items;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Tools.ItemUtils;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchDetails
{
    [EnableEvent("65053")]
    class BatchDetailsEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("57")) // Button for opening Bill of Materials
            {
                string itemCode = (itemEvent.CurrentForm.Items.Item("40").Specific as SAPbouiCOM.EditText).Value;
                // The revision is read as a dynamic resource stored under
                // "additionalBatchDetails"; an empty or null value sends control to the
                // default-revision branch.
                dynamic revision = FormDataHolder.GetResource("additionalBatchDetails", "revision");
                if (!string.IsNullOrEmpty(revision))
                {
                    // The existence check passes empty strings for the other arguments, so only
                    // the item code narrows it. Bubbling is cancelled only when a form was opened;
                    // otherwise SAP handles button 57 normally.
                    if (Technology.BillOfMaterialExists(string.Empty, itemCode, string.Empty, false)) {
                        FormOpener.OpenBillOfMaterials(itemCode, revision);
                        this.SetBubbleEvent(false);
                    }
                }
                else
                {
                    // With no stored revision, the item's default revision is used, and only a
                    // non-empty code opens the form.
                    string defaultRevisionCode = ItemDetails.GetDefaultRevision(string.Empty, itemCode).Code;
                    if (!string.IsNullOrEmpty(defaultRevisionCode))
                    {
                        FormOpener.OpenBillOfMaterials(itemCode, defaultRevisionCode);
                        this.SetBubbleEvent(false);
                    }
                }
            }
        }
        
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // OpenGenerateBatches is a static one-shot flag set by the batch selector; any other
            // load of this form type is hidden through both Visible and VisibleEx.
            if (!BachSelectorEventHandler.OpenGenerateBatches)
            {
                itemEvent.CurrentForm.Visible = false;
                itemEvent.CurrentForm.VisibleEx = false;

                return;
            }
            else 
            {
                // These data sources keep the opener's form type and UID on the dialog, so later
                // handlers can find the parent after the static fields change.
                SAPbouiCOM.UserDataSource ParentTypeDS = itemEvent.CurrentForm.DataSources.UserDataSources.Add("ParentType", SAPbouiCOM.BoDataType.dt_SHORT_TEXT, 100);
                SAPbouiCOM.UserDataSource ParentFormDS = itemEvent.CurrentForm.DataSources.UserDataSources.Add("ParentForm", SAPbouiCOM.BoDataType.dt_SHORT_TEXT, 100);
                ParentTypeDS.ValueEx = BachSelectorEventHandler.ParentFormType;
                ParentFormDS.ValueEx = BachSelectorEventHandler.ParentFormUID;
                // Resetting the flag here makes the next independent open of form 65053 fall into
                // the hidden branch.
                BachSelectorEventHandler.OpenGenerateBatches = false;
                var items = itemEvent.CurrentForm.Items;

                var itemCodeItem = items.Item("40");
                SAPbouiCOM.EditText itemCodeEdit = itemCodeItem.Specific;
                string itemCode = itemCodeEdit.Value;
                var linesItem = items.Item("48");
                SAPbouiCOM.Matrix lines = linesItem.Specific;

                try
                {
                    // The batch list is stored per parent form UID, so each parent form has its
                    // own entries.
                    List<BatchGeneratorMenuEventHandler.BatchGenerateItem> myList = FormDataHolder.GetResource(BachSelectorEventHandler.ParentFormUID, "BatchData");

                    if (myList != null)
                    {
                        // An entry matches only when both the item code and the document line
                        // chosen in the selector agree; of several matches, only the first is
                        // used, and it fills row 1.
                        var firstItem = myList.FirstOrDefault(p => p.ItemCode == itemCode && p.DocLine== BachSelectorEventHandler.SelectedDocLineNum);
                        if(firstItem != null)
                        {
                            (lines.Columns.Item("U_Revision").Cells.Item(1).Specific as SAPbouiCOM.EditText).Value = firstItem.Revision;
                            (lines.Columns.Item("U_RevisionDesc").Cells.Item(1).Specific as SAPbouiCOM.EditText).Value = firstItem.RevisionDscRiption;
                        }
                    }
                }
                finally
                {
                    // The finally block releases the COM wrappers even when a lookup or cell write
                    // throws.
                    Memory.ReleaseComObject(lines, linesItem, itemCodeEdit, itemCodeItem, items);
                }
            }
        }

        /// <summary>
        /// Restricts this handler to form type 65053, matching the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "65053";
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // ItemChanged keeps the action from running when the combo is re-selected without a
            // change.
            if (itemEvent.ItemUID == "act_bcb" && itemEvent.ItemChanged)
            {
                SAPbouiCOM.Form dialogForm = itemEvent.CurrentForm;
                SAPbouiCOM.ButtonCombo actionsCombobox = dialogForm.Items.Item("act_bcb").Specific;
                var selectedElement = actionsCombobox.Selected.Value.Trim();
                // The caption is reset to the translated prompt after every pick, so the button
                // combo keeps its label instead of showing the chosen action.
                actionsCombobox.Caption = Translation.GetTranslatedMessage("DORBEFEN_YouCanAlso");

                if (selectedElement == "DORBEFEN_OPEN")
                {
                    var DBDS = dialogForm.DataSources.DBDataSources.Item("OBTN");
                    var itemCode = DBDS.GetValue("ItemCode", 0).Trim();
                    // SysNumber comes back as a string; Convert.ToInt32 throws on a non-numeric
                    // value.
                    var sysNumber = Convert.ToInt32(DBDS.GetValue("SysNumber", 0));
                    string tmpAdditionalTableCode = GetAdtCode(itemCode, sysNumber);

                    if (string.IsNullOrEmpty(tmpAdditionalTableCode))
                    {
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddtBatchNotCreated"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        return;
                    }
                    else
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_85", tmpAdditionalTableCode, ObjectTypes.BatchAdditionalTable, false);
                }

            }
        }
        private String GetAdtCode(String ic, int sys)
        {
            QueryManager qM = new QueryManager();
            qM.SimpleTableName = "@DORBEFEN_OABT";
            qM.SetSimpleResultFields(new string[] { "Code" });
            qM.SetSimpleWhereFields(new string[] { "U_ItemCode", "U_SysNumber" });
            using (var recordset = qM.ExecuteSimpleParameters("", ic, sys))
            {
                return recordset.Fields.Item("Code").Value;
            }
        }
        /// <summary>
        /// Maps folder items 27, 28, 29 and 31 to pane levels 1 to 4 on the form found by Formuid;
        /// any other UID leaves the pane unchanged.
        /// </summary>
        void SwitchPanel(string itemUid, string Formuid)
        {
            SAPbouiCOM.Form f = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(Formuid);
            switch (itemUid)
            {
                case "27":
                    f.PaneLevel = 1;
                    break;
                case "28":
                    f.PaneLevel = 2;
                    break;
                case "29":
                    f.PaneLevel = 3;
                    break;
                case "31":
                    f.PaneLevel = 4;
                    break;
                default:
                    break;
            }
        }
    }


}
