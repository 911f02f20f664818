/*
 * Handles UI events for forms of type DORBEFEN_ItemPrp, which edit an item property with a group,
 * a subgroup and a matrix of word codes. Most handlers follow one pattern: create an IItemProperty
 * document through the UDO factory, fill it from the form with LoadFromForm, change it, and write
 * it back with LoadToForm, so edits go through the document rather than straight into the
 * controls. Before-handlers call SetBubbleEvent(false) to stop the default processing when they
 * open a linked master-data form or skip a matrix load. The group and subgroup combo values are
 * rebuilt on group selection and on menu 1282, and cleared on menu 1281. A query on @DORBEFEN_OWRD
 * maps a stored word code to its record Code for link navigation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.Callbacks;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms.Documents;
using CylaLia.ProcessForce.API.Forms;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.CostAccounting;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    [EnableEvent("DORBEFEN_ItemPrp")]
    class ItemPropertyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// controlsToValidate lists the items whose changes trigger the full form refresh in
        /// OnValidateAfter; any exception from InitializeFormResizeInfo propagates out of this
        /// constructor.
        /// </summary>
        public ItemPropertyEventHandler()
            : base()
        {
            controlsToValidate = new List<string>();
            controlsToValidate.Add("prpCodTbx");
            controlsToValidate.Add("iprWrdMtx");
            InitializeFormResizeInfo();
        }
        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Both link buttons open the group master form DORBEFEN_30, keyed by the
                // document's group code; when the group code is empty nothing opens and the event
                // keeps bubbling.
                if (itemEvent.ItemUID == "grpCodLnk" || itemEvent.ItemUID == "subLNoLnk")
                {
                    Form Form = itemEvent.CurrentForm;
                    IItemProperty doc = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OITP)) as IItemProperty;
                    doc.LoadFromForm(Form);
                    if (!string.IsNullOrEmpty(doc.U_GrpCode))
                    {
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_30", doc.U_GrpCode, true);
                        // The default link action is cancelled only when a form was actually
                        // opened.
                        SetBubbleEvent(false);
                    }

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
                {
                    try
                    {
                        Form Form = itemEvent.CurrentForm;
                        IItemProperty doc = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OITP)) as IItemProperty;
                        doc.LoadFromForm(Form);
                        doc.Words.SetCurrentLine(itemEvent.Row - 1);
                        // The line stores a U_WordCode value, which must be translated to the
                        // table's Code before DORBEFEN_34 can be opened with it.
                        string wordCode = GetWordCode(doc.Words.U_WordCode);
                        if (!string.IsNullOrEmpty(wordCode))
                        {
                            CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_34", wordCode, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        // Runs in finally, so the built-in link for this column is cancelled
                        // whether the lookup found a code, found none or threw.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                Form Form = itemEvent.CurrentForm;
                try
                {
                    // The user data source "Load" counts matrix loads to suppress: while it is
                    // above zero, each load decrements it and is cancelled, so a value of 2 skips
                    // the next two loads and lets the third through. Any failure reading or
                    // converting it is swallowed and the load proceeds.
                    int access = Convert.ToInt32(Form.DataSources.UserDataSources.Item("Load").Value);
                    if (access > 0)
                    {
                        Form.DataSources.UserDataSources.Item("Load").Value = (access - 1).ToString();
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception) { }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public override void OnChooseFromListBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                Form Form = itemEvent.CurrentForm;
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
                {
                    // The conditions are set just before the list opens, so CFL_WordCode only
                    // offers records whose U_ItemProp equals Y; other lists keep their own
                    // conditions.
                    Form.ChooseFromLists.Item("CFL_WordCode").SetConditions(SetCflConditions());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public override void OnComboSelectAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "grpCodCmb")
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops redraws while the combo values and form data are
                        // rewritten; the finally always unfreezes, even when an exception is
                        // rethrown.
                        form.Freeze(true);
                        ComboBox grpCmb = form.Items.Item("grpCodCmb").Specific as ComboBox;
                        ComboBox subGrpCmb = form.Items.Item("subLNoCmb").Specific as ComboBox;
                        // An empty group selection leaves the subgroup combo and the data
                        // untouched.
                        if (!string.IsNullOrEmpty(grpCmb.Selected.Value))
                        {
                            ItemPropertyTools.SetSubgroupValidValues(grpCmb.Selected.Value, subGrpCmb);
                            IItemProperty doc = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OITP)) as IItemProperty;
                            doc.LoadFromForm(form);
                            // The subgroup line number is reset to 0 because the old subgroup
                            // belonged to the previous group, and the subgroup combo has just been
                            // refilled for the new one.
                            doc.U_SubGrpLineNo = 0;
                            doc.LoadToForm(form);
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
                throw ex;
            }
        }
        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Only changed values in prpCodTbx or iprWrdMtx trigger the refresh; other items
                // are ignored.
                if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;
                    IItemProperty doc = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OITP)) as IItemProperty;
                    try
                    {
                        form.Freeze(true);
                        // Loading the form into the document and straight back rewrites every
                        // bound control from the document's state; errors are shown in the status
                        // bar instead of being thrown.
                        doc.LoadFromForm(form);
                        doc.LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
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
                throw ex;
            }
        }
        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                Items items = form.Items;
                Item formFrame = items.Item("iprWrdRct");
                Item itemPropertyMatrix = items.Item("iprWrdMtx");
                try
                {
                    // The frame rectangle iprWrdRct follows the matrix size plus 10 in each
                    // dimension, so a 400 by 200 matrix gives a 410 by 210 frame.
                    formFrame.Height = itemPropertyMatrix.Height + 10;
                    formFrame.Width = itemPropertyMatrix.Width + 10;
                }
                finally
                {
                    // The COM references obtained above are released in finally whether or not the
                    // resize succeeded, inner objects before their containers.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemPropertyMatrix);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formFrame);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent cfl = itemEvent.CFL_Event;
                Form Form = itemEvent.CurrentForm;
                // SelectedObjects is null when the list is closed without a choice, and nothing is
                // changed then.
                if (cfl.SelectedObjects != null)
                {
                    IItemProperty doc = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OITP)) as IItemProperty;
                    doc.LoadFromForm(Form);
                    if (cfl.ChooseFromListUID == "CFL_WordCode")
                    {

                        for (int i = 0; i < cfl.SelectedObjects.Rows.Count; i++)
                        {
                            string value = cfl.SelectedObjects.GetValue("U_WordCode", i);
                            if (i == 0)
                            {
                                doc.Words.SetCurrentLine((cfl.Row - 1) + i);
                            }
                            else doc.Words.Add();
                            doc.Words.U_WordCode = value;
                        }
                        doc.LoadToForm(Form);
                        // An existing record is switched to update mode so the change can be
                        // saved; add mode is left as it is.
                        if (Form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            Form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1282")
                {
                    Form Form = menuEvent.CurrentForm;
                    try
                    {
                        // In menu 1282 the group combo is refilled by SetGroupValidValues and the
                        // subgroup combo is emptied, because its values depend on a group that has
                        // not been chosen yet.
                        if (Form.Items.Count > 0)
                        {
                            ComboBox grpCmb = Form.Items.Item("grpCodCmb").Specific as ComboBox;
                            ComboBox subCmp = Form.Items.Item("subLNoCmb").Specific as ComboBox;
                            if (grpCmb != null && subCmp != null)
                            {
                                ItemPropertyTools.SetGroupValidValues(grpCmb);
                                // Removing by index from the last entry down keeps the remaining
                                // indexes valid while the collection shrinks.
                                for (int i = subCmp.ValidValues.Count; i > 0; i--)
                                {
                                    subCmp.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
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
                    // In menu 1281 both combos are emptied; unlike menu 1282 there is no check on
                    // Items.Count first.
                    Form Form = menuEvent.CurrentForm;
                    try
                    {
                        ComboBox grpCmb = Form.Items.Item("grpCodCmb").Specific as ComboBox;
                        ComboBox subCmp = Form.Items.Item("subLNoCmb").Specific as ComboBox;
                        if (grpCmb != null && subCmp != null)
                        {
                            for (int i = grpCmb.ValidValues.Count; i > 0; i--)
                            {
                                grpCmb.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                            }
                            for (int i = subCmp.ValidValues.Count; i > 0; i--)
                            {
                                subCmp.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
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
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only forms of type DORBEFEN_ItemPrp are handled; the value matches the EnableEvent
            // attribute on the class.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemPrp";
        }


        public override void OnFormActivateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Every activation of this form is forwarded to
                // BusinessPartnerRelationsForm.OnParentFormActivate with the same event.
                CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations.BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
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
                // The path is built from the process's current working directory, so the XML is
                // only found when that directory contains UI\Forms\Custom\ItemProperty.
                formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemProperty\\DORBEFEN_ItemPropertyForm.xml");
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private string GetWordCode(string wordCode)
        {
            if (string.IsNullOrEmpty(wordCode))
                return string.Empty;
            CylaLia.Core.DI.Database.QueryManager qm = new CylaLia.Core.DI.Database.QueryManager();
            qm.SimpleTableName = "@DORBEFEN_OWRD";
            qm.SetSimpleResultFields(new string[] { "Code" });
            qm.SetSimpleWhereFields(new string[] { "U_WordCode" });
            // The using block disposes the recordset on both return paths.
            using (CylaLia.Core.DI.Database.CTRecordset rs = qm.ExecuteSimpleParameters(string.Empty, new object[] { wordCode }))
            {
                if (rs.RecordCount == 0)
                    return string.Empty;
                return rs.Fields.Item("Code").Value;
            }
        }
        /// <summary>
        /// Builds a single condition, U_ItemProp equal to Y, wrapped in one bracket pair; a new
        /// Conditions object is created on each call, and SetConditions replaces whatever the list
        /// had before.
        /// </summary>
        SAPbouiCOM.Conditions SetCflConditions()
        {
            try
            {
                SAPbouiCOM.Conditions oConditions = new SAPbouiCOM.Conditions();
                SAPbouiCOM.Condition oCondition;
                oCondition = oConditions.Add();
                oCondition.BracketOpenNum = 1;
                oCondition.Alias = "U_ItemProp";
                oCondition.Operation = BoConditionOperation.co_EQUAL;
                oCondition.CondVal = "Y";
                oCondition.BracketCloseNum = 1;
                return oConditions;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

    }
}
