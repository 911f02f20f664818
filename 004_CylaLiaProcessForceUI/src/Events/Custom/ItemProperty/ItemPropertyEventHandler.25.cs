/*
 * Handles UI events for forms of type DORBEFEN_ItemPrp, which edit an item property made of a
 * group, a subgroup and a matrix of words. Most handlers create an IItemProperty document through
 * UdoFactoryClass, fill it from the form with LoadFromForm, change it, and write it back with
 * LoadToForm, so the form's data sources are the only state carried from one event to the next.
 * Before-handlers call SetBubbleEvent(false) when they take over an action, such as opening a
 * linked master data form or skipping a matrix load. The group and subgroup combo boxes are kept
 * in step on group selection and on menus 1281 and 1282, and the word choose-from-list is filtered
 * and its picks are written into the Words lines.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    /// <summary>
    /// The attribute and HandleEvent together tie this handler to the DORBEFEN_ItemPrp form type.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemPrp")]
    class ItemPropertyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Only items listed in controlsToValidate trigger the form refresh in OnValidateAfter.
        /// </summary>
        public ItemPropertyEventHandler()
        {
            this.controlsToValidate = new List<string>();
            this.controlsToValidate.Add("prpCodTbx");
            this.controlsToValidate.Add("iprWrdMtx");
            // The resize info depends on the layout XML, so it is set up once per handler
            // instance.
            this.InitializeFormResizeInfo();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The group and subgroup link buttons both open the group record, because the subgroup
            // belongs to the group.
            if (itemEvent.ItemUID == "grpCodLnk" || itemEvent.ItemUID == "subLNoLnk")
            {
                SAPbouiCOM.Form sapForm = itemEvent.CurrentForm;
                IItemProperty obj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DataItems_Property_CT) as IItemProperty;
                (obj as UIUDOBean).LoadFromForm(sapForm);
                // With an empty group code nothing opens and the event bubbles on as usual.
                if (!string.IsNullOrEmpty(obj.U_GrpCode))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_30", obj.U_GrpCode, true);
                    SetBubbleEvent(false);
                }
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the link arrow in the word code column is handled; other matrix links keep
            // their default behaviour.
            if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                try
                {
                    SAPbouiCOM.Form sapForm = itemEvent.CurrentForm;
                    IItemProperty obj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DataItems_Property_CT) as IItemProperty;
                    (obj as UIUDOBean).LoadFromForm(sapForm);
                    obj.Words.SetCurrentLine(itemEvent.Row - 1);
                    // The matrix holds U_WordCode, but the master data form is opened by its Code,
                    // so GetWordCode maps one to the other.
                    string wordCode = GetWordCode(obj.Words.U_WordCode);
                    if (!string.IsNullOrEmpty(wordCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_34", wordCode, false);
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    // The default link action is cancelled in every case, even when no Code is
                    // found or an exception is thrown.
                    SetBubbleEvent(false);
                }
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form sapForm = itemEvent.CurrentForm;
            try
            {
                // "Load" is a counter kept in a user data source; a value that Convert cannot
                // parse as an integer throws and is ignored by the empty catch, so the load then
                // goes ahead.
                int num1 = Convert.ToInt32(sapForm.DataSources.UserDataSources.Item("Load").Value);
                // Each positive count skips one matrix load and lowers the count: with "2" the
                // next load is skipped and the value becomes "1", the one after is skipped and it
                // becomes "0", and loads then run normally.
                if (num1 > 0)
                {
                    SAPbouiCOM.UserDataSource userDataSource = sapForm.DataSources.UserDataSources.Item("Load");
                    int num2 = num1 - 1;
                    string str = num2.ToString();
                    userDataSource.Value = str;
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form sapForm = itemEvent.CurrentForm;
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
            {
                // The filter is set again each time before the word list opens, so it limits that
                // list to rows where U_ItemProp is Y.
                sapForm.ChooseFromLists.Item("CFL_WordCode").SetConditions(SetCflConditions());
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grpCodCmb")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops the form from repainting while both combos and the bound data
                    // change; the finally block unfreezes it even when an error is thrown.
                    form.Freeze(true);
                    SAPbouiCOM.ComboBox comboBox1 = form.Items.Item("grpCodCmb").Specific as SAPbouiCOM.ComboBox;
                    SAPbouiCOM.ComboBox comboBox2 = form.Items.Item("subLNoCmb").Specific as SAPbouiCOM.ComboBox;
                    if (!string.IsNullOrEmpty(comboBox1.Selected.Value))
                    {
                        // The subgroup combo is refilled only with the subgroups of the selected
                        // group.
                        ItemPropertyTools.SetSubgroupValidValues(comboBox1.Selected.Value, comboBox2);
                        IItemProperty obj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DataItems_Property_CT) as IItemProperty;
                        (obj as UIUDOBean).LoadFromForm(form);
                        // Setting U_SubGrpLineNo to 0 clears the subgroup chosen under the
                        // previous group, since it may not exist in the new one.
                        obj.U_SubGrpLineNo = 0;
                        (obj as UIUDOBean).LoadToForm(form);
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only changed values in the property code box and the words matrix lead to a refresh.
            if (itemEvent.ItemChanged && this.controlsToValidate.Contains(itemEvent.ItemUID))
            {
                SAPbouiCOM.Form sapForm = itemEvent.CurrentForm;
                IItemProperty obj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DataItems_Property_CT) as IItemProperty;
                try
                {
                    // The data is read from the form and written straight back, so whatever
                    // LoadToForm produces from the new value is shown on the form.
                    sapForm.Freeze(true);
                    (obj as UIUDOBean).LoadFromForm(sapForm);
                    (obj as UIUDOBean).LoadToForm(sapForm);
                }
                catch (Exception ex)
                {
                    // Errors are shown on the status bar and not rethrown, so a failed refresh
                    // does not break the event chain.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormRefreshError", ex.Message);
                }
                finally
                {
                    sapForm.Freeze(false);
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
            SAPbouiCOM.Item obj1 = items.Item("iprWrdRct");
            SAPbouiCOM.Item obj2 = items.Item("iprWrdMtx");
            try
            {
                // The rectangle around the matrix is kept 10 units taller and wider than the
                // matrix after every resize.
                obj1.Height = obj2.Height + 10;
                obj1.Width = obj2.Width + 10;
            }
            finally
            {
                // The COM references are released in the finally block, in reverse order of
                // acquisition, so they are freed even if setting a size fails.
                Memory.ReleaseComObject((object)obj2);
                Memory.ReleaseComObject((object)obj1);
                Memory.ReleaseComObject((object)items);
                Memory.ReleaseComObject((object)form);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            SAPbouiCOM.Form sapForm = itemEvent.CurrentForm;
            // SelectedObjects is null when the list is closed without a pick; the form is then
            // left unchanged.
            if (cflEvent.SelectedObjects != null)
            {
                IItemProperty obj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DataItems_Property_CT) as IItemProperty;
                (obj as UIUDOBean).LoadFromForm(sapForm);
                if (cflEvent.ChooseFromListUID == "CFL_WordCode")
                {
                    for (int index = 0; index < cflEvent.SelectedObjects.Rows.Count; ++index)
                    {
                        string str = cflEvent.SelectedObjects.GetValue("U_WordCode", index);
                        if (index == 0)
                        {
                            obj.Words.SetCurrentLine(cflEvent.Row - 1 + index);
                        }
                        else
                        {
                            obj.Words.Add();
                        }
                        obj.Words.U_WordCode = str;
                    }
                    (obj as UIUDOBean).LoadToForm(sapForm);
                    // Outside add mode, switching to update mode marks the form as changed so the
                    // new words can be saved.
                    if (sapForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                    {
                        sapForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            if (menuEvent.MenuUID == "1282")
            {
                SAPbouiCOM.Form sapForm = menuEvent.CurrentForm;
                try
                {
                    // The Items.Count check skips forms that have no items yet, before "grpCodCmb"
                    // is looked up.
                    if (sapForm.Items.Count > 0)
                    {
                        SAPbouiCOM.ComboBox comboBox1 = sapForm.Items.Item("grpCodCmb").Specific as SAPbouiCOM.ComboBox;
                        SAPbouiCOM.ComboBox comboBox2 = sapForm.Items.Item("subLNoCmb").Specific as SAPbouiCOM.ComboBox;
                        if (comboBox1 != null && comboBox2 != null)
                        {
                            // On menu 1282 the group combo is refilled and the subgroup combo is
                            // emptied until a group is chosen.
                            ItemPropertyTools.SetGroupValidValues(comboBox1);
                            // Values are removed from the last index down to 0, so each removal
                            // leaves the remaining indexes valid.
                            for (int index = comboBox2.ValidValues.Count; index > 0; --index)
                            {
                                comboBox2.ValidValues.Remove(index - 1, SAPbouiCOM.BoSearchKey.psk_Index);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else if (menuEvent.MenuUID == "1281")
            {
                SAPbouiCOM.Form sapForm = menuEvent.CurrentForm;
                try
                {
                    // On menu 1281 both combos are emptied of all their values.
                    SAPbouiCOM.ComboBox comboBox1 = sapForm.Items.Item("grpCodCmb").Specific as SAPbouiCOM.ComboBox;
                    SAPbouiCOM.ComboBox comboBox2 = sapForm.Items.Item("subLNoCmb").Specific as SAPbouiCOM.ComboBox;
                    if (comboBox1 != null && comboBox2 != null)
                    {
                        for (int index = comboBox1.ValidValues.Count; index > 0; --index)
                        {
                            comboBox1.ValidValues.Remove(index - 1, SAPbouiCOM.BoSearchKey.psk_Index);
                        }
                        for (int index = comboBox2.ValidValues.Count; index > 0; --index)
                        {
                            comboBox2.ValidValues.Remove(index - 1, SAPbouiCOM.BoSearchKey.psk_Index);
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Only events from forms of type DORBEFEN_ItemPrp reach this handler.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormTypeEx == "DORBEFEN_ItemPrp";

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Activation of this form is passed on to BusinessPartnerRelationsForm as the parent
            // form.
            BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }

        public void InitializeFormResizeInfo()
        {
            // The layout path is built from Environment.CurrentDirectory, so it only resolves when
            // the process runs from the add-on's install folder.
            this.formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemProperty\\DORBEFEN_ItemPropertyForm.xml");
        }

        private string GetWordCode(string wordCode)
        {
            if (string.IsNullOrEmpty(wordCode))
                return string.Empty;
            QueryManager queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_OWRD";
            queryManager.SetSimpleResultFields(new string[1]
            {
        "Code"
            });
            queryManager.SetSimpleWhereFields(new string[1]
            {
        "U_WordCode"
            });
            // The word code is passed as a query parameter, and the using block disposes the
            // recordset once the value has been read.
            using (CTRecordset ctRecordset = queryManager.ExecuteSimpleParameters("", new object[1]
            {
         wordCode
            }))
                return ctRecordset.RecordCount != 0 ? (string)ctRecordset.Fields.Item("Code").Value : string.Empty;
        }

        private SAPbouiCOM.Conditions SetCflConditions()
        {
            try
            {
                // The Conditions object is created as a COM instance from its class ID and then
                // cast to the interface.
                SAPbouiCOM.Conditions conditions = (SAPbouiCOM.Conditions)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("2BF953B9-745C-4CFE-8337-094653DE508B")));
                SAPbouiCOM.Condition condition = conditions.Add();
                // A single bracketed condition, U_ItemProp equal to "Y", makes up the whole
                // filter.
                condition.BracketOpenNum = 1;
                condition.Alias = "U_ItemProp";
                condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                condition.CondVal = "Y";
                condition.BracketCloseNum = 1;
                return conditions;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
