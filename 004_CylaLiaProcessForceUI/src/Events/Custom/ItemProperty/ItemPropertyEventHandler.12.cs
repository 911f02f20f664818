/*
 * Reacts to SAP Business One UI events on forms of type DORBEFEN_ItemPrp, which are the only forms
 * HandleEvent admits. Most handlers make one round trip: they create an empty item property
 * document through UdoFactoryClass, fill it from the form with LoadFromForm, change header fields
 * or word lines, and then write it back with LoadToForm, usually while the form is frozen.
 * Before-handlers that open another form, or that skip a matrix load, call SetBubbleEvent(false)
 * so the default processing does not also run. The group and subgroup combos are refilled when the
 * group changes and when menus 1282 and 1281 fire. The word choose-from-list is filtered before it
 * opens, and its selections are then written into the word lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.ItemProperty;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;

using PostSharp.Patterns.Diagnostics;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    /// <summary>
    /// The string matches the form type that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemPrp")]
    class ItemPropertyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Registers the two items whose changed values make OnValidateAfter refresh the form, then
        /// builds the resize info from the form XML.
        /// </summary>
        public ItemPropertyEventHandler()
        {
            this.controlsToValidate = new List<string>();
            this.controlsToValidate.Add("prpCodTbx");
            this.controlsToValidate.Add("iprWrdMtx");

            this.InitializeFormResizeInfo();
        }
        /// <summary>
        /// Both the group link and the subgroup link open the same DORBEFEN_30 master data form,
        /// keyed by the document's U_GrpCode.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "grpCodLnk" || itemEvent.ItemUID == "subLNoLnk")
                {
                    Form form = itemEvent.CurrentForm;
                    IItemProperty cpr = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                    (cpr as UIUDOBean).LoadFromForm(form);
                    // With an empty group code nothing is opened and the press bubbles on to the
                    // default handling.
                    if (!String.IsNullOrEmpty(cpr.U_GrpCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_30", cpr.U_GrpCode, true);
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// For a link in the word code column, positions the word lines on the clicked row and
        /// opens DORBEFEN_34, keyed by the Code that GetWordCode finds for that row's word.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "iprWrdMtx")
                {
                    if (itemEvent.ColUID == "wrdCodCol")
                    {
                        try
                        {
                            Form form = itemEvent.CurrentForm;
                            IItemProperty cpr = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                            (cpr as UIUDOBean).LoadFromForm(form);
                            // Matrix rows are 1-based and word lines are set 0-based, so clicking
                            // row 3 selects line index 2.
                            cpr.Words.SetCurrentLine(itemEvent.Row - 1);
                            // U_WordCode holds the word value, while the opened form is keyed by
                            // the record's Code, which GetWordCode looks up.
                            var wrdCode = this.GetWordCode(cpr.Words.U_WordCode);
                            if (!string.IsNullOrEmpty(wrdCode))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_34", wrdCode, false);
                            }
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        finally
                        {
                            // Because this runs in finally, default link handling is suppressed
                            // for every word-code link press, even when no code is found or the
                            // lookup throws.
                            SetBubbleEvent(false);
                        }
                    }                    
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// The Load user data source acts as a countdown of matrix loads to skip, since the data is
        /// already in place when it is set.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                

                try
                {
                    // A value that cannot be converted throws; the inner catch absorbs it and the
                    // load then runs normally.
                    int helperNoOfItems = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                    // Example: with Load at "2" this load is suppressed and Load becomes "1"; the
                    // next load sets it to "0"; loads after that proceed normally.
                    if (helperNoOfItems > 0)
                    {
                        //everything was already loaded from DB, when "load" was called. Now only need to show items in matrix
                        form.DataSources.UserDataSources.Item("Load").Value = (helperNoOfItems - 1).ToString();
                        this.SetBubbleEvent(false);
                    }

                }
                catch (Exception ex)
                {

                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Before the word choose-from-list opens, gives it fresh conditions so that only records
        /// with U_ItemProp equal to Y are offered.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
                {
                    form.ChooseFromLists.Item("CFL_WordCode").SetConditions(SetCflConditions());
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After a group is picked, reloads the subgroup combo's valid values for that group and
        /// resets the subgroup line number to 0, so the previous subgroup choice is cleared.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "grpCodCmb")
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing groups the combo and form updates into one redraw; the finally
                        // unfreezes the form even when an update throws.
                        form.Freeze(true);
                        ComboBox grpCodCmb = form.Items.Item("grpCodCmb").Specific as ComboBox;
                        ComboBox subLNoCmb = form.Items.Item("subLNoCmb").Specific as ComboBox;
                        // When the selected group value is empty, neither the subgroup list nor
                        // the document is changed.
                        if (!String.IsNullOrEmpty(grpCodCmb.Selected.Value))
                        {
                            ItemPropertyTools.SetSubgroupValidValues(grpCodCmb.Selected.Value, subLNoCmb);
                            IItemProperty cpr = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                            (cpr as UIUDOBean).LoadFromForm(form);
                            cpr.U_SubGrpLineNo = 0;
                            (cpr as UIUDOBean).LoadToForm(form);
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
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs only for changed values in prpCodTbx or iprWrdMtx, and round-trips the form through
        /// the document so the form is redrawn from the document's data.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged && this.controlsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;
                    IItemProperty cpr = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                    try
                    {
                        form.Freeze(true);
                        (cpr as UIUDOBean).LoadFromForm(form);
                        (cpr as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // Refresh errors are shown on the status bar rather than rethrown, so the
                        // validation itself still completes.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormRefreshError",new object[] { ex.Message});
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
               
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Keeps the iprWrdRct rectangle 10 units larger than the matrix in both height and width;
        /// for example, a 200 by 400 matrix gets a 210 by 410 border.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                SAPbouiCOM.Items itms = form.Items;
                Item borderControl = itms.Item("iprWrdRct");
                Item matrixItem = itms.Item("iprWrdMtx");
                try
                {
                    borderControl.Height = matrixItem.Height + 10;
                    borderControl.Width = matrixItem.Width + 10;
                }
                finally
                {
                    // The COM objects taken here, including the form itself, are released in
                    // finally whether or not the sizing succeeds.
                    Memory.ReleaseComObject(matrixItem);
                    Memory.ReleaseComObject(borderControl);
                    Memory.ReleaseComObject(itms);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// Writes chosen word codes into the word lines: the first selection overwrites the row the
        /// list was opened from, and each further selection is added as a new line.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent CFL_Event = itemEvent.CFL_Event;
                Form form = itemEvent.CurrentForm;
                // A null SelectedObjects leaves the document and the form untouched.
                if (CFL_Event.SelectedObjects != null)
                {
                    IItemProperty CPR = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                    (CPR as UIUDOBean).LoadFromForm(form);
                    if (CFL_Event.ChooseFromListUID == "CFL_WordCode")
                    {
                        // Example: opened from matrix row 2 with three selections, line index 1
                        // receives the first code and two added lines receive the others.
                        for (int i = 0; i < CFL_Event.SelectedObjects.Rows.Count; i++)
                        {
                            string wordCode = CFL_Event.SelectedObjects.GetValue("U_WordCode", i);
                            if (i == 0)
                            {
                                // The list's Row is 1-based, so row 1 maps to line index 0.
                                CPR.Words.SetCurrentLine(CFL_Event.Row - 1 + i);
                            }
                            else
                            {
                                CPR.Words.Add();
                            }
                            CPR.Words.U_WordCode = wordCode;
                        }
                        (CPR as UIUDOBean).LoadToForm(form);
                        // A form in add mode stays in add mode; any other mode is switched to
                        // update so that the new word lines are treated as an edit.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Menu 1282 refills the group combo and empties the subgroup combo; menu 1281 empties both
        /// combos.
        /// </summary>
        public override void OnFormStatusChanged(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1282")
                {
                    Form form = menuEvent.CurrentForm;
                    try
                    {
                        // The item count check keeps the combo lookups off a form that has no
                        // items yet.
                        if (form.Items.Count > 0)
                        {
                            ComboBox grpCodCmb = form.Items.Item("grpCodCmb").Specific as ComboBox;
                            ComboBox subLNoCmb = form.Items.Item("subLNoCmb").Specific as ComboBox;
                            // The as casts give null when an item is not a combo, and then neither
                            // list is touched.
                            if (grpCodCmb != null && subLNoCmb != null)
                            {
                                ItemPropertyTools.SetGroupValidValues(grpCodCmb);
                                // Removal runs from the last index down, so removing an entry
                                // never shifts an index that is still to be removed; with 3 values
                                // it removes index 2, then 1, then 0.
                                for (int i = subLNoCmb.ValidValues.Count; i > 0; i--)
                                {
                                    subLNoCmb.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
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
                    Form form = menuEvent.CurrentForm;
                    try
                    {
                        ComboBox grpCodCmb = form.Items.Item("grpCodCmb").Specific as ComboBox;
                        ComboBox subLNoCmb = form.Items.Item("subLNoCmb").Specific as ComboBox;
                        if (grpCodCmb != null && subLNoCmb != null)
                        {
                            // Same top-down removal as above, emptying the group list before the
                            // subgroup list.
                            for (int i = grpCodCmb.ValidValues.Count; i > 0; i--)
                            {
                                grpCodCmb.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                            }
                            for (int i = subLNoCmb.ValidValues.Count; i > 0; i--)
                            {
                                subLNoCmb.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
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
                throw;
            }
        }

        public override void OnEveryEvent(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
               
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // This handler takes events only from forms of type DORBEFEN_ItemPrp.
                return itemEvent.FormTypeEx == "DORBEFEN_ItemPrp";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Passes every activation of this form to
        /// BusinessPartnerRelationsForm.OnParentFormActivate.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
            }
            catch (Exception ex)
            {
                throw;
            }
        }



        /// <summary>
        /// The XML path is built from the process's current directory, not from the assembly's
        /// folder, so the lookup depends on the directory the application runs in.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            try
            {
                formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemProperty\\DORBEFEN_ItemPropertyForm.xml");
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private string GetWordCode(string wordCode)
        {
            if(string.IsNullOrEmpty(wordCode))
            {
                return string.Empty;
            }


            QueryManager qm = new QueryManager();

            qm.SimpleTableName = "@DORBEFEN_OWRD";
            qm.SetSimpleResultFields("Code");
            qm.SetSimpleWhereFields("U_WordCode");

            // The using block disposes the recordset once the Code has been read or the no-match
            // result returned.
            using (var rs = qm.ExecuteSimpleParameters("",wordCode))
            {
                if(rs.RecordCount == 0)
                {
                    return string.Empty;
                }

                return rs.Fields.Item("Code").Value;
            }
        }

        /// <summary>
        /// Builds a new Conditions object through its COM class ID, holding one bracketed
        /// condition, U_ItemProp equal to Y, which OnChooseFromListBefore sets on the list each
        /// time it opens.
        /// </summary>
        private Conditions SetCflConditions()
        {
            Conditions returnValue = null;
            try
            {
                returnValue = (Conditions)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("2BF953B9-745C-4CFE-8337-094653DE508B")));

                SAPbouiCOM.Condition newCon = returnValue.Add();
                newCon.BracketOpenNum = 1;

                newCon.Alias = "U_ItemProp";
                newCon.Operation = BoConditionOperation.co_EQUAL;
                newCon.CondVal = "Y";

                newCon.BracketCloseNum = 1;

                return returnValue;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
