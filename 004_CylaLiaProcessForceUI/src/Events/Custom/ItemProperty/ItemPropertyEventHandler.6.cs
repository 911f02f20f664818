/*
 * Handles SAP Business One UI events for forms of type "DORBEFEN_ItemPrp", and HandleEvent filters
 * out every other form type. Most handlers follow one pattern: they create an empty IItemProperty
 * document, fill it from the form with LoadFromForm, change or read it, and write it back with
 * LoadToForm. Link buttons and the words matrix open master-data forms. Choose-from-list picks
 * fill word rows. Menu events refill or clear the group and subgroup combo boxes. Calling
 * SetBubbleEvent(false) in a before-handler stops SAP's default handling of that event.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.ItemProperty;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;

using SAPbouiCOM;

#endregion

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ItemPrp")]
    internal class ItemPropertyEventHandler : ApplicationItemEvent
    {
        #region Constructor

        public ItemPropertyEventHandler()
        {
            // OnValidateAfter refreshes the form only when one of these two items is the changed
            // item.
            controlsToValidate = new List<string> { "prpCodTbx", "iprWrdMtx" };
            // Builds formresizer from the form's XML layout file, so it has to run once when the
            // handler is constructed.
            InitializeFormResizeInfo();
        }

        #endregion

        #region Event Handlers

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Both link buttons lead to the group form, which is opened with the group code; the
            // subgroup link does not use the subgroup line number.
            if (itemEvent.ItemUID == "grpCodLnk" || itemEvent.ItemUID == "subLNoLnk")
            {
                var form = itemEvent.CurrentForm;
                var document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                (document as UIUDOBean).LoadFromForm(form);
                if (!string.IsNullOrEmpty(document.U_GrpCode))
                {
                    // The default link action is suppressed only when a group code exists; with an
                    // empty code SAP's own handling continues.
                    FormOpener.OpenMasterDataForm("DORBEFEN_30", document.U_GrpCode, true);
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
                    var form = itemEvent.CurrentForm;
                    var document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                    (document as UIUDOBean).LoadFromForm(form);
                    // The matrix Row is 1-based and the document's lines are 0-based, so a click
                    // on row 3 selects line index 2.
                    document.Words.SetCurrentLine(itemEvent.Row - 1);

                    // The matrix shows U_WordCode, but the master-data form is opened by the
                    // table's Code key, so the value is looked up first.
                    var wordCode = GetWordCode(document.Words.U_WordCode);
                    if (!String.IsNullOrEmpty(wordCode))
                        FormOpener.OpenMasterDataForm("DORBEFEN_34", wordCode, false);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    // Runs in finally, so the default link handling of this column is blocked even
                    // when no code is found or an exception is rethrown.
                    SetBubbleEvent(false);
                }
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // The "Load" user data source works as a counter of matrix-load events to swallow.
                // With "2", the first event sets "1" and is blocked, the second sets "0" and is
                // blocked, and the third passes. A value that cannot be converted throws, and the
                // empty catch lets the event continue.
                var count = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (count > 0)
                {
                    form.DataSources.UserDataSources.Item("Load").Value = (count - 1).ToString();
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {  }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
            {
                // Sets the filter again each time, just before the list opens, so it only offers
                // records whose U_ItemProp is "Y".
                form.ChooseFromLists.Item("CFL_WordCode").SetConditions(SetCflConditions());
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grpCodCmb")
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops repaints while the combo box and the form data are rewritten;
                    // finally always unfreezes.
                    form.Freeze(true);
                    var grpCombo = form.Items.Item("grpCodCmb").Specific as ComboBox;
                    var subGrpCombo = form.Items.Item("subLNoCmb").Specific as ComboBox;
                    if (!String.IsNullOrEmpty(grpCombo.Selected.Value))
                    {
                        // Loads the subgroups of the newly chosen group. U_SubGrpLineNo is then
                        // reset to 0, so a subgroup from the previous group does not stay
                        // selected.
                        ItemPropertyTools.SetSubgroupValidValues(grpCombo.Selected.Value, subGrpCombo);
                        var document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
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
            // The round trip writes the document's values back into the form. Errors are shown on
            // the status bar instead of being rethrown.
            if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
            {
                var form = itemEvent.CurrentForm;
                var document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                try
                {
                    form.Freeze(true);
                    (document as UIUDOBean).LoadFromForm(form);
                    (document as UIUDOBean).LoadToForm(form);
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

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        { }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var items = form.Items;
            var initTabbox = items.Item("iprWrdRct");
            var WordsGrid = items.Item("iprWrdMtx");
            try
            {
                // Keeps the rectangle 10 units larger than the matrix in both directions: a 300 by
                // 200 matrix gives a 310 by 210 rectangle.
                initTabbox.Height = WordsGrid.Height + 10;
                initTabbox.Width = WordsGrid.Width + 10;
            }
            finally
            {
                // Releases the COM references in finally, so they are freed even if setting a size
                // throws.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(WordsGrid);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(initTabbox);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var cflEvent = itemEvent.CFL_Event;
            var form = itemEvent.CurrentForm;
            // Nothing is changed when the list returns no selection.
            if (cflEvent.SelectedObjects != null)
            {
                var document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                (document as UIUDOBean).LoadFromForm(form);
                if (cflEvent.ChooseFromListUID == "CFL_WordCode")
                {
                    // The first picked row overwrites the line the list was opened from, and each
                    // further pick is added as a new line. Opened from row 4 with three picks,
                    // line index 3 gets the first code and two new lines get the others.
                    for (int i = 0; i < cflEvent.SelectedObjects.Rows.Count; i++)
                    {
                        string fieldValue = cflEvent.SelectedObjects.GetValue("U_WordCode", i);
                        if (i == 0)
                            document.Words.SetCurrentLine(cflEvent.Row - 1 + i);
                        else
                            document.Words.Add();
                        document.Words.U_WordCode = fieldValue;
                    }
                    (document as UIUDOBean).LoadToForm(form);
                    // Switching to update mode makes the changed lines savable. A form in add mode
                    // stays in add mode.
                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            if (menuEvent.MenuUID == "1282")//add
            {
                var form = menuEvent.CurrentForm;
                try
                {
                    // The item count guard skips forms whose items are not yet created.
                    if (form.Items.Count > 0)
                    {
                        var grpCombo = form.Items.Item("grpCodCmb").Specific as ComboBox;
                        var subGrpCombo = form.Items.Item("subLNoCmb").Specific as ComboBox;
                        if (grpCombo != null && subGrpCombo != null)
                        {
                            // On add, the group list is filled fresh, while the subgroup list is
                            // emptied because no group is selected yet.
                            ItemPropertyTools.SetGroupValidValues(grpCombo);
                            // Removes items from the last index down to 0, so each removal leaves
                            // the remaining indices valid.
                            for (int i = subGrpCombo.ValidValues.Count; i > 0; i--)
                            {
                                subGrpCombo.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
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
                var form = menuEvent.CurrentForm;
                try
                {
                    var grpCombo = form.Items.Item("grpCodCmb").Specific as ComboBox;
                    var subGrpCombo = form.Items.Item("subLNoCmb").Specific as ComboBox;
                    if (grpCombo != null && subGrpCombo != null)
                    {
                        // On this menu both combo lists are emptied completely, again from the
                        // last index down.
                        for (int i = grpCombo.ValidValues.Count; i > 0; i--)
                        {
                            grpCombo.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                        }
                        for (int j = subGrpCombo.ValidValues.Count; j > 0; j--)
                        {
                            subGrpCombo.ValidValues.Remove(j - 1, BoSearchKey.psk_Index);
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        { }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from this form type reach the handlers above.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemPrp";
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Passes activation to the business partner relations form logic.
            BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }

        #endregion

        #region Private Methods

        public void InitializeFormResizeInfo()
        {
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo($@"{Environment.CurrentDirectory}\UI\Forms\Custom\ItemProperty\DORBEFEN_ItemPropertyForm.xml");
        }

        private string GetWordCode(string wordCode)
        {
            if (string.IsNullOrEmpty(wordCode))
                return string.Empty;
            var qM = new CylaLia.Core.DI.Database.QueryManager();
            qM.SimpleTableName = "@DORBEFEN_OWRD";
            qM.SetSimpleResultFields("Code");
            qM.SetSimpleWhereFields("U_WordCode");
            // The record set is disposed by the using block after the value has been read.
            using (var rs = qM.ExecuteSimpleParameters("", wordCode))
            {
                if (rs.RecordCount == 0)
                    return string.Empty;
                return rs.Fields.Item("Code").Value;
            }
        }

        private SAPbouiCOM.Conditions SetCflConditions()
        {
            try
            {
                // A single bracketed condition, U_ItemProp equal to "Y", is the whole filter.
                var conditions = new SAPbouiCOM.Conditions();
                var condition = conditions.Add();
                condition.BracketOpenNum = 1;
                condition.Alias = "U_ItemProp";
                condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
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
