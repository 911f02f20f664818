/*
 * Handles SAP Business One UI events for forms of type "DORBEFEN_ItemPrp", keeping the group and
 * subgroup combos, the word matrix and the linked master data forms in step. Most handlers follow
 * one pattern: they create an empty item property document through the UDO factory, fill it from
 * the form with LoadFromForm, change it, and write it back with LoadToForm. Link and matrix-link
 * handlers open other forms and call SetBubbleEvent(false) so the default link action does not
 * also run. The menu handler resets the combo valid values when menu 1282 or 1281 fires.
 */
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Custom.ItemProperty;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Native;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    [EnableEvent("DORBEFEN_ItemPrp")]
    class ItemPropertyEventHandler : ApplicationItemEvent
    {
        public ItemPropertyEventHandler() : base()
        {
            // Only changes in these two items trigger the form refresh in OnValidateAfter. Other
            // edited items are ignored there.
            controlsToValidate = new List<string>();
            controlsToValidate.Add("prpCodTbx");
            controlsToValidate.Add("iprWrdMtx");

            // Resize layout is read from the form XML when the handler is built, before any resize
            // event arrives.
            InitializeFormResizeInfo();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Both link buttons open the group's master data form. The subgroup link also goes by
            // U_GrpCode, not by the subgroup line.
            if (itemEvent.ItemUID == "grpCodLnk" || itemEvent.ItemUID == "subLNoLnk")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                IItemProperty itemProperty = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_PR_PF_ITEM_PROPERTY) as IItemProperty;
                (itemProperty as UIUDOBean).LoadFromForm(form);

                // With no group code, no form opens and the press bubbles on as normal.
                if (!string.IsNullOrEmpty(itemProperty.U_GrpCode))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_30", itemProperty.U_GrpCode, true);
                    SetBubbleEvent(false);
                }
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the word code column of the word matrix is handled. Other matrix links keep
            // their default behaviour.
            if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                try
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    IItemProperty itemProperty = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_PR_PF_ITEM_PROPERTY) as IItemProperty;
                    (itemProperty as UIUDOBean).LoadFromForm(form);
                    ((IUDOChildBean)itemProperty.Words).SetCurrentLine(itemEvent.Row - 1);
                    // The matrix holds U_WordCode, but the master data form is opened by the word
                    // table's Code key, so the value is translated first.
                    string wordCode = GetWordCode(itemProperty.Words.U_WordCode);

                    if (!string.IsNullOrEmpty(wordCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_34", wordCode, false);
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    // Runs even when no code is found or an exception propagates, so the built-in
                    // link action is always suppressed for this column.
                    SetBubbleEvent(false);
                }
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;

            try
            {
                // The "Load" user data source works as a counter of matrix loads to swallow. A
                // value of 2 blocks the next two loads, lowering it to 1 and then 0, after which
                // loads pass through.
                int usrNavLoad = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                // A missing data source or a non-numeric value throws, is caught below, and the
                // load goes ahead unblocked.
                if (usrNavLoad > 0)
                {
                    form.DataSources.UserDataSources.Item("Load").Value = (usrNavLoad - 1).ToString();
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;

            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
            {
                // The filter is applied again each time, just before the word list opens.
                form.ChooseFromLists.Item("CFL_WordCode").SetConditions(SetCflConditions());
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grpCodCmb")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops the form from repainting while the combo values and the bean
                    // are rewritten. The finally block unfreezes it even on error.
                    form.Freeze(true);
                    SAPbouiCOM.ComboBox grpCodCmb = form.Items.Item("grpCodCmb").Specific as SAPbouiCOM.ComboBox;
                    SAPbouiCOM.ComboBox subLNoCmb = form.Items.Item("subLNoCmb").Specific as SAPbouiCOM.ComboBox;

                    if (!string.IsNullOrEmpty(grpCodCmb.Selected.Value))
                    {
                        // Refills the subgroup combo with the values for the newly chosen group.
                        ItemPropertyTools.SetSubgroupValidValues(grpCodCmb.Selected.Value, subLNoCmb);
                        IItemProperty itemProperty = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_PR_PF_ITEM_PROPERTY) as IItemProperty;
                        (itemProperty as UIUDOBean).LoadFromForm(form);
                        // Resets the subgroup line to 0 so a subgroup from the previous group does
                        // not stay selected.
                        itemProperty.U_SubGrpLineNo = 0;
                        (itemProperty as UIUDOBean).LoadToForm(form);
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs only for a real change in one of the registered controls. Unchanged validations
            // do nothing.
            if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                IItemProperty itemProperty = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_PR_PF_ITEM_PROPERTY) as IItemProperty;
                try
                {
                    form.Freeze(true);
                    (itemProperty as UIUDOBean).LoadFromForm(form);
                    (itemProperty as UIUDOBean).LoadToForm(form);
                }
                catch (Exception e)
                {
                    // Refresh errors go to the status bar instead of being thrown, so validation
                    // is not interrupted.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormRefreshError", e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            SAPbouiCOM.Items items = form.Items;

            SAPbouiCOM.Item wordBox = items.Item("iprWrdRct");
            SAPbouiCOM.Item matrix = items.Item("iprWrdMtx");

            try
            {
                // Keeps the frame rectangle 10 units larger than the matrix in both height and
                // width.
                wordBox.Height = matrix.Height + 10;
                wordBox.Width = matrix.Width + 10;
            }
            finally
            {
                // Releases every COM reference taken here, including the form, whether or not the
                // resize succeeded.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(wordBox);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            SAPbouiCOM.Form form = itemEvent.CurrentForm;

            // SelectedObjects is null when the list closes without a selection. Then nothing
            // changes.
            if (cflEvent.SelectedObjects != null)
            {
                IItemProperty itemProperty = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_PR_PF_ITEM_PROPERTY) as IItemProperty;
                (itemProperty as UIUDOBean).LoadFromForm(form);

                if (cflEvent.ChooseFromListUID == "CFL_WordCode")
                {
                    for (int i = 0; i < cflEvent.SelectedObjects.Rows.Count; i++)
                    {
                        string selectedWordCode = cflEvent.SelectedObjects.GetValue("U_WordCode", i);

                        if (i == 0) // for first row use current line
                        {
                            ((IUDOChildBean)itemProperty.Words).SetCurrentLine(((cflEvent.Row - 1) + i));
                        }
                        else
                        {
                            ((IUDOChildBean)itemProperty.Words).Add();
                        }

                        // Writes into whichever child line is current after the selection or Add
                        // above.
                        itemProperty.Words.U_WordCode = selectedWordCode;
                    }

                    (itemProperty as UIUDOBean).LoadToForm(form);

                    // Switching to update mode makes the form treat the new words as unsaved
                    // changes. Add mode is left as it is.
                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            if (menuEvent.MenuUID == "1282")
            {
                SAPbouiCOM.Form form = menuEvent.CurrentForm;
                try
                {
                    // Guards against a form that has no items yet, where looking up the combos
                    // would fail.
                    if (form.Items.Count > 0)
                    {
                        ComboBox grpCodCmb = form.Items.Item("grpCodCmb").Specific as ComboBox;
                        ComboBox subLNoCmb = form.Items.Item("subLNoCmb").Specific as ComboBox;

                        if (grpCodCmb != null && subLNoCmb != null)
                        {
                            // Refills the group combo, while the subgroup combo is emptied until a
                            // group is chosen.
                            ItemPropertyTools.SetGroupValidValues(grpCodCmb);

                            // Values are removed from the last index downward, so the indexes
                            // still to be removed stay valid.
                            for (int i = subLNoCmb.ValidValues.Count; i > 0; i--)
                            {
                                subLNoCmb.ValidValues.Remove((i - 1), SAPbouiCOM.BoSearchKey.psk_Index);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            else if (menuEvent.MenuUID == "1281")
            {
                SAPbouiCOM.Form form = menuEvent.CurrentForm;
                try
                {
                    ComboBox grpCodCmb = form.Items.Item("grpCodCmb").Specific as ComboBox;
                    ComboBox subLNoCmb = form.Items.Item("subLNoCmb").Specific as ComboBox;

                    if (grpCodCmb != null && subLNoCmb != null)
                    {
                        // For menu 1281, both combos are emptied, with neither refilled.
                        for (int i = grpCodCmb.ValidValues.Count; i > 0; i--)
                        {
                            grpCodCmb.ValidValues.Remove((i - 1), SAPbouiCOM.BoSearchKey.psk_Index);
                        }

                        for (int i = subLNoCmb.ValidValues.Count; i > 0; i--)
                        {
                            subLNoCmb.ValidValues.Remove((i - 1), SAPbouiCOM.BoSearchKey.psk_Index);
                        }
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This handler processes only events from forms of this type.
            return (itemEvent.FormTypeEx == "DORBEFEN_ItemPrp");
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Passes activation on to the business partner relations form logic.
            BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }

        public void InitializeFormResizeInfo()
        {
            // The path is relative to the process's current directory, so it depends on where the
            // add-on is started.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemProperty\\DORBEFEN_ItemPropertyForm.xml");
        }

        private string GetWordCode(string wordCode)
        {
            // An empty code returns empty without querying, so the caller opens no form.
            if (string.IsNullOrEmpty(wordCode))
            {
                return string.Empty;
            }

            QueryManager recordset = new QueryManager();
            recordset.SimpleTableName = "@DORBEFEN_OWRD";
            recordset.SetSimpleResultFields("Code");
            recordset.SetSimpleWhereFields("U_WordCode");
            // Looks up Code in @DORBEFEN_OWRD where U_WordCode equals the given value, and reads
            // the first returned record.
            using (CTRecordset rs = recordset.ExecuteSimpleParameters(string.Empty, wordCode))
            {
                // No matching word gives an empty string, so the caller opens nothing.
                if (rs.RecordCount == 0)
                {
                    return string.Empty;
                }

                return rs.Fields.Item("Code").Value;
            }
        }

        private SAPbouiCOM.Conditions SetCflConditions()
        {
            try
            {
                // Builds one bracketed condition, U_ItemProp equal to "Y", which limits the word
                // list to rows with that flag.
                SAPbouiCOM.Conditions conditions = new SAPbouiCOM.Conditions();
                SAPbouiCOM.Condition condition = conditions.Add();
                condition.BracketOpenNum = 1;
                condition.Alias = "U_ItemProp";
                condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                condition.CondVal = "Y";
                condition.BracketCloseNum = 1;
                return conditions;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
