/*
 * Drives the item property form in the SAP Business One client: HandleEvent accepts only forms
 * whose FormTypeEx is "DORBEFEN_ItemPrp", and the base class calls the overridden before and after
 * hooks. Most hooks create a blank item property document through UdoFactoryClass, copy the form's
 * values into it with LoadFromForm, read or change fields, and write them back with LoadToForm, so
 * the document carries data between the controls and the code. Link presses open related master
 * data forms and stop the client's own handling with SetBubbleEvent(false). The group and subgroup
 * combo boxes get their valid values from ItemPropertyTools and are emptied or refilled when the
 * menu status changes. A "Load" counter held in a user data source suppresses matrix loads.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using Form = SAPbouiCOM.Form;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{

    [EnableEvent("DORBEFEN_ItemPrp")]
    class ItemPropertyEventHandler : ApplicationItemEvent
    {
        public ItemPropertyEventHandler()
        {
            // controlsToValidate is read by OnValidateAfter, which refreshes the form only when a
            // changed item's UID is in this list.
            controlsToValidate = new List<string>();

            controlsToValidate.Add("prpCodTbx");
            controlsToValidate.Add("iprWrdMtx");

            // The resize info is built once, when the handler is constructed.
            InitializeFormResizeInfo();
        }

        /// <summary>
        /// Both the group link and the subgroup line link open the group's master data form, keyed
        /// by U_GrpCode. Bubbling is cancelled only when a group code is present, so with an empty
        /// group the client handles the press itself.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            //Some Item Pressed BEFORE

            if (itemEvent.ItemUID == "grpCodLnk" || itemEvent.ItemUID == "subLNoLnk")
            {
                Form currentForm = itemEvent.CurrentForm;

                IItemProperty itemPrp = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                ((UIUDOBean)itemPrp).LoadFromForm(currentForm);

                if (!string.IsNullOrEmpty(itemPrp.U_GrpCode))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_30", itemPrp.U_GrpCode, true);
                    SetBubbleEvent(false);
                }
            }
        }

        /// <summary>
        /// Handles a link press in the word code column of the words matrix by moving the Words
        /// line cursor to the clicked row. It then resolves the stored word code to its record Code
        /// and opens that master data form.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                try
                {
                    Form currentForm = itemEvent.CurrentForm;
                    IItemProperty itemPrp =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                    ((UIUDOBean) itemPrp).LoadFromForm(currentForm);

                    itemPrp.Words.SetCurrentLine(itemEvent.Row - 1);

                    string code = GetWordCode(itemPrp.Words.U_WordCode);

                    if (!string.IsNullOrEmpty(code))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_34", code,false);
                    }
                }
                catch (Exception e)
                {
                    throw e;

                }
                finally
                {
                    // Bubbling is cancelled here in every case, whether or not a form opened and
                    // even when an exception is rethrown.
                    SetBubbleEvent(false);
                }
            }
        }

        /// <summary>
        /// While the "Load" user data source holds a positive count, the matrix load is cancelled
        /// and the count drops by one. A value of 3 suppresses three loads in turn (3→2, 2→1, 1→0),
        /// and the fourth load then proceeds.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                int iLoad = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (iLoad > 0)
                {
                    form.DataSources.UserDataSources.Item("Load").Value = (iLoad == 1 ? 0 : iLoad - 1).ToString();
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            { }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;

            // Before the word code list opens, its conditions are replaced, so it offers only the
            // records that SetCflConditions allows.
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
            {
                oForm.ChooseFromLists.Item("CFL_WordCode").SetConditions(SetCflConditions());
            }
        }

        /// <summary>
        /// After a group is chosen, the subgroup combo is refilled with that group's subgroups.
        /// U_SubGrpLineNo is then reset to 0 through a document round trip, so the subgroup value
        /// no longer points at a line chosen under the previous group.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grpCodCmb")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // The form stays frozen while the combos and fields are rewritten, and the
                    // finally block unfreezes it even if a step throws.
                    form.Freeze(true);
                    ComboBox grpCodeCombo = form.Items.Item("grpCodCmb").Specific as ComboBox;
                    ComboBox subgrpCodeCombo = form.Items.Item("subLNoCmb").Specific as ComboBox;

                    if (!string.IsNullOrEmpty(grpCodeCombo.Selected.Value))
                    {
                        ItemPropertyTools.SetSubgroupValidValues(grpCodeCombo.Selected.Value,
                            subgrpCodeCombo);

                        IItemProperty itemPrp =
                            UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                        ((UIUDOBean)itemPrp).LoadFromForm(form);
                        itemPrp.U_SubGrpLineNo = 0;
                        ((UIUDOBean)itemPrp).LoadToForm(form);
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

        /// <summary>
        /// After a changed value in the property code box or the words matrix, the form goes
        /// through LoadFromForm and then LoadToForm, so it is redrawn from the document's view of
        /// its data.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
            {
                Form currentForm = itemEvent.CurrentForm;

                IItemProperty itemPrp = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                try
                {
                    currentForm.Freeze(true);

                    ((UIUDOBean)itemPrp).LoadFromForm(currentForm);

                    ((UIUDOBean)itemPrp).LoadToForm(currentForm);
                }
                catch (Exception exception)
                {
                    // Refresh errors are shown on the status bar instead of being rethrown, so a
                    // failed refresh does not interrupt the user.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormRefreshError", exception.Message);
                }
                finally
                {
                    currentForm.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            //NOP
        }

        /// <summary>
        /// Keeps the frame rectangle 10 units larger than the words matrix in both height and
        /// width. For example, a 300×120 matrix gives a 310×130 frame.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form formque = itemEvent.CurrentForm;
            Items items = formque.Items;
            Item frame = items.Item("iprWrdRct");
            Item mtx = items.Item("iprWrdMtx");

            try
            {
                frame.Height = mtx.Height + 10;
                frame.Width = mtx.Width + 10;
            }
            finally
            {
                // The COM references to the matrix, frame, items and form are released in the
                // finally block, so they are freed even if resizing throws.
                Memory.ReleaseComObject(mtx);
                Memory.ReleaseComObject(frame);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(formque);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent oCFLEvent = itemEvent.CFL_Event;
            Form form = itemEvent.CurrentForm;

            if (oCFLEvent.SelectedObjects != null)
            {
                IItemProperty itemPrp = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                ((UIUDOBean)itemPrp).LoadFromForm(form);

                if (oCFLEvent.ChooseFromListUID == "CFL_WordCode")
                {
                    for (int i = 0; i < oCFLEvent.SelectedObjects.Rows.Count; i++)
                    {
                        string wordCode = oCFLEvent.SelectedObjects.GetValue("U_WordCode", i);

                        if (i == 0)
                        {
                            itemPrp.Words.SetCurrentLine(oCFLEvent.Row - 1 + i);
                        }
                        else
                        {
                            itemPrp.Words.Add();
                        }

                        itemPrp.Words.U_WordCode = wordCode;
                    }

                    ((UIUDOBean)itemPrp).LoadToForm(form);

                    // In any mode other than add, the form is switched to update mode so the words
                    // written by code can be saved.
                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            // For menu UID 1282 the group combo is refilled and every subgroup value is removed.
            // For 1281 both combos are emptied.
            if (menuEvent.MenuUID == "1282")
            {
                Form form = menuEvent.CurrentForm;
                try
                {
                    // This check skips forms that do not yet have any items.
                    if (form.Items.Count > 0)
                    {
                        ComboBox grpCodeCombo = form.Items.Item("grpCodCmb").Specific as ComboBox;
                        ComboBox srpCodeCombo = form.Items.Item("subLNoCmb").Specific as ComboBox;

                        if (grpCodeCombo != null && srpCodeCombo != null)
                        {
                            ItemPropertyTools.SetGroupValidValues(grpCodeCombo);

                            // Values are removed from the last index down to 0 so that each
                            // removal leaves the lower indices still to be removed unchanged. With
                            // three values, the loop removes index 2, then 1, then 0.
                            for (int i = srpCodeCombo.ValidValues.Count; i > 0; i--)
                            {
                                srpCodeCombo.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            if (menuEvent.MenuUID == "1281")
            {
                Form form = menuEvent.CurrentForm;
                try
                {
                    ComboBox grpCodeCombo = form.Items.Item("grpCodCmb").Specific as ComboBox;
                    ComboBox srpCodeCombo = form.Items.Item("subLNoCmb").Specific as ComboBox;

                    if (grpCodeCombo != null && srpCodeCombo != null)
                    {
                        for (int i = grpCodeCombo.ValidValues.Count; i > 0; i--)
                        {
                            grpCodeCombo.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                        }

                        for (int i = srpCodeCombo.ValidValues.Count; i > 0; i--)
                        {
                            srpCodeCombo.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                        }
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            //NOP
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms of this type reach the hooks above.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemPrp";
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Activation of this form is passed to BusinessPartnerRelationsForm, which receives it
            // as a parent form activation.
            BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }

        public void InitializeFormResizeInfo()
        {
            // The path is built from the process's current directory, so the XML is looked up
            // relative to the working directory at the time the handler is constructed.
            formresizer =
                new FormResizeInfo(Environment.CurrentDirectory +
                                   "\\UI\\Forms\\Custom\\ItemProperty\\DORBEFEN_ItemPropertyForm.xml");
        }

        private string GetWordCode(string wordCode)
        {
            if (string.IsNullOrEmpty(wordCode))
                return string.Empty;

            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_OWRD";
            qm.SetSimpleResultFields("Code");
            qm.SetSimpleWhereFields("U_WordCode");

            using (CTRecordset rs = qm.ExecuteSimpleParameters("", new object[] { wordCode }))
            {
                if (rs.RecordCount == 0)
                    return string.Empty;

                // If several rows match, the Code of the row the recordset is positioned on, the
                // first returned, is used.
                return rs.Fields.Item("Code").Value;
            }
        }

        private Conditions SetCflConditions()
        {
            //CFL Conditions

            try
            {
                // The Conditions collection is created through COM activation by class ID.
                var oCons = (Conditions)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("2BF953B9-745C-4CFE-8337-094653DE508B")));

                // A single bracketed condition limits the list to records whose U_ItemProp equals
                // "Y".
                Condition oCon = oCons.Add();
                oCon.BracketOpenNum = 1;
                oCon.Alias = "U_ItemProp";
                oCon.Operation = BoConditionOperation.co_EQUAL;
                oCon.CondVal = "Y";
                oCon.BracketCloseNum = 1;

                return oCons;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
    }
}
