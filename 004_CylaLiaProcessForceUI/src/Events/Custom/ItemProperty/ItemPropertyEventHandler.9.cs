/*
 * Handles UI events for forms of type "DORBEFEN_ItemPrp". It opens linked master data forms,
 * filters and applies the word choose-from-list, and rebuilds the subgroup combo when the group
 * changes. It also keeps a rectangle sized around the word matrix and resets the group and
 * subgroup combos on two menu commands. Most handlers follow one pattern: create an empty item
 * property document from the factory, load it from the form, change it, and load it back so the
 * form shows the document's state. HandleEvent limits the handler to that form type. The
 * constructor must fill the validation list and the resize info before any event arrives.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.ProcessForce.API.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SAPbouiCOM;
using CylaLia.Core.UI.Menus;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    /// <summary>
    /// The attribute names the same form type that HandleEvent checks.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemPrp")]
    class ItemPropertyEventHandler : ApplicationItemEvent
    {
        public ItemPropertyEventHandler()
        {
            // OnValidateAfter refreshes the form only for items in this list: the property code
            // text box and the word matrix.
            controlsToValidate = new List<string>();
            controlsToValidate.Add("prpCodTbx");
            controlsToValidate.Add("iprWrdMtx");
            // Runs in the constructor so formresizer is set before the first resize event.
            InitializeFormResizeInfo();
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Both the group link and the subgroup link open the group master data form, keyed by
            // U_GrpCode even when the subgroup link was pressed.
            if (itemEvent.ItemUID == "grpCodLnk" || itemEvent.ItemUID == "subLNoLnk")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                // The document is created with an empty key and filled from the values currently
                // on the form, not from the database.
                global::CylaLia.ProcessForce.API.Documents.ItemProperty.IItemProperty document = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemProperty) as IItemProperty;
                (document as UIUDOBean).LoadFromForm(form);
                // With no group on the form, nothing opens and the press goes on to default
                // handling.
                if (!string.IsNullOrEmpty(document.U_GrpCode))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_30", document.U_GrpCode, true);
                    // Cancelling the bubble stops the default link action once the group form has
                    // been opened.
                    SetBubbleEvent(false);
                }
            }
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                try
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    global::CylaLia.ProcessForce.API.Documents.ItemProperty.IItemProperty document = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemProperty) as IItemProperty;
                    (document as UIUDOBean).LoadFromForm(form);
                    document.Words.SetCurrentLine(itemEvent.Row - 1);

                    // The stored word code is turned into the Code key of the word table. A word
                    // that is not found opens nothing.
                    string wordCode = GetWordCode(document.Words.U_WordCode);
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
                    // This runs in finally, so default link handling is suppressed even when the
                    // lookup or the form opening throws.
                    SetBubbleEvent(false);
                }
            }
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;

                try
                {
                    // The "Load" user data source counts matrix loads to suppress. For example, a
                    // value of 2 cancels the next two loads, writing 1 and then 0. A missing or
                    // non-numeric value throws, the inner catch swallows it, and the load
                    // proceeds.
                    int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (load > 0)
                    {
                        form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                        SetBubbleEvent(false);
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
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;

                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
                {
                    // The conditions are set just before the list opens, so it only offers rows
                    // whose U_ItemProp equals "Y".
                    Conditions conditions = SetCflConditions();
                        form.ChooseFromLists.Item("CFL_WordCode").SetConditions(conditions);
                }
            }
            catch (Exception ex)
            {

                throw;
            }
        }
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grpCodCmb")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    // Freezing avoids redraws while the combo and document change. The finally
                    // block unfreezes even if something throws.
                    form.Freeze(true);
                    SAPbouiCOM.ComboBox grpCodCmb = form.Items.Item("grpCodCmb").Specific as ComboBox;
                    SAPbouiCOM.ComboBox subLNoCmb = form.Items.Item("subLNoCmb").Specific as ComboBox;
                    // An empty group selection leaves the subgroup list and the document
                    // unchanged.
                    if (!String.IsNullOrEmpty(grpCodCmb.Selected.Value))
                    {
                        // The subgroup valid values are rebuilt for the chosen group.
                        // U_SubGrpLineNo is then reset to 0 so no subgroup line from the previous
                        // group stays selected.
                        ItemPropertyTools.SetSubgroupValidValues(grpCodCmb.Selected.Value, subLNoCmb);
                        IItemProperty document = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemProperty) as IItemProperty;
                        (document as UIUDOBean).LoadFromForm(form);
                        document.U_SubGrpLineNo = 0;
                        (document as UIUDOBean).LoadToForm(form);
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
            try
            {
                // Refreshes only when the user actually changed one of the watched controls.
                if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    IItemProperty document = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemProperty) as IItemProperty;
                    try
                    {
                        // Loading from the form and straight back makes the form show the
                        // document's state after the edit.
                        form.Freeze(true);
                        (document as UIUDOBean).LoadFromForm(form);
                        (document as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // Refresh errors go to the status bar instead of being rethrown, so
                        // validation itself is not aborted.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormRefreshError", ex.Message);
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
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                SAPbouiCOM.Items items = form.Items;
                SAPbouiCOM.Item wrdRct = items.Item("iprWrdRct");
                SAPbouiCOM.Item wrdMtx = items.Item("iprWrdMtx");
                try
                {
                    // The rectangle is kept 10 units larger than the matrix in each dimension. For
                    // example, a 300 by 150 matrix gives a 310 by 160 rectangle.
                    wrdRct.Height = wrdMtx.Height + 10;
                    wrdRct.Width = wrdMtx.Width + 10;
                }
                finally
                {
                    // The COM references are released in finally, in reverse order of how they
                    // were taken, whether or not resizing succeeded.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(wrdMtx);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(wrdRct);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.ChooseFromListEvent CFL_Event = itemEvent.CFL_Event;
                SAPbouiCOM.Form form = itemEvent.CurrentForm;

                // The handler does nothing when the event carries no selected objects.
                if (CFL_Event.SelectedObjects != null)
                {
                    IItemProperty document = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemProperty) as IItemProperty;
                    (document as UIUDOBean).LoadFromForm(form);

                    if (CFL_Event.ChooseFromListUID == "CFL_WordCode")
                    {
                        for (int i = 0; i < CFL_Event.SelectedObjects.Rows.Count; i++)
                        {
                            string wordCode = CFL_Event.SelectedObjects.GetValue("U_WordCode", i);

                            if (i == 0)
                            {
                                document.Words.SetCurrentLine(CFL_Event.Row - 1 + i);
                            }
                            else
                            {
                                document.Words.Add();
                            }

                            document.Words.U_WordCode = wordCode;
                        }

                        (document as UIUDOBean).LoadToForm(form);
                        // A form in add mode keeps that mode. Any other mode is switched to update
                        // so the changed words can be saved.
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
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // On menu 1282 the group combo gets its valid values from SetGroupValidValues and
                // the subgroup combo is emptied.
                if (menuEvent.MenuUID == "1282")
                {
                    SAPbouiCOM.Form form = menuEvent.CurrentForm;

                    try
                    {
                        // The Items.Count check skips forms that have no items yet.
                        if ((form.Items.Count > 0))
                        {
                            SAPbouiCOM.ComboBox grpCodCmb = form.Items.Item("grpCodCmb").Specific as ComboBox;
                            SAPbouiCOM.ComboBox subLNoCmb = form.Items.Item("subLNoCmb").Specific as ComboBox;

                            if ((grpCodCmb != null) && (subLNoCmb != null))
                            {
                                ItemPropertyTools.SetGroupValidValues(grpCodCmb);

                                // Values are removed from the last index down so the remaining
                                // indices stay valid. With three values, indices 2, 1 and 0 are
                                // removed in that order.
                                for (int i = subLNoCmb.ValidValues.Count; i > 0; i--)
                                {
                                    subLNoCmb.ValidValues.Remove(i - 1, SAPbouiCOM.BoSearchKey.psk_Index);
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
                    // On menu 1281 both combos are emptied and the group values are not refilled.
                    SAPbouiCOM.Form form = menuEvent.CurrentForm;

                    try
                    {
                        SAPbouiCOM.ComboBox grpCodCmb = form.Items.Item("grpCodCmb").Specific as ComboBox;
                        SAPbouiCOM.ComboBox subLNoCmb = form.Items.Item("subLNoCmb").Specific as ComboBox;

                        if ((grpCodCmb != null) && (subLNoCmb != null))
                        {
                            for (int i = grpCodCmb.ValidValues.Count; i > 0; i--)
                            {
                                grpCodCmb.ValidValues.Remove(i - 1, SAPbouiCOM.BoSearchKey.psk_Index);
                            }

                            for (int i = subLNoCmb.ValidValues.Count; i > 0; i--)
                            {
                                subLNoCmb.ValidValues.Remove(i - 1, SAPbouiCOM.BoSearchKey.psk_Index);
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
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only events from the ItemProperty form type reach the overrides above.
                return itemEvent.FormTypeEx == "DORBEFEN_ItemPrp";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Activation is passed to BusinessPartnerRelationsForm.OnParentFormActivate.
                CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations.BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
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
                // The layout path is built from the process's current directory, so it resolves
                // differently if that directory changes.
                formresizer = new FormResizeInfo(String.Concat(Environment.CurrentDirectory, "\\UI\\Forms\\Custom\\ItemProperty\\DORBEFEN_ItemPropertyForm.xml"));
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private string GetWordCode(string wordCode)
        {
            // Empty input returns an empty string without running a query.
            if (string.IsNullOrEmpty(wordCode))
            {
                return string.Empty;
            }

            // The query reads Code from @DORBEFEN_OWRD where U_WordCode equals the given value.
            // The first row's Code is returned, or an empty string when there are no rows, and the
            // using block disposes the recordset.
            CylaLia.Core.DI.Database.QueryManager queryManager = new CylaLia.Core.DI.Database.QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_OWRD";
            queryManager.SetSimpleResultFields(new string[] { "Code" });
            queryManager.SetSimpleWhereFields(new string[] { "U_WordCode" });

            using (CylaLia.Core.DI.Database.CTRecordset recordSet = queryManager.ExecuteSimpleParameters("", wordCode))
            {
                if (recordSet.RecordCount == 0)
                {
                    return string.Empty;
                }
                else
                {
                    return (string)recordSet.Fields.Item("Code").Value;
                }
            }
        }

        private Conditions SetCflConditions()
        {
            try
            {
                
                // A single condition wrapped in its own brackets: U_ItemProp equal to "Y".
                Conditions oConds = new Conditions();
                Condition oCond = oConds.Add();
                
                oCond.BracketOpenNum = 1;
                oCond.Alias = "U_ItemProp";
                oCond.Operation = BoConditionOperation.co_EQUAL;
                oCond.CondVal = "Y";
                oCond.BracketCloseNum = 1;
                
                return oConds;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
