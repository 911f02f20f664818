/*
 * Handles UI events for the form of type "DORBEFEN_ItemPrp". It follows links to group and word
 * master data, filters and applies choose-from-list picks for words, keeps the group and subgroup
 * combos in step, and sizes a frame around the word matrix. Most handlers create a new item
 * property document, fill it from the form with LoadFromForm, change it, and write it back with
 * LoadToForm. This makes the form the only state shared between events. Before-events call
 * SetBubbleEvent(false) when the handler has already done the work that default processing would
 * do.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI;
using CylaLia.Core.DI.Tools;

#region Version:CylaLia.ERP.Forms.Item.Handler.v2006.0.0.0.cs
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    /// <summary>
    /// HandleEvent compares FormTypeEx with this same form type, so events from other forms never
    /// reach the handlers below.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemPrp")]
    class ItemPropertyEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// Only the property code text box and the word matrix trigger the refresh in
        /// OnValidateAfter. Any exception from loading the resize layout leaves the constructor.
        /// </summary>
        public ItemPropertyEventHandler()
        {
            this.controlsToValidate = new List<string>();
            this.controlsToValidate.Add("prpCodTbx");
            this.controlsToValidate.Add("iprWrdMtx");
            this.InitializeFormResizeInfo();
        }

        #region ApplicationItemEvent Members

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Both link buttons open the group master data form, using the group code now in the
            // form.
            if (itemEvent.ItemUID == "grpCodLnk" || itemEvent.ItemUID == "subLNoLnk")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                IItemProperty itemProp = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                (itemProp as API.Core.UIUDOBean).LoadFromForm(form);
                if (!String.IsNullOrEmpty(itemProp.U_GrpCode))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_30", itemProp.U_GrpCode, true);
                    // Default link handling is cancelled only when a form was opened. With an
                    // empty group code the event bubbles on unchanged.
                    this.SetBubbleEvent(false);
                }
            }            
        }

        public override void OnMatrixLinkPressedBefore(string FormUID,ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                try
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    IItemProperty itemProp = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                    (itemProp as API.Core.UIUDOBean).LoadFromForm(form);
                    itemProp.Words.SetCurrentLine(itemEvent.Row - 1);
                    // The row stores a U_WordCode value, and GetWordCode turns it into the
                    // record's Code key, which is what the master data form is opened with.
                    string wordCode=GetWordCode(itemProp.Words.U_WordCode);
                    if (!String.IsNullOrEmpty(wordCode))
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
                    // This is in finally, so default link handling is suppressed even when loading
                    // or lookup throws. The exception is then rethrown.
                    this.SetBubbleEvent(false);
                }
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                // The "Load" user data source counts matrix loads still to be swallowed. With a
                // value of 2, the next two loads are cancelled and later ones proceed. A missing
                // source or non-numeric value is caught below, and the load goes ahead.
                int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    form.DataSources.UserDataSources.Item("Load").Value = (--load).ToString();
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception) { }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
            {
                // Conditions are applied each time this list opens, so it offers only records
                // whose U_ItemProp is "Y".
                form.ChooseFromLists.Item("CFL_WordCode").SetConditions(this.SetCflConditions());
            }
                        

        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grpCodCmb")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    // Freezing is paired with the unfreeze in finally, so the form repaints even
                    // when an exception is rethrown.
                    form.Freeze(true);
                    SAPbouiCOM.ComboBox groupCombo = (form.Items.Item("grpCodCmb").Specific as SAPbouiCOM.ComboBox);
                    SAPbouiCOM.ComboBox subgroupCombo = (form.Items.Item("subLNoCmb").Specific as SAPbouiCOM.ComboBox);

                    if (!String.IsNullOrEmpty(groupCombo.Selected.Value))
                    {
                        // The subgroup choices are refilled for the chosen group. The subgroup
                        // line number is then reset to 0, so a subgroup from the previous group is
                        // not kept. An empty selection leaves both combos untouched.
                        ItemPropertyTools.SetSubgroupValidValues(groupCombo.Selected.Value, subgroupCombo);
                        IItemProperty itemProp = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                        (itemProp as API.Core.UIUDOBean).LoadFromForm(form);
                        itemProp.U_SubGrpLineNo = 0;
                        (itemProp as API.Core.UIUDOBean).LoadToForm(form);
                    }
                }
                catch (Exception e) { throw e; }
                finally
                {
                    form.Freeze(false);
                }

            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // ItemChanged skips validate events where the value was left as it was.
            if (itemEvent.ItemChanged && this.controlsToValidate.Contains(itemEvent.ItemUID))
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                IItemProperty itemProp = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                try
                {
                    // The form is read into the document and written straight back, so the form is
                    // redrawn from the document's view of its data. Errors here go to the status
                    // bar rather than being thrown.
                    form.Freeze(true);
                    (itemProp as API.Core.UIUDOBean).LoadFromForm(form);
                    (itemProp as API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception e)
                {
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
            try
            {
                SAPbouiCOM.Items items = form.Items;
                SAPbouiCOM.Item rct = items.Item("iprWrdRct");
                SAPbouiCOM.Item matrix = items.Item("iprWrdMtx");
                try
                {
                    // The frame stays 10 units larger than the matrix in both directions. A 300 by
                    // 200 matrix gets a 310 by 210 frame.
                    rct.Height = matrix.Height + 10;
                    rct.Width = matrix.Width + 10;
                }
                finally
                {
                    // The form taken from the event is released too, so nothing later in this call
                    // may use it.
                    Memory.ReleaseComObject(matrix);
                    Memory.ReleaseComObject(rct);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception e) { throw e; }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            SAPbouiCOM.Form form = itemEvent.CurrentForm;            
            if (cflEvent.SelectedObjects != null)
            {
                IItemProperty itemProp = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                (itemProp as API.Core.UIUDOBean).LoadFromForm(form);
                if (cflEvent.ChooseFromListUID == "CFL_WordCode")
                {
                    for (int i = 0; i < cflEvent.SelectedObjects.Rows.Count; i++)
                    {
                        String wordCode = cflEvent.SelectedObjects.GetValue("U_WordCode", i);
                        if (i == 0)
                        {
                            itemProp.Words.SetCurrentLine(cflEvent.Row - 1 + i);
                        }
                        else {
                            itemProp.Words.Add();
                        }
                        itemProp.Words.U_WordCode = wordCode;
                        
                    }
                    (itemProp as API.Core.UIUDOBean).LoadToForm(form);

                    // Any mode other than add is switched to update so the changed words can be
                    // saved. Add mode is kept, so the record is still created.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            // For menu 1282, the group combo's valid values are refilled and the subgroup combo is
            // emptied. For 1281, both combos are emptied.
            if (menuEvent.MenuUID == "1282")
            {
                SAPbouiCOM.Form form = menuEvent.CurrentForm;
                try
                {
                    // A form with no items is skipped, because looking up the combos would fail.
                    if (form.Items.Count > 0)
                    {
                        SAPbouiCOM.ComboBox groupCombo = (form.Items.Item("grpCodCmb").Specific as SAPbouiCOM.ComboBox);
                        SAPbouiCOM.ComboBox subgroupCombo = (form.Items.Item("subLNoCmb").Specific as SAPbouiCOM.ComboBox);
                        if (groupCombo != null && subgroupCombo != null)
                        {

                            ItemPropertyTools.SetGroupValidValues(groupCombo);

                            // Values are removed by index from the last down to the first, so the
                            // remaining indexes never shift during the loop. With three values, it
                            // removes 2, then 1, then 0.
                            for (int i = subgroupCombo.ValidValues.Count; i > 0; i--)
                            {
                                subgroupCombo.ValidValues.Remove(i - 1, SAPbouiCOM.BoSearchKey.psk_Index);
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
                    SAPbouiCOM.ComboBox groupCombo = (form.Items.Item("grpCodCmb").Specific as SAPbouiCOM.ComboBox);
                    SAPbouiCOM.ComboBox subgroupCombo = (form.Items.Item("subLNoCmb").Specific as SAPbouiCOM.ComboBox);
                    if (groupCombo != null && subgroupCombo != null)
                    {
                        // The same backward removal is used here, first for the groups and then
                        // for the subgroups.
                        for (int i = groupCombo.ValidValues.Count; i > 0; i--)
                        {
                            groupCombo.ValidValues.Remove(i - 1, SAPbouiCOM.BoSearchKey.psk_Index);
                        }
                        for (int i = subgroupCombo.ValidValues.Count; i > 0; i--)
                        {
                            subgroupCombo.ValidValues.Remove(i - 1, SAPbouiCOM.BoSearchKey.psk_Index);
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
            // This is the only filter on incoming item events for this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemPrp";
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The activation is passed on with this form treated as the parent.
            BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }

        #endregion

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout path is built from the process's current directory, so the layout
                // file is found only when the application runs from the expected folder.
                formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemProperty\DORBEFEN_ItemPropertyForm.xml");
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        #region helpers
        
        private string GetWordCode(string wordCode) {
            if (String.IsNullOrEmpty(wordCode)) {
                return string.Empty;
            }
            QueryManager manager = new QueryManager();
            manager.SimpleTableName = "@DORBEFEN_OWRD";
            manager.SetSimpleResultFields("Code");
            manager.SetSimpleWhereFields("U_WordCode");
            using (CTRecordset rs = manager.ExecuteSimpleParameters("", wordCode))
            {
                if (rs.RecordCount == 0) { return string.Empty; }
                return rs.Fields.Item("Code").Value;
            }

        }

        /// <summary>
        /// A new Conditions object is built on each call, so conditions do not pile up across list
        /// openings. It holds one bracketed test, U_ItemProp equal to "Y".
        /// </summary>
        private SAPbouiCOM.Conditions  SetCflConditions() { 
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
                catch (Exception e)
                {
                    throw e;
                }
        }

        #endregion


    }
}
#endregion
