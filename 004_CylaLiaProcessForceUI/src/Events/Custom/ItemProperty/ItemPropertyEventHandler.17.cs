/*
 * Handles SAP Business One UI events for forms of type DORBEFEN_ItemPrp: link presses,
 * choose-from-list selections, combo changes, validation, resize, form activation and the Add and
 * Search menu modes. Most handlers follow one path. They create an IItemProperty document through
 * UdoFactoryClass and fill it from the form with LoadFromForm. They then change it and write it
 * back with LoadToForm, often between Freeze(true) and Freeze(false). The group combo decides
 * which values the subgroup combo offers. The constructor fills controlsToValidate and formresizer
 * before any event arrives.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.ItemProperty;
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using System.Runtime.InteropServices;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    [EnableEvent("DORBEFEN_ItemPrp")]
    class ItemPropertyEventHandler : ApplicationItemEvent
    {
        public ItemPropertyEventHandler()
        {
            // Item UIDs whose edits make OnValidateAfter refresh the form: the property code text
            // box and the words matrix.
            controlsToValidate = new List<string>();
            controlsToValidate.Add("prpCodTbx");
            controlsToValidate.Add("iprWrdMtx");
            InitializeFormResizeInfo();
        }

        /// <summary>
        /// Both link buttons open master data form DORBEFEN_30 with the group code, the subgroup
        /// link included. SetBubbleEvent(false) then cancels the default link action. With an empty
        /// group code nothing is opened and the event bubbles normally.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "grpCodLnk" || itemEvent.ItemUID == "subLNoLnk")
                {
                    Form oForm = itemEvent.CurrentForm;
                    // A new document is filled from the form's current values, so unsaved edits
                    // are included when the group code is read.
                    IItemProperty itemProperty = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_OItemProperty) as IItemProperty;
                    (itemProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                    if (!string.IsNullOrEmpty(itemProperty.U_GrpCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_30", itemProperty.U_GrpCode, true);
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Handles the link arrow in the word code column of the words matrix. It resolves the
        /// row's U_WordCode to a record key and opens master data form DORBEFEN_34.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
                {
                    try
                    {
                        Form oForm = itemEvent.CurrentForm;
                        IItemProperty itemProperty = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_OItemProperty) as IItemProperty;
                        (itemProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                        // itemEvent.Row is 1-based and the document lines are 0-based; clicking
                        // matrix row 3 selects line index 2.
                        itemProperty.Words.SetCurrentLine(itemEvent.Row - 1);
                        // The matrix holds the word code, but the master data form is opened by
                        // the Code key that GetWordCode looks up.
                        string wordCode = GetWordCode(itemProperty.Words.U_WordCode);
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
                        // In finally, so the default link action is cancelled even when the lookup
                        // finds nothing or throws.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The "Load" user data source counts matrix loads to suppress. Each load decrements it and
        /// is cancelled while it is positive. Starting from "2", the first two loads are cancelled
        /// (value becomes "1", then "0") and the third proceeds.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form oForm = itemEvent.CurrentForm;
                try
                {

                    // A missing data source or a non-numeric value throws here; the empty catch
                    // swallows it so the load proceeds normally.
                    int load = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                    if (load > 0)
                    {
                        oForm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }


        }

        /// <summary>
        /// Each time the word-code choose-from-list opens, its conditions are replaced with the
        /// single filter from SetCflConditions.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form oForm = itemEvent.CurrentForm;
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
                {
                    oForm.ChooseFromLists.Item("CFL_WordCode").SetConditions(SetCflConditions());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// After a new item group is chosen, refills the subgroup combo with that group's
        /// subgroups. It also resets the stored subgroup line number to 0, so a subgroup from the
        /// previous group does not stay selected.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "grpCodCmb")
                {
                    Form oForm = itemEvent.CurrentForm;
                    try { 
                    // Freeze batches the combo and form updates into one redraw; the finally below
                    // always unfreezes, even when an update throws.
                    oForm.Freeze(true);
                    ComboBox cmbItemGroup = oForm.Items.Item("grpCodCmb").Specific as ComboBox;
                    ComboBox cmbSubgroup = oForm.Items.Item("subLNoCmb").Specific as ComboBox;

                    // When the selected group value is empty, the subgroup list and the stored
                    // subgroup are left unchanged.
                    if (!string.IsNullOrEmpty(cmbItemGroup.Selected.Value))
                    {
                        ItemPropertyTools.SetSubgroupValidValues(cmbItemGroup.Selected.Value, cmbSubgroup);
                        IItemProperty itemProperty = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_OItemProperty) as IItemProperty;
                        (itemProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                        // The reset goes through the document and LoadToForm rather than the
                        // combo, so the form's data source receives the change.
                        itemProperty.U_SubGrpLineNo = 0;
                        (itemProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
                    }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Refreshes the form from the document after an edit to a control in controlsToValidate.
        /// Unchanged items and other controls are ignored.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form oForm = itemEvent.CurrentForm;
                    // Created outside the inner try, so a failure here propagates instead of
                    // reaching the status bar.
                    IItemProperty itemProperty = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_OItemProperty) as IItemProperty;
                    try
                    {
                        oForm.Freeze(true);
                        (itemProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                        (itemProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
                    }
                    catch (Exception ex)
                    {
                        // Refresh errors are shown on the status bar and not rethrown, so a failed
                        // refresh does not interrupt the user's edit.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormRefreshError", ex.Message);
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Keeps the words frame rectangle 10 units larger than the matrix in each dimension. A 300
        /// by 120 matrix gives a 310 by 130 frame.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form oForm = itemEvent.CurrentForm;
                Items oItems = oForm.Items;
                Item oItemFrame = oItems.Item("iprWrdRct");
                Item oItemMatrix = oItems.Item("iprWrdMtx");

                try
                {
                    oItemFrame.Height = oItemMatrix.Height + 10;
                    oItemFrame.Width = oItemMatrix.Width + 10;
                }
                finally
                {
                    // The COM wrappers are released in finally, in reverse order of acquisition,
                    // whether or not the resize succeeds; this includes the form obtained from the
                    // event.
                    Memory.ReleaseComObject(oItemMatrix);
                    Memory.ReleaseComObject(oItemFrame);
                    Memory.ReleaseComObject(oItems);
                    Memory.ReleaseComObject(oForm);
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Writes the word codes picked in the choose-from-list into the words matrix, starting at
        /// the row it was opened from. The first pick overwrites that row and every further pick is
        /// appended as a new line. Choosing three words from row 2 overwrites line index 1 and adds
        /// two lines.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                IChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
                Form oForm = itemEvent.CurrentForm;
                // With no selection, such as a cancelled list, the form is left untouched.
                if (oCFLEvento.SelectedObjects != null)
                {
                    IItemProperty oUDO = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_OItemProperty) as IItemProperty;
                    (oUDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                    if (oCFLEvento.ChooseFromListUID == "CFL_WordCode")
                    {
                        for (int i = 0; i < oCFLEvento.SelectedObjects.Rows.Count; i++)
                        {
                            string value = oCFLEvento.SelectedObjects.GetValue("U_WordCode", i);

                            if (i == 0)
                            {
                                // For i equal to 0 this is the 0-based index of the row the list
                                // was opened from.
                                oUDO.Words.SetCurrentLine(oCFLEvento.Row - 1 + i);
                            }
                            else
                            {
                                oUDO.Words.Add();
                            }

                            oUDO.Words.U_WordCode = value;
                        }

                        (oUDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
                        // Marks an existing record as changed so it can be saved; a record still
                        // in Add mode keeps that mode.
                        if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }


            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// When the form enters Add mode, loads the group combo's valid values and empties the
        /// subgroup list until a group is chosen. When it enters Search mode, empties both combos.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1282")//Add
                {
                    Form oF = menuEvent.CurrentForm;
                    try
                    {
                        // Only the Add branch checks that the form has items before looking up the
                        // combos.
                        if (oF.Items.Count > 0)
                        {
                            ComboBox itemGroupCombo = oF.Items.Item("grpCodCmb").Specific as ComboBox;
                            ComboBox subgroupCombo = oF.Items.Item("subLNoCmb").Specific as ComboBox;

                            if (itemGroupCombo != null && subgroupCombo != null)
                            {
                                ItemPropertyTools.SetGroupValidValues(itemGroupCombo);
                                // Removes valid values by index from the last one down, so earlier
                                // indexes do not shift; with three values it removes indexes 2, 1
                                // and then 0.
                                for (int i = subgroupCombo.ValidValues.Count; i > 0; i--)
                                {
                                    subgroupCombo.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }

                }
                else if (menuEvent.MenuUID == "1281")// Search
                {
                    Form oForm = menuEvent.CurrentForm;
                    try
                    {
                        ComboBox itemGroupCombo = oForm.Items.Item("grpCodCmb").Specific as ComboBox;
                        ComboBox subgroupCombo = oForm.Items.Item("subLNoCmb").Specific as ComboBox;

                        if (itemGroupCombo != null && subgroupCombo != null)
                        {
                            for (int i = itemGroupCombo.ValidValues.Count; i > 0; i--)
                            {
                                itemGroupCombo.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                            }

                            for (int i = subgroupCombo.ValidValues.Count; i > 0; i--)
                            {
                                subgroupCombo.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                            }
                        }


                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // This handler acts only on forms of type DORBEFEN_ItemPrp.
                return itemEvent.FormTypeEx == "DORBEFEN_ItemPrp";
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Forwards activation of this form to BusinessPartnerRelationsForm.OnParentFormActivate
        /// with the same event.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent); 
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout file path is built from the process's current directory at
                // construction time, so it changes with the working directory.
                formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemProperty\\DORBEFEN_ItemPropertyForm.xml");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private string GetWordCode(string wordCode)
        {
            if (string.IsNullOrEmpty(wordCode))
                return string.Empty;

            QueryManager oQueryManager = new QueryManager();

            oQueryManager.SimpleTableName = "@DORBEFEN_OWRD";
            oQueryManager.SetSimpleResultFields("Code");
            oQueryManager.SetSimpleWhereFields("U_WordCode");
            // The using block disposes the recordset on both return paths.
            using (CTRecordset availableMachinesRecordSet = oQueryManager.ExecuteSimpleParameters("", wordCode))
            {
                if (availableMachinesRecordSet.RecordCount == 0)
                    return string.Empty;
                else return availableMachinesRecordSet.Fields.Item("Code").Value;
            }
        }

        /// <summary>
        /// Builds a choose-from-list filter with one condition, U_ItemProp equal to "Y", inside a
        /// single pair of brackets. The Conditions collection is created as a COM object from its
        /// class id.
        /// </summary>
        private Conditions SetCflConditions()
        {
            try
            {
                Conditions oCons = (Conditions)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("2BF953B9-745C-4CFE-8337-094653DE508B")));
                Condition oCon = oCons.Add();
                oCon.BracketOpenNum = 1;
                oCon.Alias = "U_ItemProp";
                oCon.Operation = BoConditionOperation.co_EQUAL;
                oCon.CondVal = "Y";
                oCon.BracketCloseNum = 1;
                return oCons;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
