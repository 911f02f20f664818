/*
 * Handles the UI events of forms of type DORBEFEN_ItemPrp, keeping their group and subgroup combo
 * boxes and their word matrix in step with an item-property document. Most handlers share one
 * round trip: an empty IItemProperty is created through UdoFactoryClass, LoadFromForm copies the
 * form's current values into it, the document is changed, and LoadToForm writes it back. Those
 * write-backs usually run between Freeze(true) and Freeze(false). Link presses on the group code
 * and on word-code cells open the related master-data forms and cancel the default link handling
 * with SetBubbleEvent(false). The constructor builds the control list that OnValidateAfter checks,
 * and it loads the resize layout from a form XML file.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.ProcessForce.API.Documents.ItemProperty.Words;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.ItemProperty;
using SAPbouiCOM;

using System;
using System.Collections.Generic;
using System.Linq;
using Form = SAPbouiCOM.Form;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    [EnableEvent("DORBEFEN_ItemPrp")]
    class ItemPropertyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Fills controlsToValidate, which OnValidateAfter uses as its filter, and then loads the
        /// resize info. Any exception from reading the layout file propagates out of the
        /// constructor.
        /// </summary>
        public ItemPropertyEventHandler()
        {
            controlsToValidate = new List<string>();
            controlsToValidate.Add("prpCodTbx");
            controlsToValidate.Add("iprWrdMtx");

            InitializeFormResizeInfo();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both the group-code link and the subgroup-line link open the same group
                // master-data form, keyed by the document's U_GrpCode.
                if (itemEvent.ItemUID == "grpCodLnk" || itemEvent.ItemUID == "subLNoLnk")
                {
                    Form oForm = itemEvent.CurrentForm;
                    IItemProperty itemPropertyDoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                    (itemPropertyDoc as UIUDOBean).LoadFromForm(oForm);
                    if (!String.IsNullOrEmpty(itemPropertyDoc.U_GrpCode))
                    {
                        // Bubbling is cancelled only when a group code exists. With an empty code,
                        // the default link handling still runs.
                        FormOpener.OpenMasterDataForm("DORBEFEN_30", itemPropertyDoc.U_GrpCode, true);
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }


        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the word-code column of the word matrix is handled. Links in other columns
                // or items keep their default behaviour.
                if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
                {
                    try
                    {
                        Form oForm = itemEvent.CurrentForm;
                        IItemProperty itemPropertyDoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                        (itemPropertyDoc as UIUDOBean).LoadFromForm(oForm);
                        itemPropertyDoc.Words.SetCurrentLine(itemEvent.Row - 1);
                        // The cell holds U_WordCode, which GetWordCode turns into the record's
                        // Code, the key passed to OpenMasterDataForm.
                        var wordCode = GetWordCode(itemPropertyDoc.Words.U_WordCode);
                        if (!String.IsNullOrEmpty(wordCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_34", wordCode, false);
                        }
                    }
                    catch (Exception exc)
                    {
                        throw exc;
                    }
                    finally
                    {
                        // Because this sits in finally, the default link is suppressed for every
                        // press on this column, even when no code is found or the lookup throws.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form oForm = itemEvent.CurrentForm;

                try
                {
                    // The "Load" user data source works as a count of matrix loads to skip. A
                    // value of 2 cancels the next two loads (2 to 1, then 1 to 0), and later loads
                    // bubble normally. A missing or non-numeric value is swallowed by the empty
                    // catch, and the load proceeds.
                    var currentLoads = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);

                    if (currentLoads > 0)
                    {
                        oForm.DataSources.UserDataSources.Item("Load").Value = (currentLoads - 1).ToString();
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception) { }

            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form oForm = itemEvent.CurrentForm;

                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
                {
                    // The conditions are rebuilt and applied every time CFL_WordCode opens, so the
                    // list is always filtered by SetCflConditions.
                    oForm.ChooseFromLists.Item("CFL_WordCode").SetConditions(SetCflConditions());
                }
            }

            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "grpCodCmb")
                {
                    Form oForm = itemEvent.CurrentForm;
                    try
                    {
                        oForm.Freeze(true);

                        ComboBox cbGrpCode = oForm.Items.Item("grpCodCmb").Specific as ComboBox;
                        ComboBox cbSubGrpLineNo = oForm.Items.Item("subLNoCmb").Specific as ComboBox;

                        if (!String.IsNullOrEmpty(cbGrpCode.Selected.Value))
                        {

                            // Refills the subgroup combo with the values that belong to the newly
                            // selected group before the document is reloaded.
                            ItemPropertyTools.SetSubgroupValidValues(cbGrpCode.Selected.Value, cbSubGrpLineNo);
                            IItemProperty itemPropertyDoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                            (itemPropertyDoc as UIUDOBean).LoadFromForm(oForm);
                            // Resets the subgroup line number to 0 and writes the document back,
                            // which clears any subgroup chosen under the previous group.
                            itemPropertyDoc.U_SubGrpLineNo = 0;
                            (itemPropertyDoc as UIUDOBean).LoadToForm(oForm);
                        }
                    }
                    catch (Exception exc)
                    {
                        throw;
                    }
                    finally
                    {
                        // Unfreezing in finally means the form is not left frozen when refilling
                        // or reloading throws.
                        oForm.Freeze(false);
                    }
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Refreshes only when the control's content actually changed and the control is
                // the property code textbox or the word matrix.
                if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form oForm = itemEvent.CurrentForm;
                    IItemProperty itemPropertyDoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;

                    try
                    {
                        oForm.Freeze(true);
                        (itemPropertyDoc as UIUDOBean).LoadFromForm(oForm);
                        (itemPropertyDoc as UIUDOBean).LoadToForm(oForm);
                    }
                    catch (Exception exc)
                    {
                        // A failed refresh is shown in the status bar rather than rethrown, so the
                        // validate event itself still completes.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormRefreshError", exc.Message);
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                Items items = form.Items;
                Item background = items.Item("iprWrdRct");
                Item grid = items.Item("iprWrdMtx");

                try
                {
                    // Keeps the background rectangle 10 units larger than the matrix in each
                    // direction. For example, a 400×200 matrix gives a 410×210 rectangle.
                    background.Height = grid.Height + 10;
                    background.Width = grid.Width + 10;

                }
                finally
                {
                    // Releases the COM references obtained above, including the form, whether or
                    // not resizing succeeded.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(grid);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(background);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
                Form oForm = itemEvent.CurrentForm;

                // When no selection comes back, the document is neither loaded nor written.
                if (cflEvent.SelectedObjects != null)
                {
                    IItemProperty itemPropertyDoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;

                    (itemPropertyDoc as UIUDOBean).LoadFromForm(oForm);

                    if (cflEvent.ChooseFromListUID == "CFL_WordCode")
                    {
                        for (int i = 0; i < cflEvent.SelectedObjects.Rows.Count; i++)
                        {
                            var wordCode = (string)cflEvent.SelectedObjects.GetValue("U_WordCode", i);

                            if (i == 0)
                            {
                                // Inside this branch i is always 0, so this selects line
                                // cflEvent.Row - 1.
                                itemPropertyDoc.Words.SetCurrentLine(cflEvent.Row - 1 + i);
                            }
                            else
                            {
                                itemPropertyDoc.Words.Add();
                            }

                            itemPropertyDoc.Words.U_WordCode = wordCode;
                        }

                        (itemPropertyDoc as UIUDOBean).LoadToForm(oForm);

                        // Marks the form as changed so the new words can be saved, but leaves add
                        // mode unchanged.
                        if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                    }
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // For menu 1282 the group combo is refilled and the subgroup combo is emptied. For
                // menu 1281 both combos are emptied.
                if (menuEvent.MenuUID == "1282")
                {
                    Form oForm = menuEvent.CurrentForm;
                    try
                    {
                        // The combo lookups run only when the form already has items.
                        if (oForm.Items.Count > 0)
                        {
                            SAPbouiCOM.ComboBox cbGrpCode = oForm.Items.Item("grpCodCmb").Specific as SAPbouiCOM.ComboBox;
                            SAPbouiCOM.ComboBox cbSubGrpLineNo = oForm.Items.Item("subLNoCmb").Specific as SAPbouiCOM.ComboBox;
                            if (cbGrpCode != null && cbSubGrpLineNo != null)
                            {
                                ItemPropertyTools.SetGroupValidValues(cbGrpCode);

                                // Removing by index from the last value down keeps the remaining
                                // indices valid. With 3 values, indices 2, 1 and 0 are removed in
                                // that order.
                                for (int i = cbSubGrpLineNo.ValidValues.Count; i > 0; i--)
                                {
                                    cbSubGrpLineNo.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                                }
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        throw (exc);
                    }
                }
                else if (menuEvent.MenuUID == "1281")
                {
                    Form oForm = menuEvent.CurrentForm;
                    try
                    {
                        ComboBox cbGrpCode = oForm.Items.Item("grpCodCmb").Specific as ComboBox;
                        ComboBox cbSubGrpLineNo = oForm.Items.Item("subLNoCmb").Specific as ComboBox;
                        if (cbGrpCode != null && cbSubGrpLineNo != null)
                        {
                            // Empties the group combo the same way, from the last index down to 0.
                            for (int i = cbGrpCode.ValidValues.Count; i > 0; i--)
                            {
                                cbGrpCode.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                            }

                            for (int i = cbSubGrpLineNo.ValidValues.Count; i > 0; i--)
                            {
                                cbSubGrpLineNo.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        throw (exc);
                    }
                }

            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Restricts this handler to events raised by forms whose FormTypeEx is
            // DORBEFEN_ItemPrp.
            bool result = itemEvent.FormTypeEx == "DORBEFEN_ItemPrp";
            return result;
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Passes every activation of this form on to
                // BusinessPartnerRelationsForm.OnParentFormActivate with the same event.
                Forms.Custom.BusinessPartnerRelations.BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
            }
            catch (Exception exc)
            {
                throw;
            }
        }
       public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout path is built from the process's current directory, so the XML file
                // must exist under UI\Forms\Custom\ItemProperty relative to the working directory.
                formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemProperty\\DORBEFEN_ItemPropertyForm.xml");
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        private string GetWordCode(string wordCode)
        {

            if (String.IsNullOrEmpty(wordCode))
            {
                return String.Empty;
            }

            QueryManager qM = new QueryManager();
            qM.SimpleTableName = "@DORBEFEN_OWRD";
            qM.SetSimpleResultFields(new string[] { "Code" });
            qM.SetSimpleWhereFields(new string[] { "U_WordCode" });

            // U_WordCode is the single where field and wordCode is its value. The using block
            // disposes the recordset on every return path.
            using (var rs = qM.ExecuteSimpleParameters("", wordCode))

            {
                if (rs.RecordCount == 0)
                    return String.Empty;

                // Returns the Code field of the recordset's current row.
                return rs.Fields.Item("Code").Value;

            }

        }

        /// <summary>
        /// Builds one bracketed condition, U_ItemProp equal to "Y", so the word list offers only
        /// records whose U_ItemProp holds that value.
        /// </summary>
        private SAPbouiCOM.Conditions SetCflConditions()
        {
            try
            {
                SAPbouiCOM.Conditions conditions = new SAPbouiCOM.Conditions();
                SAPbouiCOM.Condition condition = conditions.Add();
                condition.BracketOpenNum = 1;
                condition.Alias = "U_ItemProp";
                condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                condition.CondVal = "Y";
                condition.BracketCloseNum = 1;

                return conditions;
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }
    }
}
