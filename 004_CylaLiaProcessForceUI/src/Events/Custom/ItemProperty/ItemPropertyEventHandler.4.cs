/*
 * Handles the UI events of the "DORBEFEN_ItemPrp" form, which edits an item property with a group,
 * a subgroup and a matrix of words. Most handlers follow the same round trip: create an item
 * property document through the factory, fill it from the form with LoadFromForm, change it, then
 * push it back with LoadToForm, so the form's data sources are the only shared state. The "before"
 * handlers call SetBubbleEvent(false) once they have handled an action themselves, such as opening
 * a linked form or consuming a matrix load. Form rewrites are wrapped in
 * Freeze(true)/Freeze(false) so the form redraws once.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.ItemProperty;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    [Core.UI.Attributes.EnableEvent("DORBEFEN_ItemPrp")]
    class ItemPropertyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Changing any control listed in controlsToValidate triggers the refresh in
        /// OnValidateAfter. The resize layout is read from the form's XML file when the handler is
        /// built.
        /// </summary>
        public ItemPropertyEventHandler()
        {
            controlsToValidate = new List<string>();
            controlsToValidate.Add("prpCodTbx");
            controlsToValidate.Add("iprWrdMtx");
            InitializeFormResizeInfo();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Both the group link and the subgroup link open the "DORBEFEN_30" master data form
            // keyed by U_GrpCode.
            if (itemEvent.ItemUID == "grpCodLnk" || itemEvent.ItemUID == "subLNoLnk")
            {
                Form oForm = itemEvent.CurrentForm;

                IItemProperty oItemProperty = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OITM) as IItemProperty;
                ((UIUDOBean)oItemProperty).LoadFromForm(oForm);

                // With no group set, the event keeps bubbling, so the platform's own link handling
                // runs.
                if (!string.IsNullOrEmpty(oItemProperty.U_GrpCode))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_30", oItemProperty.U_GrpCode, checkSecurity: true);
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
                    Form oForm = itemEvent.CurrentForm;

                    IItemProperty oItemProperty = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OITM) as IItemProperty;
                    ((UIUDOBean)oItemProperty).LoadFromForm(oForm);
                    ((IUDOChildBean)oItemProperty.Words).SetCurrentLine(itemEvent.Row - 1);

                    // The matrix shows U_WordCode, while the word form is opened by the table's
                    // Code, so the code is looked up first. An unknown or empty word code gives an
                    // empty string, and no form opens.
                    string wordCode = GetWordCode(oItemProperty.Words.U_WordCode);
                    if (!string.IsNullOrEmpty(wordCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_34", wordCode, checkSecurity: false);
                    }
                }
                catch (Exception uiEx)
                {
                    throw uiEx;
                }
                finally
                {
                    // Because this runs in finally, default link handling is suppressed for this
                    // column even if loading or opening fails.
                    SetBubbleEvent(false);
                }
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            try
            {
                // The "Load" user data source acts as a countdown: while it is above zero, each
                // matrix load is swallowed and the counter drops by one. For example, a value of 2
                // blocks two loads and lets the third through. A value that does not convert to an
                // int is ignored by the empty catch, and the load proceeds.
                var currLine = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                if (currLine > 0)
                {
                    form.DataSources.UserDataSources.Item("Load").Value = (currLine - 1).ToString();
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {

            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;

            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
            {
                // The conditions are set again every time before the list opens, so only records
                // with U_ItemProp = "Y" are offered.
                oForm.ChooseFromLists.Item("CFL_WordCode").SetConditions(SetCflConditions());
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grpCodCmb")
            {
                Form oForm = itemEvent.CurrentForm;

                try
                {
                    oForm.Freeze(true);
                    ComboBox grpCodCmb = (oForm.Items.Item("grpCodCmb").Specific as ComboBox);
                    ComboBox subGrpCodCmb = (oForm.Items.Item("subLNoCmb").Specific as ComboBox);

                    if (!string.IsNullOrEmpty(grpCodCmb.Selected.Value))
                    {
                        // The subgroup choices are refilled for the newly chosen group, and
                        // U_SubGrpLineNo is reset to 0 so a subgroup from the previous group does
                        // not stay selected.
                        ItemPropertyTools.SetSubgroupValidValues(grpCodCmb.Selected.Value, subGrpCodCmb);

                        IItemProperty oItemProperty = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OITM) as IItemProperty;
                        ((UIUDOBean)oItemProperty).LoadFromForm(oForm);

                        oItemProperty.U_SubGrpLineNo = 0;
                        ((UIUDOBean)oItemProperty).LoadToForm(oForm);
                    }
                }
                catch (Exception uiEx)
                {
                    throw uiEx;
                }
                finally
                {
                    // Unfreezing in finally keeps the form from staying frozen when an exception
                    // is rethrown.
                    oForm.Freeze(false);
                }
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs only when the user actually changed one of the listed controls. The
            // load-from/load-to round trip rewrites the form from the document's values. A failure
            // is shown on the status bar instead of being rethrown.
            if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
            {
                Form oForm = itemEvent.CurrentForm;
                IItemProperty oItemProperty = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OITM) as IItemProperty;
                try
                {
                    oForm.Freeze(true);
                    ((UIUDOBean)oItemProperty).LoadFromForm(oForm);
                    ((UIUDOBean)oItemProperty).LoadToForm(oForm);
                }
                catch (Exception refreshException)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormRefreshError", refreshException.Message);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
            SAPbouiCOM.Items oItems = oForm.Items;

            SAPbouiCOM.Item frame = oItems.Item("iprWrdRct");
            SAPbouiCOM.Item grid = oItems.Item("iprWrdMtx");

            try
            {
                // The frame is kept 10 units larger than the matrix in both directions, so a 300
                // by 200 matrix gives a 310 by 210 frame.
                frame.Height = grid.Height + 10;
                frame.Width = grid.Width + 10;
            }
            finally
            {
                // The COM references are released in finally, so they are freed even if setting a
                // size throws.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(grid);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(frame);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oItems);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent oCflEvento = itemEvent.CFL_Event;
            Form oForm = itemEvent.CurrentForm;

            if (oCflEvento.SelectedObjects != null)
            {
                IItemProperty oItemProperty = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OITM) as IItemProperty;
                ((UIUDOBean)oItemProperty).LoadFromForm(oForm);

                if (oCflEvento.ChooseFromListUID == "CFL_WordCode")
                {
                    // The first selected record overwrites the line where the list was opened, and
                    // each further record is appended with Add. Picking three words from row 2
                    // writes line index 1 and adds two new lines.
                    for(int i = 0; i < oCflEvento.SelectedObjects.Rows.Count; i++)
                    {
                        string wordCode = oCflEvento.SelectedObjects.GetValue("U_WordCode", i);
                        if (i == 0)
                        {
                            ((IUDOChildBean)oItemProperty.Words).SetCurrentLine(oCflEvento.Row - 1 + i);
                        }
                        else
                        {
                            ((IUDOChildBean)oItemProperty.Words).Add();
                        }

                        oItemProperty.Words.U_WordCode = wordCode;
                    }
                
                    ((UIUDOBean)oItemProperty).LoadToForm(oForm);

                    // The form is switched to update mode so the changed words can be saved. A
                    // form in add mode keeps that mode.
                    if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                    {
                        oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            // For menu "1282", the group combo gets its valid values and the subgroup combo is
            // emptied. For "1281", both combos are emptied.
            if (menuEvent.MenuUID == "1282")
            {
                SAPbouiCOM.Form oForm = menuEvent.CurrentForm;

                try
                {
                    if (oForm.Items.Count > 0)
                    {
                        SAPbouiCOM.ComboBox grpCodeCombo = oForm.Items.Item("grpCodCmb").Specific as SAPbouiCOM.ComboBox;
                        SAPbouiCOM.ComboBox subGrpCodeCombo = oForm.Items.Item("subLNoCmb").Specific as SAPbouiCOM.ComboBox;
                        if (grpCodeCombo != null && subGrpCodeCombo != null)
                        {
                            ItemPropertyTools.SetGroupValidValues(grpCodeCombo);
                            // Values are removed by index from the last down to the first, so the
                            // indexes still to be removed stay valid as the list shrinks.
                            for (int i = subGrpCodeCombo.ValidValues.Count; i > 0; i--)
                            {
                                subGrpCodeCombo.ValidValues.Remove(i - 1, SAPbouiCOM.BoSearchKey.psk_Index);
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
                SAPbouiCOM.Form oForm = menuEvent.CurrentForm;

                try
                {
                    SAPbouiCOM.ComboBox grpCodeCombo = oForm.Items.Item("grpCodCmb").Specific as SAPbouiCOM.ComboBox;
                    SAPbouiCOM.ComboBox subGrpCodeCombo = oForm.Items.Item("subLNoCmb").Specific as SAPbouiCOM.ComboBox;
                    if (grpCodeCombo != null && subGrpCodeCombo != null)
                    {
                        for (int i = grpCodeCombo.ValidValues.Count; i > 0; i--)
                        {
                            grpCodeCombo.ValidValues.Remove(i - 1, SAPbouiCOM.BoSearchKey.psk_Index);
                        }

                        for (int i = subGrpCodeCombo.ValidValues.Count; i > 0; i--)
                        {
                            subGrpCodeCombo.ValidValues.Remove(i - 1, SAPbouiCOM.BoSearchKey.psk_Index);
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
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms whose FormTypeEx is "DORBEFEN_ItemPrp" reach this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemPrp";
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Activation is passed on to BusinessPartnerRelationsForm.OnParentFormActivate.
            BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }

        public void InitializeFormResizeInfo()
        {
            // The path is built from the process's current directory, so the XML must sit under
            // UI\Forms\Custom\ItemProperty below it.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemProperty\\DORBEFEN_ItemPropertyForm.xml");
        }

        private string GetWordCode(string wordCode)
        {
            if (string.IsNullOrEmpty(wordCode))
            {
                return string.Empty;
            }

            // Looks up Code in "@DORBEFEN_OWRD" where U_WordCode equals the given value. If rows
            // are found, Code is read from the recordset as it stands after the query. The using
            // block disposes the recordset on both return paths.
            var queryManager = new CylaLia.Core.DI.Database.QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_OWRD";
            queryManager.SetSimpleResultFields("Code");
            queryManager.SetSimpleWhereFields("U_WordCode");


            using (var rs = queryManager.ExecuteSimpleParameters("", wordCode))
            {
                if (rs.RecordCount == 0)
                {
                    return string.Empty;
                }

                return rs.Fields.Item("Code").Value;
            }
        }

        private Conditions SetCflConditions()
        {
            try
            {
                Conditions cnds = new Conditions();
                Condition cnd = cnds.Add();
                // A single condition in one pair of brackets forms the whole filter.
                cnd.BracketOpenNum = 1;
                cnd.Alias = "U_ItemProp";
                cnd.Operation = BoConditionOperation.co_EQUAL;
                cnd.CondVal = "Y";
                cnd.BracketCloseNum = 1;

                return cnds;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
