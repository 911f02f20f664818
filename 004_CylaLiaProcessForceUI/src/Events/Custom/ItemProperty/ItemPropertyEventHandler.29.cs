/*
 * Handles UI events for the item property form type and keeps its controls in step with an item
 * property document object. Most handlers follow one pattern: create a fresh document through
 * UdoFactoryClass, fill it from the form with LoadFromForm, change fields, and write it back with
 * LoadToForm. Link buttons and the word matrix link column open other master data forms.
 * Choose-from-list results fill word lines. Group and subgroup combo boxes are refilled or emptied
 * as the group selection or form menu state changes. The handler also tracks the items listed in
 * controlsToValidate and loads resize information from a form XML file.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Form;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.ItemProperty;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    /// <summary>
    /// The event base class dispatches here only when HandleEvent accepts the form type.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemPrp")]
    internal class ItemPropertyEventHandler : ApplicationItemEvent
    {
        public ItemPropertyEventHandler()
        {
            // Only changes to these two items trigger the form refresh in OnValidateAfter.
            controlsToValidate = new List<string>(); ;
            controlsToValidate.Add("prpCodTbx");
            controlsToValidate.Add("iprWrdMtx");
            // The resize info is read from disk when the handler is built, so the form XML must
            // exist by then.
            InitializeFormResizeInfo();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both link buttons open the group record: the subgroup link also uses U_GrpCode,
                // not the subgroup line.
                if (itemEvent.ItemUID == "grpCodLnk" || itemEvent.ItemUID == "subLNoLnk")
                {
                    var _form = itemEvent.CurrentForm;
                    IItemProperty document = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.bo_DORBEFEN_OITM_ITEM_PROB) as IItemProperty;
                    document.LoadFromForm(_form);

                    if (!string.IsNullOrEmpty(document.U_GrpCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_30", document.U_GrpCode, true);
                        // Default link handling is cancelled only when a group code exists; with
                        // an empty code the press bubbles on unchanged.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// In the word matrix's code column, this opens the word master record instead of the
        /// default link target.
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
                            var _form = itemEvent.CurrentForm;

                            IItemProperty document = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.bo_DORBEFEN_OITM_ITEM_PROB) as IItemProperty;
                            document.LoadFromForm(_form);
                            document.Words.SetCurrentLine(itemEvent.Row -1);
                            // The line holds U_WordCode, but the word form opens by its table
                            // Code, so GetWordCode translates one into the other.
                            var _wordCode = GetWordCode(document.Words.U_WordCode);

                            if (!string.IsNullOrEmpty(_wordCode))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_34", _wordCode, false);
                            }
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        finally
                        {
                            // Set in finally, so the default link action is cancelled for this
                            // column even when no code is found or the lookup throws.
                            SetBubbleEvent(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The "Load" user data source works as a countdown of matrix loads to block.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var _form = itemEvent.CurrentForm;
                try
                {
                    // A missing or non-numeric value throws, and the empty catch below lets the
                    // load go ahead.
                    var _leftClicks = Convert.ToInt32(_form.DataSources.UserDataSources.Item("Load").Value);
                    if (_leftClicks > 0)
                    {
                        // With "2" stored, this load is blocked and "1" is written back. The next
                        // load is also blocked and leaves "0". The load after that runs.
                        _form.DataSources.UserDataSources.Item("Load").Value = (_leftClicks - 1).ToString();
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var _form = itemEvent.CurrentForm;

                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
                {
                    // Conditions are rebuilt and applied each time before the list opens, so the
                    // word list is always filtered by SetCflConditions.
                    _form.ChooseFromLists.Item("CFL_WordCode").SetConditions(SetCflConditions());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "grpCodCmb")
                {
                    var _form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops redraws while both combos and the document are rewritten.
                        // The finally below always unfreezes.
                        _form.Freeze(true);

                        var _comboBox = _form.Items.Item("grpCodCmb").Specific as SAPbouiCOM.ComboBox;
                        var _comboBoxSub = _form.Items.Item("subLNoCmb").Specific as SAPbouiCOM.ComboBox;

                        // An empty selection leaves the subgroup list and value untouched.
                        if (!string.IsNullOrEmpty(_comboBox.Selected.Value))
                        {
                            // The subgroup choices depend on the chosen group, so they are
                            // reloaded for the new group value.
                            ItemPropertyTools.SetSubgroupValidValues(_comboBox.Selected.Value, _comboBoxSub);

                            var _document = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.bo_DORBEFEN_OITM_ITEM_PROB) as IItemProperty;
                            _document.LoadFromForm(_form);

                            // Resetting the subgroup line to 0 and writing back clears a subgroup
                            // that belonged to the previous group.
                            _document.U_SubGrpLineNo = 0;
                            _document.LoadToForm(_form);
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        _form.Freeze(false);
                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // ItemChanged keeps an unedited control from causing a needless round trip.
                if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
                {
                    var _form = itemEvent.CurrentForm;

                    IItemProperty document = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.bo_DORBEFEN_OITM_ITEM_PROB) as IItemProperty;
                    try
                    {
                        _form.Freeze(true);

                        // Loading from and back to the same form lets the document's own logic
                        // recompute dependent fields shown on it.
                        document.LoadFromForm(_form);
                        document.LoadToForm(_form);
                    }
                    catch (Exception ex)
                    {
                        // Refresh errors go to the status bar instead of propagating, so the
                        // validate event finishes normally.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormRefreshError", new object[] { ex.Message });
                    }
                    finally
                    {
                        _form.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var _form = itemEvent.CurrentForm;

                var _items = _form.Items;
                var _wordRectangleItem = _items.Item("iprWrdRct");
                var _wordMatrixItem = _items.Item("iprWrdMtx");

                try
                {
                    // The frame stays 10 units larger than the matrix in both directions. A
                    // 400×200 matrix gets a 410×210 rectangle.
                    _wordRectangleItem.Height = _wordMatrixItem.Height + 10;
                    _wordRectangleItem.Width = _wordMatrixItem.Width + 10;
                }
                finally
                {
                    // The COM references are released in finally, so they are freed even when
                    // setting a size throws.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_wordMatrixItem);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_wordRectangleItem);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_items);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_form);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var _cflEvent = itemEvent.CFL_Event;

            try
            {
                IChooseFromListEvent choosenChoose = itemEvent.CFL_Event;
                var _form = itemEvent.CurrentForm;

                // A cancelled list returns no selection, and the form is left unchanged.
                if (choosenChoose.SelectedObjects != null)
                {
                    var _document = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.bo_DORBEFEN_OITM_ITEM_PROB) as IItemProperty;
                    _document.LoadFromForm(_form);

                    if (choosenChoose.ChooseFromListUID == "CFL_WordCode")
                    {
                        // Several words can be picked at once, and each becomes its own line.
                        for (int _index = 0; _index < choosenChoose.SelectedObjects.Rows.Count; _index++)
                        {
                            string _wordCode = choosenChoose.SelectedObjects.GetValue("U_WordCode", _index);
                            if (_index == 0)
                            {
                                _document.Words.SetCurrentLine(_cflEvent.Row - 1 + _index);
                            }
                            else
                            {
                                // Later picks call Words.Add before the code is set, so they go to
                                // added lines instead of overwriting neighbouring rows.
                                _document.Words.Add();
                            }

                            _document.Words.U_WordCode = _wordCode;
                        }

                        _document.LoadToForm(_form);

                        // Outside add mode, the form is switched to update mode so the new word
                        // lines count as unsaved changes.
                        if (_form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            _form.Mode = BoFormMode.fm_UPDATE_MODE;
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
                // Under menu 1282 the group list is refilled and the subgroup list emptied. Under
                // menu 1281 both lists are emptied.
                if (menuEvent.MenuUID == "1282")
                {
                    var _form = menuEvent.CurrentForm;
                    try
                    {
                        // A form with no items yet has no combos to look up, so the block is
                        // skipped.
                        if (_form.Items.Count > 0)
                        {
                            var _comboBox = _form.Items.Item("grpCodCmb").Specific as SAPbouiCOM.ComboBox;
                            var _comboBoxSub = _form.Items.Item("subLNoCmb").Specific as SAPbouiCOM.ComboBox;

                            if (_comboBox != null && _comboBoxSub != null)
                            {
                                ItemPropertyTools.SetGroupValidValues(_comboBox);

                                // Values are removed from the last index down, so the earlier
                                // indexes stay valid. With 3 values, indexes 2, 1 and 0 are
                                // removed in that order.
                                for (int i = _comboBoxSub.ValidValues.Count - 0; i > 0; i--)
                                {
                                    _comboBoxSub.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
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
                    var _form = menuEvent.CurrentForm;
                    try
                    {
                        var _comboBox = _form.Items.Item("grpCodCmb").Specific as SAPbouiCOM.ComboBox;
                        var _comboBoxSub = _form.Items.Item("subLNoCmb").Specific as SAPbouiCOM.ComboBox;

                        if (_comboBox != null && _comboBoxSub != null)
                        {
                            for (int i = _comboBox.ValidValues.Count - 0; i > 0; i--)
                            {
                                _comboBox.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                            }
                            for (int i = _comboBoxSub.ValidValues.Count - 0; i > 0; i--)
                            {
                                _comboBoxSub.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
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

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool _bubbleEvent=false;
            try
            {
                // Only events from forms of type DORBEFEN_ItemPrp are handled here.
                _bubbleEvent = itemEvent.FormTypeEx == "DORBEFEN_ItemPrp";
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return _bubbleEvent;
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The actual handling on activation is delegated to BusinessPartnerRelationsForm,
                // and the event is passed on unchanged.
                BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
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
                // The path is built from the process's current directory, so it depends on the
                // working directory at start-up.
                formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemProperty\DORBEFEN_ItemPropertyForm.xml");

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #region Methods

        private string GetWordCode(string wordCode)
        {
            if (string.IsNullOrEmpty(wordCode))
            {
                return string.Empty;
            }

            var _returnValue = string.Empty;
            var _qm = new QueryManager();
            _qm.SimpleTableName = "@DORBEFEN_OWRD";
            _qm.SetSimpleResultFields("Code");
            _qm.SetSimpleWhereFields("U_WordCode");

            using (var _recordSet = _qm.ExecuteSimpleParameters("", wordCode))
            {
                // When several rows match, the Code is taken from the row the record set is
                // positioned on.
                if (_recordSet.RecordCount != 0)
                {
                    _returnValue = _recordSet.Fields.Item("Code").Value;
                }
            }

            return _returnValue;
        }

        /// <summary>
        /// Builds a single bracketed condition, U_ItemProp equal to "Y", so the word list offers
        /// only words marked for item properties.
        /// </summary>
        private Conditions SetCflConditions()
        {
            SAPbouiCOM.Conditions _oCons;
            SAPbouiCOM.Condition _oCon;
            try
            {
                _oCons = new SAPbouiCOM.Conditions();
                _oCon = _oCons.Add();
                _oCon.BracketOpenNum = 1;
                _oCon.Alias = "U_ItemProp";
                _oCon.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                _oCon.CondVal = "Y";
                _oCon.BracketCloseNum = 1;

                return _oCons;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion Methods
    }
}
