/*
 * Handles item and menu events for forms whose FormTypeEx is "DORBEFEN_ItemPrp", which is the test
 * HandleEvent applies. Most handlers share one pattern: they create an empty item property
 * document through UdoFactoryClass, copy the form's current values into it with LoadFromForm, then
 * read or change it. Where the document was changed, LoadToForm writes it back so the form and the
 * document stay in step. Link presses open master data forms for the group or for a word.
 * Choose-from-list picks fill the word lines, and the group and subgroup combo boxes are refilled
 * or emptied when a group is picked or a form status menu fires.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.ItemProperty;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    /// <summary>
    /// The attribute carries the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemPrp")]
    internal class ItemPropertyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Only edits to the two items listed here trigger the form refresh in OnValidateAfter. The
        /// resize layout is also loaded here, so any exception from InitializeFormResizeInfo
        /// surfaces from the constructor.
        /// </summary>
        public ItemPropertyEventHandler()
        {
            controlsToValidate = new System.Collections.Generic.List<string>();
            controlsToValidate.Add("prpCodTbx");
            controlsToValidate.Add("iprWrdMtx");
            InitializeFormResizeInfo();
        }

        #region ItemEvent

        /// <summary>
        /// Both the group code link and the subgroup link open the group master data form
        /// "DORBEFEN_30", keyed by U_GrpCode. Bubbling is stopped only when a group code is
        /// present, so with an empty group the default link action still runs.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "grpCodLnk" || itemEvent.ItemUID == "subLNoLnk")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;

                    // The document starts empty and is filled from the form, so it reflects
                    // unsaved edits on screen, not the stored record.
                    IItemProperty itemProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                    (itemProperty as UIUDOBean).LoadFromForm(form);

                    if (!string.IsNullOrEmpty(itemProperty.U_GrpCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_30", itemProperty.U_GrpCode, true);
                        SetBubbleEvent(false);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Opens the word master data form from a link in the word code column of the word matrix.
        /// Because the finally block stops bubbling, the default link action never runs for that
        /// column, even when the lookup finds nothing or throws.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
                {
                    try
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;

                        IItemProperty itemProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                        (itemProperty as UIUDOBean).LoadFromForm(form);
                        // The event row is reduced by one before selecting the line, so a link on
                        // row 3 reads line index 2.
                        itemProperty.Words.SetCurrentLine(itemEvent.Row - 1);

                        // GetWordCode turns the line's U_WordCode into the record's Code key, and
                        // that key is what OpenMasterDataForm receives.
                        string wordName = GetWordCode(itemProperty.Words.U_WordCode);

                        if (!string.IsNullOrEmpty(wordName))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_34", wordName, false);
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception ex)
            {

                throw;
            }
           
        }

        /// <summary>
        /// The "Load" user data source works as a countdown of matrix loads to cancel. With a value
        /// of 2, the next two loads are cancelled while the value drops to 1 and then 0, and later
        /// loads proceed.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    int count = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                    if (count > 0)
                    {
                        form.DataSources.UserDataSources.Item("Load").Value = (count - 1).ToString();
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception)
                {

                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Before the word list opens, its conditions are replaced so that it offers only records
        /// whose U_ItemProp is "Y". Other lists open without this filter.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;

                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
                {
                    form.ChooseFromLists.Item("CFL_WordCode").SetConditions(SetCflConditions());
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Choosing a group refills the subgroup combo with that group's subgroups. The handler
        /// also sets U_SubGrpLineNo to 0 and writes the document back, so the form shows the reset
        /// subgroup instead of the previous group's value. An empty selection changes nothing.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "grpCodCmb")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;

                    try
                    {
                        // Freezing holds redraw while both combos and the form values change, and
                        // the finally block releases the freeze even on error.
                        form.Freeze(true);

                        SAPbouiCOM.ComboBox grpCodCmb = form.Items.Item("grpCodCmb").Specific as ComboBox;
                        SAPbouiCOM.ComboBox subLNoCmb = form.Items.Item("subLNoCmb").Specific as ComboBox;

                        if (!string.IsNullOrEmpty(grpCodCmb.Selected.Value))
                        {
                            ItemPropertyTools.SetSubgroupValidValues(grpCodCmb.Selected.Value, subLNoCmb);
                            IItemProperty itemProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;

                            (itemProperty as UIUDOBean).LoadFromForm(form);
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

        /// <summary>
        /// After an edit to the property code field or the word matrix, the form is read into the
        /// document and written straight back, so the form is redrawn from the document's view of
        /// its values.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;

                    IItemProperty itemProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                    try
                    {
                        form.Freeze(true);

                        (itemProperty as UIUDOBean).LoadFromForm(form);
                        (itemProperty as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception eX)
                    {
                        // A failure here is shown on the status bar and not rethrown, and the form
                        // is unfrozen either way.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormRefreshError", eX.Message);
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
                // Right now is nothing here
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Keeps the rectangle "iprWrdRct" 10 units larger than the word matrix in each dimension
        /// after every resize. For example, a 300 by 200 matrix gives a 310 by 210 rectangle.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                SAPbouiCOM.Items items = form.Items;
                SAPbouiCOM.Item wordActionsRect = items.Item("iprWrdRct");
                SAPbouiCOM.Item wordMatrix = items.Item("iprWrdMtx");

                try
                {
                    wordActionsRect.Height = wordMatrix.Height + 10;
                    wordActionsRect.Width = wordMatrix.Width + 10;
                }
                finally
                {
                    // Every COM reference taken in this method, including the form, is released
                    // once the sizes are set.
                    Memory.ReleaseComObject(wordMatrix);
                    Memory.ReleaseComObject(wordActionsRect);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes words picked from the word list into the matrix. The first pick goes into the row
        /// the list was opened from, and each further pick appends a new line. Picking three words
        /// from row 2 fills line index 1 and adds two more lines.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
                SAPbouiCOM.Form form = itemEvent.CurrentForm;

                if (cflEvent.SelectedObjects != null)
                {
                    IItemProperty itemProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                    (itemProperty as UIUDOBean).LoadFromForm(form);

                    if (cflEvent.ChooseFromListUID == "CFL_WordCode")
                    {
                        for (int i = 0; i < cflEvent.SelectedObjects.Rows.Count; i++)
                        {
                            string wordCode = cflEvent.SelectedObjects.GetValue("U_WordCode", i);
                            if (i == 0)
                            {
                                itemProperty.Words.SetCurrentLine(cflEvent.Row - 1 + i);
                            }
                            else
                            {
                                itemProperty.Words.Add();
                            }
                            itemProperty.Words.U_WordCode = wordCode;
                        }

                        (itemProperty as UIUDOBean).LoadToForm(form);
                        // Add mode is left alone, and any other mode becomes update mode so the
                        // form treats the new lines as a change to save.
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

        #endregion ItemEvent

        #region MenuEvent

        /// <summary>
        /// On menu "1282" the group combo's valid values are reloaded and the subgroup combo is
        /// emptied, so no subgroup is offered until a group is chosen. On menu "1281" both combos
        /// are emptied.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1282")
                {
                    SAPbouiCOM.Form form = menuEvent.CurrentForm;
                    try
                    {
                        // Skips the combo setup when the form has no items.
                        if (form.Items.Count > 0)
                        {
                            SAPbouiCOM.ComboBox grpCodCmb = form.Items.Item("grpCodCmb").Specific as ComboBox;
                            SAPbouiCOM.ComboBox subLNoCmb = form.Items.Item("subLNoCmb").Specific as ComboBox;

                            if (grpCodCmb != null && subLNoCmb != null)
                            {
                                ItemPropertyTools.SetGroupValidValues(grpCodCmb);
                                // Removal runs from the last index down, so each removal leaves
                                // the indexes still to be removed unchanged. With three values, it
                                // removes indexes 2, 1 and 0.
                                for (int i = subLNoCmb.ValidValues.Count; i > 0; i--)
                                {
                                    subLNoCmb.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                                }
                            }
                        }
                    }
                    catch (Exception eX)
                    {
                        throw eX;
                    }
                }
                else if (menuEvent.MenuUID == "1281")
                {
                    SAPbouiCOM.Form form = menuEvent.CurrentForm;
                    try
                    {
                        SAPbouiCOM.ComboBox grpCodCmb = form.Items.Item("grpCodCmb").Specific as ComboBox;
                        SAPbouiCOM.ComboBox subLNoCmb = form.Items.Item("subLNoCmb").Specific as ComboBox;

                        if (grpCodCmb != null && subLNoCmb != null)
                        {
                            // Same last-to-first removal as for the subgroup combo, here clearing
                            // every group value.
                            for (int i = grpCodCmb.ValidValues.Count; i > 0; i--)
                            {
                                grpCodCmb.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                            }

                            for (int i = subLNoCmb.ValidValues.Count; i > 0; i--)
                            {
                                subLNoCmb.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                            }
                        }
                    }
                    catch (Exception eX)
                    {
                        throw eX;
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #endregion MenuEvent

        #region NotifyEvents

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Right now is nothing here
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Claims only events whose FormTypeEx matches "DORBEFEN_ItemPrp" exactly.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == "DORBEFEN_ItemPrp";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Passes the raw activation event to BusinessPartnerRelationsForm.OnParentFormActivate.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #endregion NotifyEvents

        /// <summary>
        /// The layout XML path is built from the process's current directory, so the file must sit
        /// under that directory at the given relative path.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            try
            {
                formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemProperty\DORBEFEN_ItemPropertyForm.xml");
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private string GetWordCode(string wordCode)
        {
            if (string.IsNullOrEmpty(wordCode))
            {
                return string.Empty;
            }

            QueryManager qm = new QueryManager();

            qm.SimpleTableName = "@DORBEFEN_OWRD";
            qm.SetSimpleResultFields(new string[] { "Code" });
            qm.SetSimpleWhereFields(new string[] { "U_WordCode" });

            // The using block disposes the recordset on both return paths.
            using (CTRecordset rs = qm.ExecuteSimpleParameters("", wordCode))
            {
                if (rs.RecordCount == 0)
                {
                    return string.Empty;
                }
                else
                {
                    return rs.Fields.Item("Code").Value;
                }
            }
        }

        /// <summary>
        /// Builds one condition, U_ItemProp equal to "Y", inside a single bracket pair. A new
        /// Conditions object is created on each call and passed to SetConditions.
        /// </summary>
        private Conditions SetCflConditions()
        {
            try
            {
                SAPbouiCOM.Conditions conditions = new SAPbouiCOM.Conditions();
                SAPbouiCOM.Condition condition = conditions.Add();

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
    }
}
