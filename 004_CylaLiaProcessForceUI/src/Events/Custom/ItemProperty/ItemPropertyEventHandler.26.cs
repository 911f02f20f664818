/*
 * Handles the UI events of the SAP Business One form whose type is "DORBEFEN_ItemPrp". Most
 * handlers take the same path: they create an empty item property document through the factory and
 * fill it from the form with LoadFromForm. Some then change it and write it back with LoadToForm,
 * so the form is the only state the handlers share. Link presses open master data forms, and the
 * word choose-from-list is filtered before it opens. Choices from that list are written into the
 * words matrix. Combo and menu events refill or empty the group and subgroup combos, and resizing
 * keeps the frame around the words matrix in step.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Errors;
using PostSharp.Patterns.Diagnostics;
using SDBP = SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.ProcessForce.UI.Events.Custom.ItemProperty;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    /// <summary>
    /// The attribute registers this handler under the same form type string that HandleEvent
    /// compares against, so only that form's events reach these overrides.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemPrp")]
    internal class ItemPropertyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Fills controlsToValidate, which OnValidateAfter checks, and loads the resize layout.
        /// </summary>
        public ItemPropertyEventHandler() : base()
        {
            controlsToValidate = new List<string>();
            controlsToValidate.Add("prpCodTbx");
            controlsToValidate.Add("iprWrdMtx");
            InitializeFormResizeInfo();
        }

        #region Events

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both link buttons open the same record, the group given by U_GrpCode, even the
                // subgroup link.
                if ((itemEvent.ItemUID == "grpCodLnk") || (itemEvent.ItemUID == "subLNoLnk"))
                {
                    Form f = itemEvent.CurrentForm;
                    // The document is filled from the form rather than from the database, so
                    // unsaved edits on screen are used.
                    IItemProperty ip = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemProperty) as IItemProperty;
                    ((UIUDOBean)ip).LoadFromForm(f);
                    if (!string.IsNullOrEmpty(ip.U_GrpCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_30", ip.U_GrpCode, true);
                        // The event is stopped only when a form was opened; with an empty group
                        // code the press falls through to default handling.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the word code column of the words matrix is handled.
                if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
                {
                    // SetBubbleEvent(false) runs in the finally block, so default link handling is
                    // blocked even when the lookup throws or finds no code.
                    try
                    {
                        string wordCode;
                        Form f = itemEvent.CurrentForm;
                        IItemProperty ip = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemProperty) as IItemProperty;
                        ((UIUDOBean)ip).LoadFromForm(f);
                        ip.Words.SetCurrentLine(itemEvent.Row - 1);
                        // The matrix holds U_WordCode, but the master data form is opened by the
                        // table's Code key, so the value is translated first.
                        wordCode = GetWordCode(ip.Words.U_WordCode);
                        if (!string.IsNullOrEmpty(wordCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_34", wordCode, false);
                        }
                    }
                    catch (Exception e) { throw e; }
                    finally { SetBubbleEvent(false); }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form f = itemEvent.CurrentForm;
                try
                {
                    // "Load" is a countdown: while it is positive, each matrix load decrements it
                    // and is cancelled, e.g. a value of 2 cancels the next two loads. Any read or
                    // conversion failure is swallowed and the load proceeds.
                    int iLoad = Convert.ToInt32(f.DataSources.UserDataSources.Item("Load").Value);
                    if (iLoad > 0)
                    {
                        f.DataSources.UserDataSources.Item("Load").Value = (iLoad - 1).ToString();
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

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form f = itemEvent.CurrentForm;
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
                {
                    // The conditions are rebuilt and applied each time the list is about to open.
                    f.ChooseFromLists.Item("CFL_WordCode").SetConditions(SetCflConditions());
                }
            }
            catch (Exception)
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
                    Form f = itemEvent.CurrentForm;
                    try
                    {
                        // The form is frozen during the updates and unfrozen in finally, even on
                        // error.
                        f.Freeze(true);
                        ComboBox grpCodCmb = f.Items.Item("grpCodCmb").Specific as ComboBox;
                        ComboBox subLNoCmb = f.Items.Item("subLNoCmb").Specific as ComboBox;

                        if (!String.IsNullOrEmpty(grpCodCmb.Selected.Value))
                        {
                            // After the subgroup list is refilled for the chosen group, the
                            // subgroup line number is set to 0 and the document is written back so
                            // the form shows that value.
                            ItemPropertyTools.SetSubgroupValidValues(grpCodCmb.Selected.Value, subLNoCmb);
                            IItemProperty ip = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemProperty) as IItemProperty;
                            ((UIUDOBean)ip).LoadFromForm(f);
                            ip.U_SubGrpLineNo = 0;
                            ((UIUDOBean)ip).LoadToForm(f);
                        }
                    }
                    catch (Exception e) { throw e; }
                    finally { f.Freeze(false); }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only a changed value in one of the two listed controls triggers a refresh.
                if ((itemEvent.ItemChanged) && controlsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form f = itemEvent.CurrentForm;
                    IItemProperty ip = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemProperty) as IItemProperty;

                    try
                    {
                        // A round trip through the document shows on the form any value the
                        // document sets while loading. Errors here go to the status bar instead of
                        // being thrown.
                        f.Freeze(true);
                        ((UIUDOBean)ip).LoadFromForm(f);
                        ((UIUDOBean)ip).LoadToForm(f);
                    }
                    catch (Exception e)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormRefreshError", new object[] { e.Message });
                    }
                    finally
                    {
                        f.Freeze(false);
                    }
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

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

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The frame is kept 10 larger than the matrix in each dimension: a 300 by 200
                // matrix gives a 310 by 210 frame.
                Form f = itemEvent.CurrentForm;
                Items items = f.Items;
                Item frame = items.Item("iprWrdRct");
                Item matrix = items.Item("iprWrdMtx");
                try
                {
                    frame.Height = matrix.Height + 10;
                    frame.Width = matrix.Width + 10;
                }
                catch (Exception) { throw; }
                finally
                {
                    // The COM objects are released in finally, in reverse order of acquisition.
                    Tools.Memory.ReleaseComObject(matrix);
                    Tools.Memory.ReleaseComObject(frame);
                    Tools.Memory.ReleaseComObject(items);
                    Tools.Memory.ReleaseComObject(f);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.ChooseFromListEvent choiceEvent = itemEvent.CFL_Event;
                    SAPbouiCOM.Form f = itemEvent.CurrentForm;
                    // With no selection nothing is loaded or written.
                    if (choiceEvent.SelectedObjects != null)
                    {
                        IItemProperty ip = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.udoItemProperty) as IItemProperty;
                        ((UIUDOBean)ip).LoadFromForm(f);
                        if (choiceEvent.ChooseFromListUID == "CFL_WordCode")
                        {
                            for (int i = 0; i < choiceEvent.SelectedObjects.Rows.Count; i++)
                            {
                                // Despite its name, cardCode holds the selected word code.
                                string cardCode = choiceEvent.SelectedObjects.GetValue("U_WordCode", i);
                                if (i == 0)
                                {
                                    ip.Words.SetCurrentLine(choiceEvent.Row - 1 + i);
                                }
                                else
                                {
                                    ip.Words.Add();
                                }
                                ip.Words.U_WordCode = cardCode;
                            }
                            ((UIUDOBean)ip).LoadToForm(f);
                            // Outside add mode the form is switched to update mode so the new
                            // matrix values can be saved.
                            if (f.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                f.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }

                    }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // For menu 1282 the group combo is refilled and the subgroup combo emptied. The
                // Items.Count guard skips forms that have no items yet.
                if (menuEvent.MenuUID == "1282")
                {
                    Form f = menuEvent.CurrentForm;
                    try
                    {
                        if (f.Items.Count > 0)
                        {
                            ComboBox grpCodCmb = f.Items.Item("grpCodCmb").Specific as ComboBox;
                            ComboBox subLNoCmb = f.Items.Item("subLNoCmb").Specific as ComboBox;
                            if (grpCodCmb != null && subLNoCmb != null)
                            {
                                ItemPropertyTools.SetGroupValidValues(grpCodCmb);

                                // Values are removed from the last index down, so the indexes
                                // still to be removed stay valid.
                                for (int i = subLNoCmb.ValidValues.Count; i > 0; i--)
                                {
                                    subLNoCmb.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                                }
                            }
                        }
                    }
                    catch (Exception e) { throw e; }
                }
                // A separate check, not an else: for menu 1281 both combos are emptied.
                if (menuEvent.MenuUID == "1281")
                {
                    Form f = menuEvent.CurrentForm;
                    try
                    {
                        ComboBox grpCodCmb = f.Items.Item("grpCodCmb").Specific as ComboBox;
                        ComboBox subLNoCmb = f.Items.Item("subLNoCmb").Specific as ComboBox;
                        if (grpCodCmb != null && subLNoCmb != null)
                        {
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
                    catch (Exception e) { throw e; }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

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

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Events are accepted only for this form type.
                return itemEvent.FormTypeEx == "DORBEFEN_ItemPrp";
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Activation is passed on to BusinessPartnerRelationsForm.
                Forms.Custom.BusinessPartnerRelations.BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region Memebers

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout file path is built from the current directory at the time the handler
                // is constructed.
                formresizer = new FormResizeInfo(String.Concat(Environment.CurrentDirectory, @"\UI\Forms\Custom\ItemProperty\DORBEFEN_ItemPropertyForm.xml"));
            }
            catch (Exception)
            {
                throw;
            }
        }

        private string GetWordCode(string wordCode)
        {
            // Empty input returns an empty string without running a query.
            if (string.IsNullOrEmpty(wordCode)) return string.Empty;

            QueryManager qm = new QueryManager();


            // Selects Code from @DORBEFEN_OWRD where U_WordCode equals the given value. If rows
            // match, the value comes from the recordset's current row after the query. No match
            // returns an empty string, so the caller opens nothing. The recordset is disposed by
            // the using block.
            qm.SimpleTableName = "@DORBEFEN_OWRD";
            qm.SetSimpleResultFields(new string[] { "Code" });
            qm.SetSimpleWhereFields(new string[] { "U_WordCode" });


            CTRecordset rs;

            using (rs = qm.ExecuteSimpleParameters("", new object[] { wordCode }))
            {
                if (rs.RecordCount == 0) { return string.Empty; }
                return rs.Fields.Item("Code").Value;
            }
        }

        private Conditions SetCflConditions()
        {
            try
            {
                // The Conditions object is created through COM from a fixed class ID.
                Type conditionsType = System.Runtime.InteropServices.Marshal.GetTypeFromCLSID(new Guid("2BF953B9-745C-4CFE-8337-094653DE508B"));
                Conditions boudSField = (Conditions)Activator.CreateInstance(conditionsType);

                // A single bracketed condition, U_ItemProp = "Y", limits the list to words with
                // that flag.
                Condition cond = boudSField.Add();
                cond.BracketOpenNum = 1;
                cond.Alias = "U_ItemProp";
                cond.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                cond.CondVal = "Y";
                cond.BracketCloseNum = 1;
                return boudSField;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        #endregion

    }
}
