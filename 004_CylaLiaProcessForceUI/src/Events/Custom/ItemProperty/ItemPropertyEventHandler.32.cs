/*
 * Handles SAP Business One UI events for forms of type DORBEFEN_ItemPrp, which edit an item
 * property record made of a group, a subgroup and a matrix of words. Most handlers follow one
 * pattern: they create an empty IItemProperty through UdoFactoryClass, fill it from the form with
 * LoadFromForm, read or change it, and write it back with LoadToForm where needed. Because of this
 * the form itself carries the state from one event to the next. Link presses open related master
 * data forms, choose-from-list picks fill word rows, the group combo drives the subgroup combo,
 * and two menu events reset the combos' valid values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms.Custom.ItemProperty;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.ItemProperty;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using CylaLia.Core.DI.Database;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    /// <summary>
    /// The attribute registers the handler under the DORBEFEN_ItemPrp id, and HandleEvent filters
    /// on the same form type.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemPrp")]
    class ItemPropertyEventHandler : ApplicationItemEvent
    {
        public ItemPropertyEventHandler()
        {
            // Only changed values in the property code text box and the words matrix make
            // OnValidateAfter reload the form; edits to other controls skip that refresh.
            this.controlsToValidate = new List<string>();
            this.controlsToValidate.Add("prpCodTbx");
            this.controlsToValidate.Add("iprWrdMtx");
            // The resize information is built once, when the handler is constructed, and not for
            // each form.
            this.InitializeFormResizeInfo();            
        }
        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
				// The group link and the subgroup link both open the same group master data form,
				// keyed by U_GrpCode, so the subgroup link has no target of its own.
				if (itemEvent.ItemUID == "grpCodLnk" || itemEvent.ItemUID == "subLNoLnk") {
                    Form form = itemEvent.CurrentForm;
                    IItemProperty itemProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIPR) as IItemProperty;
                    (itemProperty as UIUDOBean).LoadFromForm(form);
                    if (!string.IsNullOrEmpty(itemProperty.U_GrpCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_30", itemProperty.U_GrpCode, true);
                        // Bubbling is stopped only after a form was opened; with an empty group
                        // code the default link handling runs as usual.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Only the word code column of the words matrix is handled here; link presses in
                // other columns and matrices pass through untouched.
                if (itemEvent.ItemUID == "iprWrdMtx"  && itemEvent.ColUID == "wrdCodCol")
                {
                    // Event is done, do not let the event bubble.
                    // use it if you want to avoid other 'subscribers' to the event.
                    try
                    {
                        Form form = itemEvent.CurrentForm;
                        IItemProperty itemProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIPR) as IItemProperty;
                        (itemProperty as UIUDOBean).LoadFromForm(form);
                        itemProperty.Words.SetCurrentLine(itemEvent.Row - 1);
                        // The matrix shows the word's U_WordCode, but the master data form is
                        // opened by the table's Code key, so the value is looked up first.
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
                        // Because this sits in finally, bubbling is stopped even when the lookup
                        // throws or returns no code and no form opens.
                        this.SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // The user data source "Load" counts matrix loads still to be suppressed, and
                    // each blocked load lowers it by one. With "2", the next two loads are
                    // cancelled and the third goes ahead. If the data source is missing or not
                    // numeric, the conversion fails, the error is ignored and the load proceeds.
                    int actualLoadType = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (actualLoadType > 0)
                    {
                        form.DataSources.UserDataSources.Item("Load").Value = (actualLoadType -1).ToString();                        
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ) { }               
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnChooseFromListBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
                {
                    // The conditions are built anew and applied each time before the list opens,
                    // so only word records with U_ItemProp equal to "Y" can be picked.
                    form.ChooseFromLists.Item("CFL_WordCode").SetConditions(this.SetCflConditions());
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnComboSelectAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // When the group changes, the subgroup combo gets the valid values of the new
                // group.
                if (itemEvent.ItemUID == "grpCodCmb")
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops redraws while the combo is refilled and the form is
                        // reloaded. The finally block unfreezes the form even if a step throws.
                        form.Freeze(true);
                        ComboBox cmbGrp = form.Items.Item("grpCodCmb").Specific as ComboBox;
                        ComboBox cmbSub = form.Items.Item("subLNoCmb").Specific as ComboBox;
                        if (!string.IsNullOrEmpty(cmbGrp.Selected.Value))
                        {
                            ItemPropertyTools.SetSubgroupValidValues(cmbGrp.Selected.Value, cmbSub);
                            IItemProperty itemProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIPR) as IItemProperty;
                            (itemProperty as UIUDOBean).LoadFromForm(form);
                            // Resetting U_SubGrpLineNo to 0 and writing the form back keeps the
                            // old subgroup from staying attached to the new group.
                            itemProperty.U_SubGrpLineNo = 0;
                            (itemProperty as UIUDOBean).LoadToForm(form);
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
        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged && this.controlsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;
                    IItemProperty itemProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIPR) as IItemProperty;
                    try
                    {
                        // Reading the form into the document and writing it straight back rewrites
                        // every bound control with the values as the document holds them after the
                        // change.
                        form.Freeze(true);
                        (itemProperty as UIUDOBean).LoadFromForm(form);
                        (itemProperty as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // A failed refresh is shown on the status bar and not rethrown, so the
                        // validate event itself still completes.
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormRefreshError", ex.Message);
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
        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                Items items = form.Items;
                Item iprWrdRct = items.Item("iprWrdRct");
                Item iprWrdMtx = items.Item("iprWrdMtx");
                try
                {
                    // The frame rectangle follows the words matrix with a 10-pixel margin: a 300
                    // by 200 matrix gives a 310 by 210 rectangle.
                    iprWrdRct.Height = iprWrdMtx.Height + 10;
                    iprWrdRct.Width = iprWrdMtx.Width + 10;
                }
                finally
                {
                    // The COM wrappers are released in finally, the form included, so they are
                    // freed whether or not the resize succeeds.
                    Memory.ReleaseComObject(iprWrdMtx);
                    Memory.ReleaseComObject(iprWrdRct);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent cfl_Event = itemEvent.CFL_Event;
                Form form = itemEvent.CurrentForm;
                // A cancelled list returns no selected objects, and then nothing on the form
                // changes.
                if (cfl_Event.SelectedObjects != null)
                {
                    IItemProperty itemProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIPR) as IItemProperty;
                    (itemProperty as UIUDOBean).LoadFromForm(form);
                    if (cfl_Event.ChooseFromListUID == "CFL_WordCode")
                    {
                        for (int i = 0; i < cfl_Event.SelectedObjects.Rows.Count; i++)
                        {
                            string wordCode = cfl_Event.SelectedObjects.GetValue("U_WordCode", i);
                            if (i == 0)
                                itemProperty.Words.SetCurrentLine(cfl_Event.Row - 1 + i);
                            else
                                itemProperty.Words.Add();
                            itemProperty.Words.U_WordCode = wordCode;
                        }
                        (itemProperty as UIUDOBean).LoadToForm(form);
                        // Writing rows in OK mode switches the form to update mode so the change
                        // can be saved. A form in add mode stays in add mode.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnFormStatusChanged(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent)
        {
            try
            {
                // For menu 1282, the group combo gets its valid values rebuilt and the subgroup
                // combo is emptied, because no group is selected yet.
                if (menuEvent.MenuUID == "1282")
                {
                    Form form = menuEvent.CurrentForm;
                    try
                    {
                        // Forms that have no items yet are skipped, since the combo lookups would
                        // have nothing to find.
                        if (form.Items.Count > 0)
                        {
                            ComboBox cmbGrp = form.Items.Item("grpCodCmb").Specific as ComboBox;
                            ComboBox cmbSub = form.Items.Item("subLNoCmb").Specific as ComboBox;
                            if (cmbGrp != null && cmbSub != null)
                            {
                                ItemPropertyTools.SetGroupValidValues(cmbGrp);
                                // Values are removed from the last index down to 0 so that each
                                // removal leaves the indexes still to be removed in place. With
                                // three values, indexes 2, 1 and 0 are removed in that order.
                                for (int x = cmbSub.ValidValues.Count; x > 0; x--)
                                {
                                    cmbSub.ValidValues.Remove(x - 1, BoSearchKey.psk_Index);
                                }
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }

                }
                // For menu 1281, both combos are emptied, leaving the group and the subgroup
                // without any valid values.
                if (menuEvent.MenuUID == "1281")
                {
                    Form form = menuEvent.CurrentForm;
                    try
                    {
                        ComboBox cmbGrp = form.Items.Item("grpCodCmb").Specific as ComboBox;
                        ComboBox cmbSub = form.Items.Item("subLNoCmb").Specific as ComboBox;
                        if (cmbGrp != null && cmbSub != null)
                        {
                            for (int x = cmbGrp.ValidValues.Count; x >0; x--)
                            {
                                cmbGrp.ValidValues.Remove(x-1, BoSearchKey.psk_Index);
                            }
                            for (int x = cmbSub.ValidValues.Count; x >0; x--)
                            {
                                cmbSub.ValidValues.Remove(x-1, BoSearchKey.psk_Index);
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
                // Only events from forms of type DORBEFEN_ItemPrp reach this handler.
                return itemEvent.FormTypeEx == "DORBEFEN_ItemPrp";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnFormActivateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Activation of this form is passed to
                // BusinessPartnerRelationsForm.OnParentFormActivate with the same event.
                BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
		
        public void InitializeFormResizeInfo()
        {
            try
            {
                // The XML path is built from the process's current directory, so the form file is
                // found only when the process runs from the folder that holds the UI directory.
                this.formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemProperty\\DORBEFEN_ItemPropertyForm.xml");
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private string GetWordCode(string wordCode)
        {
            if (string.IsNullOrEmpty(wordCode))
            {
                return string.Empty;
            }

            QueryManager queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_OWRD";
            queryManager.SetSimpleResultFields(new string[] { "Code" });
            queryManager.SetSimpleWhereFields(new string[] { "U_WordCode" });
            // The using block disposes the recordset on both return paths.
            using (CTRecordset recordset = queryManager.ExecuteSimpleParameters(string.Empty, wordCode)) { 
                if (recordset.RecordCount ==0)
                {
                    return string.Empty;
                }
                return recordset.Fields.Item("Code").Value;
            }
        }
        /// <summary>
        /// The PostSharp Log attribute with AttributeExclude set keeps this helper out of the
        /// logging aspect.
        /// </summary>
        [Log(AttributeExclude = true)]
        private Conditions SetCflConditions()
        {
            try
            {
                Conditions cons = new Conditions();
                // Builds a single bracketed condition, U_ItemProp equal to "Y". Because a fresh
                // Conditions object is returned, it replaces any conditions set before rather than
                // adding to them.
                Condition condition = cons.Add();
                condition.BracketOpenNum = 1;
                condition.Alias = "U_ItemProp";
                condition.Operation = BoConditionOperation.co_EQUAL;
                condition.CondVal = "Y";
                condition.BracketCloseNum = 1;
                return cons;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
