/*
 * Handles SAP Business One UI events for forms of type DORBEFEN_ItemPrp. It opens master data
 * forms from the group links and from the word matrix, filters and applies Choose From List picks
 * into the word matrix, and refills the subgroup combo when the group changes. It also rebuilds or
 * clears the group and subgroup combos on two menu events. Most handlers follow one pattern:
 * create an IItemProperty document with UdoFactoryClass, copy the form's values into it with
 * LoadFromForm, change fields, then write them back with LoadToForm. A "Load" user data source on
 * the form serves as a counter that blocks matrix load events while it is above zero.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    [EnableEvent("DORBEFEN_ItemPrp")]
    [Log(AttributeExclude = true)]
    class ItemPropertyEventHandler: ApplicationItemEvent
    {
        public ItemPropertyEventHandler()
        {
            // Only edits to these two item UIDs trigger the reload-and-redisplay in
            // OnValidateAfter. An item must be added here for its changes to refresh the form.
            controlsToValidate = new List<string>();
            controlsToValidate.Add("prpCodTbx");
            controlsToValidate.Add("iprWrdMtx");
            // Resize info is read from an XML layout file when the handler is constructed, so the
            // working directory at that moment decides which file is found.
            InitializeFormResizeInfo();            
        }
        
        [Log(AttributeExclude = false)]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The group link and the subgroup link lead to the same place: the group's master
                // data form, keyed only by U_GrpCode.
                if ((itemEvent.ItemUID == "grpCodLnk" || itemEvent.ItemUID == "subLNoLnk"))
                {
                    Form form = itemEvent.CurrentForm;
                    // A new document is filled from the form so the link uses the group code as it
                    // currently appears on screen.
                    IItemProperty doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.doItemProperty) as IItemProperty;
                    (doc as UIUDOBean).LoadFromForm(form);

                    if (!string.IsNullOrEmpty(doc.U_GrpCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_30", doc.U_GrpCode, true);
                        // Bubbling is switched off only when a group code exists. With an empty
                        // code the press is passed on unchanged.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        [Log(AttributeExclude = false)]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
                {
                    Form form = itemEvent.CurrentForm;
                    IItemProperty doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.doItemProperty) as IItemProperty;
                    (doc as UIUDOBean).LoadFromForm(form);
                    doc.Words.SetCurrentLine(itemEvent.Row - 1);
                    // The word code stored on the line is translated into the Code key of the
                    // matching @DORBEFEN_OWRD record, and that key is what opens the form.
                    string wordCode = GetWordCode(doc.Words.U_WordCode);

                    if (!string.IsNullOrEmpty(wordCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_34", wordCode, false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Because this is in finally, bubbling is switched off for every matrix link press
                // on this form, even for other matrices or columns and even when no form was
                // opened.
                SetBubbleEvent(false);
            }
        }
        [Log(AttributeExclude = false)]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // If the "Load" data source is missing or not numeric, the inner catch ignores
                    // the error and the load proceeds normally. For example, a value of "2" blocks
                    // this load and stores "1", the next load stores "0" and is also blocked, and
                    // the third load goes through.
                    int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                    if (load > 0)
                    {
                        form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception) { }
            }
            catch (Exception)
            {
                throw;
            }
        }
        [Log(AttributeExclude = false)]
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form oForm = itemEvent.CurrentForm;
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
                {
                    // The conditions are applied again every time before the list opens, so only
                    // words whose U_ItemProp is "Y" are offered.
                    oForm.ChooseFromLists.Item("CFL_WordCode").SetConditions(SetCflConditions());
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        [Log(AttributeExclude = false)]
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "grpCodCmb")
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        // The form is frozen while several controls change and unfrozen in
                        // finally, so a failure does not leave it frozen.
                        form.Freeze(true);
                        ComboBox cmbGroup = form.Items.Item("grpCodCmb").Specific as ComboBox;
                        ComboBox cmbSubgroup = form.Items.Item("subLNoCmb").Specific as ComboBox;

                        // When the group is blank, the subgroup list and the stored subgroup value
                        // are left as they were.
                        if (!string.IsNullOrEmpty(cmbGroup.Selected.Value))
                        {
                            ItemPropertyTools.SetSubgroupValidValues(cmbGroup.Selected.Value, cmbSubgroup);
                            IItemProperty doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.doItemProperty) as IItemProperty;
                            (doc as UIUDOBean).LoadFromForm(form);
                            // The subgroup line number is reset to 0 after the subgroup list is
                            // rebuilt for the new group, so a subgroup picked under the old group
                            // does not stay selected.
                            doc.U_SubGrpLineNo = 0;
                            (doc as UIUDOBean).LoadToForm(form);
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
            catch (Exception)
            {
                throw;
            }
        }
        [Log(AttributeExclude = false)]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // ItemChanged limits the refresh to real edits. Merely leaving the field does not
                // trigger it.
                if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;
                    IItemProperty doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.doItemProperty) as IItemProperty;
                    try
                    {
                        form.Freeze(true);
                        (doc as UIUDOBean).LoadFromForm(form);
                        (doc as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // Refresh errors are reported on the status bar instead of being thrown,
                        // so a failed refresh does not stop the validate event.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormRefreshError", ex.Message);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        [Log(AttributeExclude = false)]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }
        [Log(AttributeExclude = false)]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                Items items = form.Items;
                Item iprWrdRct = items.Item("iprWrdRct");
                Item iprWrdMtx = items.Item("iprWrdMtx");

                try
                {
                    // The frame rectangle is kept 10 units larger than the matrix in each
                    // dimension. For example, a 300 by 200 matrix gives a 310 by 210 rectangle.
                    iprWrdRct.Height = iprWrdMtx.Height + 10;
                    iprWrdRct.Width = iprWrdMtx.Width + 10;
                }
                finally
                {
                    // The COM wrappers are released in finally, in reverse order of acquisition,
                    // and the form reference is not used after its release.
                    Memory.ReleaseComObject(iprWrdMtx);
                    Memory.ReleaseComObject(iprWrdRct);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        [Log(AttributeExclude = false)]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent oData = itemEvent.CFL_Event;
                Form form = itemEvent.CurrentForm;

                // SelectedObjects is null when nothing was chosen, and in that case the form is
                // left untouched.
                if (oData.SelectedObjects != null)
                {
                    IItemProperty doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.doItemProperty) as IItemProperty;
                    (doc as UIUDOBean).LoadFromForm(form);
                    if (oData.ChooseFromListUID == "CFL_WordCode")
                    {
                        for (int i = 0; i < oData.SelectedObjects.Rows.Count; i++)
                        {
                            string wordCode = oData.SelectedObjects.GetValue("U_WordCode", i);
                            if (i == 0)
                            {
                                doc.Words.SetCurrentLine(oData.Row - 1 + i);
                            }
                            else
                            {
                                doc.Words.Add();
                            }

                            doc.Words.U_WordCode = wordCode;
                        }

                        (doc as UIUDOBean).LoadToForm(form);

                        // The update mode is set only outside add mode, so a new record being
                        // entered stays in add mode.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        [Log(AttributeExclude = false)]
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // Menu 1282 refills the group combo and empties the subgroup combo. The subgroup
                // list is refilled later, once a group is chosen in OnComboSelectAfter.
                if (menuEvent.MenuUID == "1282")
                {
                    Form form = menuEvent.CurrentForm;
                    try
                    {
                        // The Items.Count check skips forms that have no items yet, where looking
                        // up the combos would fail.
                        if (form.Items.Count > 0)
                        {
                            ComboBox cmbGroup = form.Items.Item("grpCodCmb").Specific as ComboBox;
                            ComboBox cmbSubgroup = form.Items.Item("subLNoCmb").Specific as ComboBox;
                            if (cmbGroup != null && cmbSubgroup != null)
                            {
                                ItemPropertyTools.SetGroupValidValues(cmbGroup);

                                // Values are removed from the last index down to 0, so each
                                // removal leaves the indexes still to be removed unchanged.
                                for (int i = cmbSubgroup.ValidValues.Count; i > 0; i--)
                                {
                                    cmbSubgroup.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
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
                    // Menu 1281 empties both the group and the subgroup combos without refilling
                    // either one.
                    Form form = menuEvent.CurrentForm;
                    try
                    {
                        ComboBox cmbGroup = form.Items.Item("grpCodCmb").Specific as ComboBox;
                        ComboBox cmbSubgroup = form.Items.Item("subLNoCmb").Specific as ComboBox;
                        if (cmbGroup != null && cmbSubgroup != null)
                        {
                            for (int i = cmbGroup.ValidValues.Count; i > 0; i--)
                            {
                                cmbGroup.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                            }
                            for (int i = cmbSubgroup.ValidValues.Count; i > 0; i--)
                            {
                                cmbSubgroup.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        [Log(AttributeExclude = false)]
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }
        [Log(AttributeExclude = false)]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only forms of type DORBEFEN_ItemPrp are handled by this class.
                bool val = itemEvent.FormTypeEx == "DORBEFEN_ItemPrp";
                return val;
            }
            catch (Exception)
            {
                throw;
            }
        }
        [Log(AttributeExclude = false)]
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The whole activation event is forwarded to
                // BusinessPartnerRelationsForm.OnParentFormActivate.
                BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log(AttributeExclude = false)]
        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout path is built from Environment.CurrentDirectory and not from the
                // assembly location.
                formresizer = new global::CylaLia.Core.UI.Tools.FormResizeInfo(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemProperty\\DORBEFEN_ItemPropertyForm.xml");
            }
            catch (Exception)
            {
                throw;
            }
        }

        private string GetWordCode(string wordCode)
        {
            if (string.IsNullOrEmpty(wordCode)) return string.Empty;

            CylaLia.Core.DI.Database.QueryManager qm = new CylaLia.Core.DI.Database.QueryManager();
            qm.SimpleTableName = "@DORBEFEN_OWRD";
            qm.SetSimpleResultFields("Code");
            qm.SetSimpleWhereFields("U_WordCode");

            // The recordset is disposed by using, including on the early return when no record is
            // found.
            using (CylaLia.Core.DI.Database.CTRecordset rd = qm.ExecuteSimpleParameters("", wordCode))
            {
                if (rd.RecordCount == 0) return string.Empty;
                return rd.Fields.Item("Code").Value;
            }
        }
        /// <summary>
        /// Builds a single condition, U_ItemProp equal to "Y", enclosed in one bracket pair. The
        /// result is applied to CFL_WordCode before the list opens.
        /// </summary>
        private Conditions SetCflConditions()
        {
            try
            {
                Conditions ret = new Conditions();
                Condition edge = ret.Add();
                edge.BracketOpenNum = 1;
                edge.Alias = "U_ItemProp";
                edge.Operation = BoConditionOperation.co_EQUAL;
                edge.CondVal = "Y";
                edge.BracketCloseNum = 1;

                return ret;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
