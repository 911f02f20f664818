/*
 * Handles the SAP Business One UI events of the item property form (form type "DORBEFEN_ItemPrp"):
 * link presses, matrix loads, choose-from-list picks, combo selections, validations, resizes and
 * menu-driven mode changes. Most handlers share one round trip: they create an item property
 * document through UdoFactoryClass, copy the form's current values into it with LoadFromForm, read
 * or change its fields, and write them back with LoadToForm. SetBubbleEvent(false) stops the
 * application's default handling once a handler has done the work itself. The group and subgroup
 * combo boxes are kept in step by ItemPropertyTools when a group is picked, and are refilled or
 * cleared on menu events.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.ProcessForce.UI.Events.Custom.ItemProperty;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    /// <summary>
    /// The attribute and the HandleEvent override bind this handler to the form type; its events
    /// come in through the ApplicationItemEvent overrides below.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ItemPrp")]
    internal class ItemPropertyEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Only the controls listed in controlsToValidate trigger the refresh in OnValidateAfter,
        /// and the resize layout is loaded once here.
        /// </summary>
        public ItemPropertyEventHandler()
        {
            controlsToValidate = new List<string>();
            controlsToValidate.Add("prpCodTbx");
            controlsToValidate.Add("iprWrdMtx");
            InitializeFormResizeInfo();
        }

        [Log]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Both links open the group master data form using the document's U_GrpCode. Default
            // link handling is stopped only when a group code exists; with no group code the event
            // bubbles on.
            if (itemEvent.ItemUID == "grpCodLnk" || itemEvent.ItemUID == "subLNoLnk")
            {
                Form oForm = itemEvent.CurrentForm;
                IItemProperty itemPropertyDoc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OITP) as IItemProperty;
                (itemPropertyDoc as API.Core.UIUDOBean).LoadFromForm(oForm);

                if (!string.IsNullOrEmpty(itemPropertyDoc.U_GrpCode))
                {
                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_30", itemPropertyDoc.U_GrpCode, true);
                    SetBubbleEvent(false);
                }
            }
        }

        [Log]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                try
                {
                    Form oForm = itemEvent.CurrentForm;
                    IItemProperty itemPropertyDoc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OITP) as IItemProperty;
                    (itemPropertyDoc as API.Core.UIUDOBean).LoadFromForm(oForm);

                    itemPropertyDoc.Words.SetCurrentLine(itemEvent.Row - 1);
                    // The matrix holds U_WordCode, but the master data form is opened by the Code
                    // that GetWordCode looks up for it.
                    string wordCode = GetWordCode(itemPropertyDoc.Words.U_WordCode);
                    if (!string.IsNullOrEmpty(wordCode))
                    {
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_34", wordCode, false);
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    // Default handling is suppressed in every case for this column, even when no
                    // code is found or an exception is rethrown.
                    SetBubbleEvent(false);
                }
            }
        }

        [Log]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;

            try
            {
                // The "Load" user data source works as a counter of matrix loads to block. A value
                // of 2 blocks the next two loads (2→1, 1→0) and lets the third through. A missing
                // or non-numeric value is swallowed, and the load proceeds.
                int toSubstract = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                if (toSubstract > 0)
                {
                    oForm.DataSources.UserDataSources.Item("Load").Value = (toSubstract - 1).ToString();
                    SetBubbleEvent(false);
                }
            }
            catch (Exception) { }
        }

        [Log]
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;
            // Before the list opens, its conditions are replaced so it offers only words flagged
            // U_ItemProp = "Y".
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
            {
                oForm.ChooseFromLists.Item("CFL_WordCode").SetConditions(this.SetCflConditions());
            }
        }

        [Log]
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grpCodCmb")
            {
                Form oForm = itemEvent.CurrentForm;

                try
                {
                    // Freezing stops redraws while combos and fields change; the finally block
                    // unfreezes even if an exception is rethrown.
                    oForm.Freeze(true);

                    ComboBox oGrpCmb = oForm.Items.Item("grpCodCmb").Specific as ComboBox;
                    ComboBox oSubCmb = oForm.Items.Item("subLNoCmb").Specific as ComboBox;

                    // An empty selection leaves both the subgroup list and the document untouched.
                    if (!String.IsNullOrEmpty(oGrpCmb.Selected.Value))
                    {
                        ItemPropertyTools.SetSubgroupValidValues(oGrpCmb.Selected.Value, oSubCmb);

                        IItemProperty itemPropertyDoc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OITP) as IItemProperty;
                        (itemPropertyDoc as API.Core.UIUDOBean).LoadFromForm(oForm);

                        // The subgroup line number is reset to 0 so a subgroup from the previously
                        // selected group does not stay on the form after its valid values change.
                        itemPropertyDoc.U_SubGrpLineNo = 0;
                        (itemPropertyDoc as API.Core.UIUDOBean).LoadToForm(oForm);
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
        }

        [Log]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only an edited value in one of the two listed controls causes the form to be
            // rewritten from the document.
            if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
            {
                Form oForm = itemEvent.CurrentForm;
                IItemProperty itemPropertyDoc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OITP) as IItemProperty;

                try
                {
                    oForm.Freeze(true);

                    (itemPropertyDoc as  API.Core.UIUDOBean).LoadFromForm(oForm);
                    (itemPropertyDoc as  API.Core.UIUDOBean).LoadToForm(oForm);
                }
                catch (Exception e)
                {
                    // Unlike the other handlers, a failure here is shown on the status bar and is
                    // not rethrown.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormRefreshError", e.Message);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
        }

        [Log]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;
            Items oItems = oForm.Items;
            // The frame rectangle is kept 10 larger than the matrix in each direction; a 300×150
            // matrix gives a 310×160 rectangle.
            Item oRect = oItems.Item("iprWrdRct");
            Item oMatrix = oItems.Item("iprWrdMtx");
            try
            {
                oRect.Height = oMatrix.Height + 10;
                oRect.Width = oMatrix.Width + 10;
            }
            finally
            {
                // All COM objects taken here, including the form from the event, are released in
                // the finally block whether or not resizing succeeded.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oMatrix);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oRect);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oItems);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }

        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
            Form oForm = itemEvent.CurrentForm;
            // Without selected objects nothing is loaded or written.
            if (oCFLEvento.SelectedObjects != null)
            {
                IItemProperty itemPropertyDoc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OITP) as IItemProperty;
                (itemPropertyDoc as API.Core.UIUDOBean).LoadFromForm(oForm);
                if (oCFLEvento.ChooseFromListUID == "CFL_WordCode")
                {
                    for (int i = 0; i < oCFLEvento.SelectedObjects.Rows.Count; i++)
                    {
                        string oNewWord = oCFLEvento.SelectedObjects.GetValue("U_WordCode", i);
                        if (i == 0)
                        {
                            itemPropertyDoc.Words.SetCurrentLine(oCFLEvento.Row - 1 + i);
                        }
                        else
                        {
                            itemPropertyDoc.Words.Add();
                        }

                        itemPropertyDoc.Words.U_WordCode = oNewWord;
                    }

                    (itemPropertyDoc as API.Core.UIUDOBean).LoadToForm(oForm);

                    // The form moves to update mode so the changed lines can be saved; a form in
                    // add mode stays in add mode.
                    if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                    {
                        oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
        }

        [Log]
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            // For menu 1282, group valid values are refilled and subgroup values cleared. The
            // Items.Count check skips forms that have no items yet.
            if (menuEvent.MenuUID == "1282")
            {
                Form oForm = menuEvent.CurrentForm;
                try
                {
                    if (oForm.Items.Count > 0)
                    {
                        ComboBox oGrpCmb = oForm.Items.Item("grpCodCmb").Specific as ComboBox;
                        ComboBox oSubCmb = oForm.Items.Item("subLNoCmb").Specific as ComboBox;

                        if (oGrpCmb != null && oSubCmb != null)
                        {
                            ItemPropertyTools.SetGroupValidValues(oGrpCmb);

                            // Values are removed by index from the last one down so that the
                            // indexes still to be removed stay valid; with 3 values, indexes 2, 1
                            // and 0 are removed.
                            for (int i = oSubCmb.ValidValues.Count; i > 0; i--)
                            {
                                oSubCmb.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            // For menu 1281, both combos are emptied.
            if (menuEvent.MenuUID == "1281")
            {
                Form oForm = menuEvent.CurrentForm;
                try
                {
                    ComboBox oGrpCmb = oForm.Items.Item("grpCodCmb").Specific as ComboBox;
                    ComboBox oSubCmb = oForm.Items.Item("subLNoCmb").Specific as ComboBox;

                    if (oGrpCmb != null && oSubCmb != null)
                    {
                        for (int i = oGrpCmb.ValidValues.Count; i > 0; i--)
                        {
                            oGrpCmb.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                        }
                        for (int i = oSubCmb.ValidValues.Count; i > 0; i--)
                        {
                            oSubCmb.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                        }
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }

        [Log]
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events whose extended form type matches reach the handlers above.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemPrp";
        }

        [Log]
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Activation of this form is passed on to
            // BusinessPartnerRelationsForm.OnParentFormActivate.
            CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations.BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }

        [Log]
        public void InitializeFormResizeInfo()
        {
            // The layout path is built from the process's current directory, so the XML file must
            // sit under UI\Forms\Custom\ItemProperty there.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemProperty\\DORBEFEN_ItemPropertyForm.xml");
        }

        #region Private methods

        private string GetWordCode(string wordCode)
        {
            if (string.IsNullOrEmpty(wordCode))
                return string.Empty;

            var queryManager = new CylaLia.Core.DI.Database.QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_OWRD";
            queryManager.SetSimpleResultFields("Code");
            queryManager.SetSimpleWhereFields("U_WordCode");

            using (var rs = queryManager.ExecuteSimpleParameters("", wordCode))
            {
                if (rs.RecordCount == 0)
                    return string.Empty;

                return rs.Fields.Item("Code").Value;
            }
        }

        #region Make CFL Conditions

        /// <summary>
        /// Builds a new Conditions set on each call, holding one bracketed condition U_ItemProp =
        /// "Y", which replaces the list's previous conditions.
        /// </summary>
        private Conditions SetCflConditions()
        {
            try
            {
                var cflConditions = new Conditions();

                var condition = cflConditions.Add();
                condition.BracketOpenNum = 1;
                condition.Alias = "U_ItemProp";
                condition.Operation = BoConditionOperation.co_EQUAL;
                condition.CondVal = "Y";
                condition.BracketCloseNum = 1;
                return cflConditions;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        #endregion Make CFL Conditions

        #endregion Private methods
    }
}
