/*
 * Handles SAP Business One UI item and menu events for forms whose type is "DORBEFEN_ItemPrp",
 * with HandleEvent as the filter that decides whether the other handlers see an event. Most
 * handlers create an empty item property document through the UDO factory, fill it from the form
 * with LoadFromForm, change it, and write it back with LoadToForm, so each event works on a fresh
 * copy of what is on screen. Link presses open master data forms for the group or a matrix word,
 * and choose-from-list results write word codes into matrix lines. The group and subgroup combo
 * boxes are refilled or emptied by menu events and group selection. Besides the base class, the
 * only state is the list of controls that trigger a refresh and the resize info built in the
 * constructor.
 */
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Callbacks;
using CylaLia.Core.Application;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Data;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.ProcessForce.API.Utils;
using SAPbouiCOM;
using System.Runtime.InteropServices;
using CylaLia.ProcessForce.Extensions;
using CylaLia.Core.ComponentModel;
using CylaLia.ProcessForce.UI.Events.Custom.ItemProperty.Validators;
using CylaLia.Core.UI.Tools;
using System.Resources;
using CylaLia.ProcessForce.UI.Forms.Custom.ItemProperties;
using System.Xml.Linq;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    /// <summary>
    /// The key given here is the same string that HandleEvent compares with the form type.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemPrp")]
    internal class ItemPropertyEventHandler : ApplicationItemEvent
    {
        public ItemPropertyEventHandler()
            : base()
        {
            // OnValidateAfter reads this list, so only the property code text box and the words
            // matrix cause a form refresh after validation.
            controlsToValidate = new List<string>();
            controlsToValidate.Add("prpCodTbx");
            controlsToValidate.Add("iprWrdMtx");
            InitializeFormResizeInfo();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both link buttons open the form keyed by U_GrpCode, so the subgroup link also
                // leads to the group record.
                if (itemEvent.ItemUID == "grpCodLnk" || itemEvent.ItemUID == "subLNoLnk")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    // The document starts empty and is filled from the form, so the link sees
                    // unsaved values currently on screen.
                    IItemProperty itemProperty = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IPR) as IItemProperty;
                    (itemProperty as UIUDOBean).LoadFromForm(form);
                    if (!string.IsNullOrEmpty(itemProperty.U_GrpCode))
                    {
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_30", itemProperty.U_GrpCode, true);
                        // The event is cancelled only when a group code exists; with an empty
                        // group the default link behaviour still runs.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
}

public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
                {
                    try
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        IItemProperty itemProperty = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IPR) as IItemProperty;
                        (itemProperty as UIUDOBean).LoadFromForm(form);
                        itemProperty.Words.SetCurrentLine(itemEvent.Row - 1);
                        // The matrix cell holds a U_WordCode value; GetWordCode looks up the
                        // record's Code, which is what OpenMasterDataForm is given.
                        string wordCode = GetWordCode(itemProperty.Words.U_WordCode);
                        if (!string.IsNullOrEmpty(wordCode))
                        
                            API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_34", wordCode, false);
                         

                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        // Cancelling in finally means the default link action never runs for this
                        // column, even when no Code is found or the lookup throws.
                        SetBubbleEvent(false);

                    }

                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    // The "Load" user data source works as a countdown: while it is positive, each
                    // matrix load event decrements it and is cancelled. For example, a value of 2
                    // blocks the next two loads and lets the third through. If reading or parsing
                    // it throws, the exception is swallowed and the load goes ahead.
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
                    // The conditions are rebuilt each time the list opens, so the list offers only
                    // rows whose U_ItemProp equals "Y".
                    form.ChooseFromLists.Item("CFL_WordCode").SetConditions(SetCflConditions());
                }
            }
            catch (Exception ex)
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
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    try
                    {
                        // The form is frozen while the combos and values are rewritten, and the
                        // finally block unfreezes it even if a step throws.
                        form.Freeze(true);
                        SAPbouiCOM.ComboBox grCombo = form.Items.Item("grpCodCmb").Specific as SAPbouiCOM.ComboBox;
                        SAPbouiCOM.ComboBox subGrCombo = form.Items.Item("subLNoCmb").Specific as SAPbouiCOM.ComboBox;
                        // If no group is selected, the subgroup values and the line number are
                        // left unchanged.
                        if (!string.IsNullOrEmpty(grCombo.Selected.Value))
                        {
                            ItemPropertyTools.SetSubgroupValidValues(grCombo.Selected.Value, subGrCombo);
                            IItemProperty itemProperty = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IPR) as IItemProperty;
                            (itemProperty as UIUDOBean).LoadFromForm(form);
                            // The subgroup line is reset to 0 because the earlier subgroup
                            // belonged to the previous group; LoadToForm then pushes the reset
                            // back to the screen.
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

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Validation without an actual change, or on a control not in the list, does
                // nothing.
                if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    IItemProperty itemProperty = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IPR) as IItemProperty;
                    try
                    {
                        // Loading from the form and straight back re-renders the screen from the
                        // document's own state. Errors are shown on the status bar instead of
                        // rethrown, so the event flow continues.
                        form.Freeze(true);
                        (itemProperty as UIUDOBean).LoadFromForm(form);
                        (itemProperty as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormRefreshError",new object[] {  ex.Message});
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
                SAPbouiCOM.Item grid, wordControl;
                grid = items.Item("iprWrdMtx");
                wordControl = items.Item("iprWrdRct");
                try
                {
                    // The rectangle is made 10 units taller and wider than the matrix; its
                    // position is not changed.
                    wordControl.Height = grid.Height + 10;
                    wordControl.Width = grid.Width + 10;

                }
                finally
                {
                    // The COM references are released in finally, so they are freed even if
                    // resizing throws.
                    Memory.ReleaseComObject(grid);
                    Memory.ReleaseComObject(wordControl);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(form);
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
                SAPbouiCOM.ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                // SelectedObjects is null when the list is closed without a choice, and nothing is
                // changed then.
                if (cflEvent.SelectedObjects != null)
                {
                    IItemProperty itemProperty = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IPR) as IItemProperty;
                    (itemProperty as UIUDOBean).LoadFromForm(form);
                    if (cflEvent.ChooseFromListUID == "CFL_WordCode")
                    {
                        // The first selected row overwrites the matrix line the list was opened
                        // from (cflEvent.Row - 1, since i is 0). Each later row calls Words.Add
                        // before its code is assigned. For example, choosing three words from row
                        // 2 writes the first to line index 1 and adds two more lines.
                        for (int i = 0; i < cflEvent.SelectedObjects.Rows.Count; i++)
                        {
                            string wordCode   = cflEvent.SelectedObjects.GetValue("U_WordCode", i);
                            if (i == 0)
                                itemProperty.Words.SetCurrentLine(cflEvent.Row - 1 + i);
                            else
                                itemProperty.Words.Add();

                            itemProperty.Words.U_WordCode = wordCode;
                        }
                        (itemProperty as UIUDOBean).LoadToForm(form);
                        // The form moves to update mode so the changed words can be saved; add
                        // mode is kept for a new document.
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

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // Under this menu the group combo is refilled and the subgroup combo is emptied,
                // because its values depend on a group that is no longer chosen.
                if (menuEvent.MenuUID == "1282")
                {
                    SAPbouiCOM.Form form = menuEvent.CurrentForm;
                    try
                    {
                        // The Items.Count check skips forms that have no items yet, where looking
                        // up the combos would fail.
                        if (form.Items.Count > 0)
                        {
                            var grCombo = form.Items.Item("grpCodCmb").Specific as SAPbouiCOM.ComboBox;
                            var subGrCombo = form.Items.Item("subLNoCmb").Specific as SAPbouiCOM.ComboBox;
                            if (grCombo != null && subGrCombo != null)
                            {
                                ItemPropertyTools.SetGroupValidValues(grCombo);
                                // Values are removed by index from the last one down, so the
                                // remaining indexes do not shift. For example, a count of 3
                                // removes indexes 2, 1 and 0.
                                for (int i = subGrCombo.ValidValues.Count; i > 0; i--)
                                    subGrCombo.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);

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
                    // Under this menu both combos are emptied and the group combo is not refilled.
                    SAPbouiCOM.Form form = menuEvent.CurrentForm;
                    try
                    {
                        var grCombo = form.Items.Item("grpCodCmb").Specific as SAPbouiCOM.ComboBox;
                        var subGrCombo = form.Items.Item("subLNoCmb").Specific as SAPbouiCOM.ComboBox;
                        if (grCombo != null && subGrCombo != null)
                        {
                            for (int i = grCombo.ValidValues.Count; i > 0; i--)
                                grCombo.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                            for (int i = subGrCombo.ValidValues.Count; i > 0; i--)
                                subGrCombo.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);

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
                // Returns true only for this form type, so the handlers above run only for item
                // property forms.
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
                // Activation is passed to BusinessPartnerRelationsForm, which receives the item
                // event from this parent form.
                BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #region Additional Methods

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout file path is built from the process's current directory, so the
                // result depends on the working directory at startup.
                formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemProperty\\DORBEFEN_ItemPropertyForm.xml");
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private string GetWordCode(string wordCode)
        {
            // An empty or null input returns an empty string without running a query.
            if (string.IsNullOrEmpty(wordCode))
                return string.Empty;
            QueryManager qm = new QueryManager();
            // This queries the Code field of @DORBEFEN_OWRD where U_WordCode equals the given
            // value. If no record matches, the result is an empty string; otherwise the Code of
            // the first record returned is used.
            qm.SimpleTableName = "@DORBEFEN_OWRD";
            qm.SetSimpleResultFields("Code");
            qm.SetSimpleWhereFields("U_WordCode");
            using (var recordset = qm.ExecuteSimpleParameters(string.Empty, wordCode))
            {
                if (recordset.RecordCount == 0)
                    return string.Empty;
                return recordset.Fields.Item("Code").Value;
            }
        }

        private Conditions SetCflConditions()
        {
            try
            {
                // The Conditions collection is a COM object created from its class ID. It holds
                // one condition enclosed in a single pair of brackets.
                Conditions conditions = (Conditions)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("2BF953B9-745C-4CFE-8337-094653DE508B")));
                Condition condition = conditions.Add();
                condition.BracketOpenNum = 1;
                condition.Alias = "U_ItemProp";
                condition.Operation = BoConditionOperation.co_EQUAL;
                condition.CondVal = "Y";
                condition.BracketCloseNum = 1;
                return conditions;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion
    }
}
