/*
 * Handles the UI events of the DORBEFEN_ItemPrp form and keeps its item property document and
 * controls in step. Most handlers create a new IItemProperty document, fill it from the form with
 * LoadFromForm, change it, and write it back with LoadToForm, so no document state is kept between
 * events. Link presses open related master data forms. The group combo drives the subgroup combo's
 * valid values, and word choose-from-list picks are written into the word matrix. Menu events 1282
 * and 1281 reset both combos.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.ErrorHandling;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.ItemProperty;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    [EnableEvent("DORBEFEN_ItemPrp")]
    class ItemPropertyEventHandler : ApplicationItemEvent
    {
        #region item events

        [Log(AttributeExclude=true)]
        public ItemPropertyEventHandler()
        {
            // Only items in this list trigger the refresh in OnValidateAfter.
            controlsToValidate = new List<string>();
            controlsToValidate.Add("prpCodTbx");
            controlsToValidate.Add("iprWrdMtx");  
            // Resize info is loaded once per handler instance, from the form XML.
            InitializeFormResizeInfo();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Both links open form DORBEFEN_30 keyed by the group code, so the subgroup link also
            // shows the group and not the subgroup line.
            if (itemEvent.ItemUID == "grpCodLnk" || itemEvent.ItemUID == "subLNoLnk")
            {
                var frm = itemEvent.CurrentForm;
                // The document is built fresh and filled from the form's current values, so it
                // reflects unsaved edits.
                var itemProperty = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DocumentItemProperty) as IItemProperty;
                (itemProperty as UIUDOBean).LoadFromForm(frm);
                if (!string.IsNullOrEmpty(itemProperty.U_GrpCode))
                {
                    // With an empty group code nothing opens and the event keeps bubbling. Once a
                    // form is opened, bubbling is stopped.
                    FormOpener.OpenMasterDataForm("DORBEFEN_30", itemProperty.U_GrpCode, true);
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
                    var frm = itemEvent.CurrentForm;
                    var itemProperty = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DocumentItemProperty) as IItemProperty;
                    (itemProperty as UIUDOBean).LoadFromForm(frm);
                    ((IUDOChildBean)itemProperty.Words).SetCurrentLine(itemEvent.Row - 1);

                    var wordCode = GetWordCode(itemProperty.Words.U_WordCode);

                    if (!string.IsNullOrEmpty(wordCode))
                    {
                        // An empty result, from a blank word or no matching record, opens nothing.
                        FormOpener.OpenMasterDataForm("DORBEFEN_34", wordCode, false);
                    }
                }
                catch (Exception exc)
                {
                    throw exc;
                }
                finally
                {
                    // Bubbling is stopped for every link in this column, even when nothing was
                    // opened or an exception is rethrown.
                    SetBubbleEvent(false);
                }
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;
            int load;
            try
            {
                // The "Load" user data source counts matrix loads still to be suppressed. Each
                // suppressed load lowers it by one, so a value of 2 blocks two loads and then lets
                // later ones through. A missing source or a non-numeric value throws, is ignored,
                // and the load goes ahead.
                load = Convert.ToInt32(frm.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    frm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                // ignore
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
            {
                // The conditions are rebuilt and set again every time this list opens.
                frm.ChooseFromLists.Item("CFL_WordCode").SetConditions(SetCflConditions());
            }
        }
       
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grpCodCmb")
            {
                var frm = itemEvent.CurrentForm;
                try
                {

                    // Freezing stops redraws during the combo and field updates. The finally block
                    // always unfreezes, even on error.
                    frm.Freeze(true);
                    var grpCodeCombo = frm.Items.Item("grpCodCmb").Specific as ComboBox;
                    var subGrpCombo = frm.Items.Item("subLNoCmb").Specific as ComboBox;
                    // An empty selection leaves the subgroup combo and the document unchanged.
                    if (!string.IsNullOrEmpty(grpCodeCombo.Selected.Value))
                    {
                        // The subgroup options are replaced with those of the newly selected
                        // group.
                        ItemPropertyTools.SetSubgroupValidValues(grpCodeCombo.Selected.Value, subGrpCombo);

                        var itemProperty = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DocumentItemProperty) as IItemProperty;
                        (itemProperty as UIUDOBean).LoadFromForm(frm);
                        // Resetting the subgroup line to 0 stops a subgroup chosen under the
                        // previous group from staying selected.
                        itemProperty.U_SubGrpLineNo = 0;
                        (itemProperty as UIUDOBean).LoadToForm(frm);
                    }                       
                }
                catch (Exception exc)
                {
                    throw exc;
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // ItemChanged limits the refresh to values the user actually altered on one of the
            // listed items.
            if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
            {
                var frm = itemEvent.CurrentForm;

                var itemProperty = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DocumentItemProperty) as IItemProperty;
                try
                {
                    // Reading the form into the document and writing it back rewrites all bound
                    // fields from the document's values.
                    frm.Freeze(true);
                    (itemProperty as UIUDOBean).LoadFromForm(frm);
                    (itemProperty as UIUDOBean).LoadToForm(frm);
                }
                catch (Exception exc)
                {
                    // Errors here are shown on the status bar instead of being rethrown, so
                    // validation still completes.
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormRefreshError", exc.Message);
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;
            var items = frm.Items;
            var frameItem = items.Item("iprWrdRct");
            var matrixItem = items.Item("iprWrdMtx");
            try
            {
                // The frame is kept 10 larger than the matrix in each direction, so a 300 by 500
                // matrix gets a 310 by 510 frame.
                frameItem.Height = matrixItem.Height + 10;
                frameItem.Width = matrixItem.Width + 10;
            }
            finally
            {
                // The COM references are released in finally, so they are freed even if resizing
                // fails.
                Memory.ReleaseComObject(matrixItem);
                Memory.ReleaseComObject(frameItem);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(frm);
            }
        }
        
        
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent cfl_event = itemEvent.CFL_Event;
            var frm = itemEvent.CurrentForm;
            // SelectedObjects is null when the list is closed without a selection. In that case
            // nothing is loaded or changed.
            if (cfl_event.SelectedObjects != null)
            {
                var itemProperty = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DocumentItemProperty) as IItemProperty;
                (itemProperty as UIUDOBean).LoadFromForm(frm);
                
                if (cfl_event.ChooseFromListUID == "CFL_WordCode")
                {
                    for (int i = 0; i < cfl_event.SelectedObjects.Rows.Count; i++)
                    {
                        string concatedWordCode = cfl_event.SelectedObjects.GetValue("U_WordCode", i);
                        if (i == 0)
                        {
                            ((IUDOChildBean)itemProperty.Words).SetCurrentLine(cfl_event.Row - 1 + i);
                        }
                        else
                        {
                            ((IUDOChildBean)itemProperty.Words).Add();
                        }

                        itemProperty.Words.U_WordCode = concatedWordCode;
                    }

                    (itemProperty as UIUDOBean).LoadToForm(frm);
                    // An existing record is switched to update mode so the new word lines can be
                    // saved. Add mode is left as it is.
                    if (frm.Mode != BoFormMode.fm_ADD_MODE)
                    {
                        frm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            // Menu 1282 reloads the group combo's valid values and empties the subgroup combo.
            if (menuEvent.MenuUID == "1282")
            {
                var frm = menuEvent.CurrentForm;
                try
                {
                    // The Items.Count check skips forms that have no items yet.
                    if (frm.Items.Count > 0)
                    {
                        var combo = frm.Items.Item("grpCodCmb").Specific as ComboBox;
                        var subGrpCombo = frm.Items.Item("subLNoCmb").Specific as ComboBox;
                        if (combo != null && subGrpCombo != null)
                        {
                            ItemPropertyTools.SetGroupValidValues(combo);
                            // Valid values are removed by index from the last to the first, so the
                            // indices still to be removed do not shift.
                            for (int i = subGrpCombo.ValidValues.Count; i > 0; i--)
                            {
                                subGrpCombo.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                            }                                
                        }
                    }
                }
                catch (Exception exc)
                {
                    throw exc;
                }
            }
            else if (menuEvent.MenuUID == "1281")
            {
                // Menu 1281 empties both combos, with the same backwards removal.
                var frm = menuEvent.CurrentForm;
                try
                {
                    var combo = frm.Items.Item("grpCodCmb").Specific as ComboBox;
                    var subGrpCombo = frm.Items.Item("subLNoCmb").Specific as ComboBox;
                    if (combo != null && subGrpCombo != null)
                    {
                        for (int i = combo.ValidValues.Count; i > 0; i--)
                        {
                            combo.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                        }
                        for (int i = subGrpCombo.ValidValues.Count; i > 0; i--)
                        {
                            subGrpCombo.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                        }
                    }
                }
                catch (Exception exc)
                {
                    throw exc;
                }
            }
        }
        #endregion

        #region system events

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }

        private string GetWordCode(string wordCode)
        {
            // A blank code returns an empty string without running a query.
            if (string.IsNullOrEmpty(wordCode))
            {
                return string.Empty;
            }
            // The query selects Code from @DORBEFEN_OWRD where U_WordCode equals the given code.
            // The Code of the current record is returned, or an empty string when there are no
            // records.
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_OWRD";
            qm.SetSimpleResultFields("Code");
            qm.SetSimpleWhereFields("U_WordCode");

            using (CTRecordset rs = qm.ExecuteSimpleParameters(String.Empty, wordCode))
            {
                if (rs.RecordCount == 0)
                    return string.Empty;
                else
                    return rs.Fields.Item("Code").Value;
            }
        }

        /// <summary>
        /// Only forms of type DORBEFEN_ItemPrp reach this handler's events.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return (itemEvent.FormTypeEx == "DORBEFEN_ItemPrp");
        }
        
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Activation of this form is passed on to BusinessPartnerRelationsForm.
            BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }
        #endregion


        public void InitializeFormResizeInfo()
        {
            // The path is built from the process's current directory, so the XML must sit under
            // UI\Forms\Custom\ItemProperty below the working directory.
            string path = string.Concat(Environment.CurrentDirectory, "\\UI\\Forms\\Custom\\ItemProperty\\DORBEFEN_ItemPropertyForm.xml");
            formresizer = new FormResizeInfo(path);
        }


        private Conditions SetCflConditions()
        {
            try
            {
                // One bracketed condition, U_ItemProp equal to "Y", limits the word list to
                // records with that flag set.
                Conditions oConds = new Conditions();
                Condition oCond = null;

                oCond = oConds.Add();
                oCond.BracketOpenNum = 1;
                oCond.Alias = "U_ItemProp";
                oCond.Operation = BoConditionOperation.co_EQUAL;
                oCond.CondVal = "Y";
                oCond.BracketCloseNum = 1;

                return oConds;
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }
    }   
}
