/*
 * Handles SAP Business One UI events for forms of type "DORBEFEN_ItemPrp": link presses, matrix
 * links, choose-from-list picks, combo selections, validation, resizing and menu-driven mode
 * changes. Most handlers follow one pattern. They create an empty item property document through
 * UdoFactoryClass, fill it from the form with LoadFromForm, change a field or a Words line, and
 * write it back with LoadToForm. Handlers that must stop SAP's default processing call
 * SetBubbleEvent(false). The constructor fills controlsToValidate, which OnValidateAfter reads,
 * and loads the resize layout that the base class keeps in formresizer.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.ProcessForce.UI.Events.Custom.ItemProperty;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    /// <summary>
    /// The attribute and HandleEvent both use the same form type string.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ItemPrp")]
    class ItemPropertyEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public ItemPropertyEventHandler()
        {
            // Only the property code text box and the words matrix are listed, so OnValidateAfter
            // ignores changes in any other control.
            controlsToValidate = new List<string>();
            controlsToValidate.Add("prpCodTbx");
            controlsToValidate.Add("iprWrdMtx");
            InitializeFormResizeInfo();
        }

        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Both link buttons open the group master data form keyed by U_GrpCode. When the group
            // code is empty, bubbling is left on and SAP's default link handling runs.
            if (itemEvent.ItemUID == "grpCodLnk" || itemEvent.ItemUID == "subLNoLnk")
            {
                var form = itemEvent.CurrentForm;
                var bean = (UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ItemProperty) as IItemProperty);
                (bean as API.Core.UIUDOBean).LoadFromForm(form);
                if (!string.IsNullOrEmpty(bean.U_GrpCode))
                {
                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_30", bean.U_GrpCode, true);
                    SetBubbleEvent(false);
                }
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                try
                {
                    var form = itemEvent.CurrentForm;
                    var bean = (UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ItemProperty) as IItemProperty);
                    (bean as API.Core.UIUDOBean).LoadFromForm(form);
                    bean.Words.SetCurrentLine(itemEvent.Row - 1);
                    // The U_WordCode stored on the line is translated to the word table's Code
                    // before the form is opened. If there is no match, nothing opens.
                    string wordCode = GetWordCode(bean.Words.U_WordCode);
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
                    // Default link handling is suppressed even when the lookup throws or no form
                    // is opened.
                    SetBubbleEvent(false);
                }
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            // The "Load" user data source counts matrix loads to cancel. A value of 2 cancels the
            // next two loads and leaves 0, after which loads go through. A missing or non-numeric
            // value throws inside the try, is swallowed, and the load proceeds.
            int Load;
            try
            {
                Load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (Load > 0)
                {
                    form.DataSources.UserDataSources.Item("Load").Value = (Load - 1).ToString();
                    SetBubbleEvent(false);
                }
            }
            catch (Exception) { }
        }

        public override void OnChooseFromListBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
            {
                // The conditions are rebuilt on every open, so the list shows only word records
                // whose U_ItemProp is "Y".
                form.ChooseFromLists.Item("CFL_WordCode").SetConditions(SetCflConditions());
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grpCodCmb")
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops redraws while both combos and the document are rewritten. The
                    // finally block unfreezes the form even when the exception is rethrown.
                    form.Freeze(true);
                    ComboBox grpLines = form.Items.Item("grpCodCmb").Specific as ComboBox;
                    ComboBox subGrpLines = form.Items.Item("subLNoCmb").Specific as ComboBox;
                    if (!string.IsNullOrEmpty(grpLines.Selected.Value))
                    {
                        // The subgroup choices are refilled for the newly chosen group.
                        // U_SubGrpLineNo is then reset to 0, so a subgroup picked under the
                        // previous group does not stay selected.
                        ItemPropertyTools.SetSubgroupValidValues(grpLines.Selected.Value, subGrpLines);
                        var bean = (UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ItemProperty) as IItemProperty);
                        (bean as API.Core.UIUDOBean).LoadFromForm(form);
                        bean.U_SubGrpLineNo = 0;
                        (bean as API.Core.UIUDOBean).LoadToForm(form);
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Only a real change in a listed control triggers the refresh.
            if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
            {
                var form = itemEvent.CurrentForm;
                var bean = (UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ItemProperty) as IItemProperty);
                try
                {
                    // Loading the document from the form and straight back pushes whatever values
                    // the document derives onto the form. Failures go to the status bar instead of
                    // propagating.
                    form.Freeze(true);
                    (bean as API.Core.UIUDOBean).LoadFromForm(form);
                    (bean as API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception e)
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormRefreshError", e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var items = form.Items;
            var frame = items.Item("iprWrdRct");
            var grid = items.Item("iprWrdMtx");
            try
            {
                // The frame rectangle is kept 10 larger than the matrix in each direction. A 400
                // by 200 matrix gives a 410 by 210 frame.
                frame.Height = grid.Height + 10;
                frame.Width = grid.Width + 10;
            }
            finally
            {
                // The COM wrappers are released in finally, including the form taken from the
                // event, so none of them is used after this handler.
                Core.DI.Tools.Memory.ReleaseComObject(grid);
                Core.DI.Tools.Memory.ReleaseComObject(frame);
                Core.DI.Tools.Memory.ReleaseComObject(items);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            var cfl = itemEvent.CFL_Event;
            var form = itemEvent.CurrentForm;
            // SelectedObjects is null when nothing was chosen, and the document is then left
            // untouched.
            if (cfl.SelectedObjects != null)
            {
                var bean = (UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ItemProperty) as IItemProperty);
                (bean as API.Core.UIUDOBean).LoadFromForm(form);

                if (cfl.ChooseFromListUID == "CFL_WordCode")
                {
                    for (int Object = 0; Object < cfl.SelectedObjects.Rows.Count; Object++)
                    {
                        string retval = cfl.SelectedObjects.GetValue("U_WordCode", Object);
                        if (Object == 0)
                            bean.Words.SetCurrentLine(cfl.Row - 1 + Object);
                        else
                            bean.Words.Add();
                        bean.Words.U_WordCode = retval;
                    }
                    (bean as API.Core.UIUDOBean).LoadToForm(form);

                    // A form in add mode stays in add mode. Any other mode is switched to update
                    // mode after the matrix changes.
                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }

            }
        }

        public override void OnFormStatusChanged(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent)
        {
            switch (menuEvent.MenuUID)
            {
                // For this menu, the group combo's valid values are reloaded and every subgroup
                // value is removed, so the subgroup choices stay empty until a group is picked.
                case "1282":
                    var form = menuEvent.CurrentForm;
                    try
                    {
                        // The guard skips forms whose items are not yet created, because looking
                        // up the combos would otherwise fail.
                        if (form.Items.Count > 0)
                        {
                            var cmbGrp = (form.Items.Item("grpCodCmb").Specific as ComboBox);
                            var cmbSubGrp = (form.Items.Item("subLNoCmb").Specific as ComboBox);
                            if (cmbGrp != null && cmbSubGrp != null)
                            {
                                ItemPropertyTools.SetGroupValidValues(cmbGrp);
                                // Values are removed from the last index down to 0, so each Remove
                                // targets an index that is still valid. Removing upward would
                                // shift later entries down.
                                for (int i = cmbSubGrp.ValidValues.Count; i > 0; i--)
                                    cmbSubGrp.ValidValues.Remove(i - 1, SAPbouiCOM.BoSearchKey.psk_Index);
                            }
                        }
                    }
                    catch (Exception e)
                    { throw e; }
                    break;
                // For this menu, both combos are emptied completely, and the group choices are not
                // reloaded.
                case "1281":
                    var formFind = menuEvent.CurrentForm;
                    try
                    {
                        var cmbGrp = (formFind.Items.Item("grpCodCmb").Specific as ComboBox);
                        var cmbSubGrp = (formFind.Items.Item("subLNoCmb").Specific as ComboBox);
                        if (cmbGrp != null && cmbSubGrp != null)
                        {
                            for (int i = cmbGrp.ValidValues.Count; i > 0; i--)
                                cmbGrp.ValidValues.Remove(i - 1, SAPbouiCOM.BoSearchKey.psk_Index);

                            for (int i = cmbSubGrp.ValidValues.Count; i > 0; i--)
                                cmbSubGrp.ValidValues.Remove(i - 1, SAPbouiCOM.BoSearchKey.psk_Index);
                        }

                    }
                    catch (Exception e)
                    { throw e; }
                    break;
                default:
                    break;
            }
        }

        public override void OnEveryEvent(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // This handler accepts only events whose FormTypeEx matches the item property form
            // type.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemPrp";
        }

        public override void OnFormActivateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Activation is passed on so the business partner relations form can react to its
            // parent form being activated.
            UI.Forms.Custom.BusinessPartnerRelations.BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }

        public void InitializeFormResizeInfo()
        {
            // The layout XML path is built from the process's current directory, so the file is
            // looked up relative to where the application was started.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemProperty\\DORBEFEN_ItemPropertyForm.xml");
        }

        #region Private

        private string GetWordCode(string wordCode)
        {
            if (string.IsNullOrEmpty(wordCode))
            {
                return string.Empty;
            }

            var qm = new Core.DI.Database.QueryManager();
            qm.SimpleTableName = "@DORBEFEN_OWRD";
            qm.SetSimpleResultFields(new string[] { "Code" });
            qm.SetSimpleWhereFields(new string[] { "U_WordCode" });

            using (var ctr = qm.ExecuteSimpleParameters(String.Empty, new object[] { wordCode }))
            {
                if (ctr.RecordCount == 0)
                {
                    return string.Empty;
                }

                // When several records share the word code, the Code of the record the result is
                // positioned on is returned.
                return ctr.Fields.Item("Code").Value;
            }

        }

        private Conditions SetCflConditions()
        {
            try
            {
                // A single condition wrapped in one open and one close bracket: U_ItemProp equal
                // to "Y".
                Conditions cons = new Conditions();
                Condition con = cons.Add();
                con.BracketOpenNum = 1;
                con.Alias = "U_ItemProp";
                con.Operation = BoConditionOperation.co_EQUAL;
                con.CondVal = "Y";
                con.BracketCloseNum = 1;
                return cons;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        #endregion
    }
}
