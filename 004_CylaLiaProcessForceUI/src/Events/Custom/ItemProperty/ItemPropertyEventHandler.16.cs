/*
 * Handles the SAP Business One UI events of the item property form, and HandleEvent admits only
 * forms whose type is "DORBEFEN_ItemPrp". Most handlers share one pattern. They create an empty
 * item property document from the factory, fill it from the form with LoadFromForm, change it, and
 * write it back with LoadToForm, so the form itself holds the document state between events. Link,
 * matrix link and choose-from-list events open related master data forms or fill word rows, and
 * SetBubbleEvent(false) stops the platform's default handling where the handler has done the work.
 * The group and subgroup combo boxes are refilled or emptied when the form enters add or find
 * mode.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.BubbleEvents;
using CylaLia.Core.UI.Events.CFLEvents;
using CylaLia.Core.UI.Events.Data;
using CylaLia.Core.UI.Events.FormEvents;
using CylaLia.Core.UI.Events.ItemEvents;
using CylaLia.ProcessForce.API.Core;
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
    /// The attribute carries the same form type string that HandleEvent compares against.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ItemPrp")]
    internal class ItemPropertyEventHandler : ApplicationItemEvent
    {
        public ItemPropertyEventHandler()
        {
            // OnValidateAfter refreshes the form only when one of these two controls has changed:
            // the property code text box or the words matrix.
            controlsToValidate = new List<string>();
            controlsToValidate.Add("prpCodTbx");
            controlsToValidate.Add("iprWrdMtx");
            // The resize layout is read once per handler instance, when it is constructed.
            InitializeFormResizeInfo();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both links open the group master data form using U_GrpCode. The subgroup link
                // also opens the group, not a subgroup record.
                if (itemEvent.ItemUID == "grpCodLnk" || itemEvent.ItemUID == "subLNoLnk")
                {
                    Form form = itemEvent.CurrentForm;
                    IItemProperty itemPropertyAdd = (IItemProperty)UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_ItemPropType);
                    ((UIUDOBean)itemPropertyAdd).LoadFromForm(form);
                    // With no group code the event bubbles on, so the platform's default link
                    // behaviour runs.
                    if (!string.IsNullOrEmpty(itemPropertyAdd.U_GrpCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_30", itemPropertyAdd.U_GrpCode, true);
                        // The group form has already been opened, so the default link action is
                        // cancelled to avoid a second navigation.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the word code column of the words matrix is handled here. Links in other
                // columns keep their default behaviour.
                if(itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
                {
                    try
                    {
                        Form form = itemEvent.CurrentForm;
                        IItemProperty itemPropertyAdd = (IItemProperty)UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_ItemPropType);
                        ((UIUDOBean)itemPropertyAdd).LoadFromForm(form);
                        itemPropertyAdd.Words.SetCurrentLine(itemEvent.Row - 1);
                        // The matrix holds U_WordCode, but the master data form is opened by the
                        // table's Code, so GetWordCode translates one into the other.
                        string wrdCode = GetWordCode(itemPropertyAdd.Words.U_WordCode);
                        if (!string.IsNullOrEmpty(wrdCode))
                            FormOpener.OpenMasterDataForm("DORBEFEN_34", wrdCode, false);
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        // This runs in finally, so the default link action is cancelled even when
                        // no code is found or the lookup throws.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // The "Load" user data source works as a countdown. While it is positive, each
                    // matrix load lowers it by one and is cancelled. For example, a value of 2
                    // skips two loads and lets the third run. If the source is missing or its
                    // value is not numeric, the empty catch lets the load proceed normally.
                    int itemsToLoad = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (itemsToLoad > 0)
                    {
                        form.DataSources.UserDataSources.Item("Load").Value = (itemsToLoad - 1).ToString();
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

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
                {
                    // The conditions are set again every time this list opens, so it only ever
                    // offers words flagged for item properties.
                    form.ChooseFromLists.Item("CFL_WordCode").SetConditions(SetCflConditions());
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
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops the form from redrawing while the combo and the document
                        // are updated. The finally block unfreezes it even on error.
                        form.Freeze(true);
                        ComboBox grpCodCmb = form.Items.Item("grpCodCmb").Specific as ComboBox;
                        ComboBox subGrpCmb = form.Items.Item("subLNoCmb").Specific as ComboBox;
                        // An empty selection leaves the subgroup combo and the stored subgroup
                        // unchanged.
                        if (!string.IsNullOrEmpty(grpCodCmb.Selected.Value))
                        {
                            // The subgroup choices are rebuilt to match the newly selected group.
                            ItemPropertyTools.SetSubgroupValidValues(grpCodCmb.Selected.Value, subGrpCmb);
                            IItemProperty itemPropertyAdd = (IItemProperty)UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_ItemPropType);
                            ((UIUDOBean)itemPropertyAdd).LoadFromForm(form);
                            // The old subgroup line number refers to the previous group, so it is
                            // reset to 0 before the document is written back.
                            itemPropertyAdd.U_SubGrpLineNo = 0;
                            ((UIUDOBean)itemPropertyAdd).LoadToForm(form);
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

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // No refresh happens unless the value actually changed and the control is in
                // controlsToValidate.
                if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;
                    IItemProperty itemProperty = (IItemProperty)UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_ItemPropType);
                    try
                    {
                        // The form is read into the document and written straight back, so it is
                        // redrawn from the document's state.
                        form.Freeze(true);
                        ((UIUDOBean)itemProperty).LoadFromForm(form);
                        ((UIUDOBean)itemProperty).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // A failed refresh is reported on the status bar instead of being
                        // rethrown, so the validate event still completes.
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
                Form form = itemEvent.CurrentForm;
                SAPbouiCOM.Items items = form.Items;
                // The rectangle around the words matrix is kept 10 units larger than the matrix in
                // each direction. A 300 by 200 matrix gives a 310 by 210 rectangle.
                SAPbouiCOM.Item lineItemSAP = items.Item("iprWrdRct");
                SAPbouiCOM.Item matrixItemSAP = items.Item("iprWrdMtx");
                try
                {
                    lineItemSAP.Height = matrixItemSAP.Height + 10;
                    lineItemSAP.Width = matrixItemSAP.Width + 10;
                }
                finally
                {
                    // The COM wrappers are released in the reverse order they were obtained,
                    // including the form taken from the event.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrixItemSAP);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(lineItemSAP);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent cfl = itemEvent.CFL_Event;
                Form form = itemEvent.CurrentForm;
                // SelectedObjects is null when nothing was chosen, and in that case the form is
                // left untouched.
                if (cfl.SelectedObjects != null)
                {
                    IItemProperty itemProperty = (IItemProperty)UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_ItemPropType);
                    ((UIUDOBean)itemProperty).LoadFromForm(form);
                    if (cfl.ChooseFromListUID == "CFL_WordCode")
                    {
                        for (int index = 0; index < cfl.SelectedObjects.Rows.Count; index++)
                        {
                            dynamic wordCode = cfl.SelectedObjects.GetValue("U_WordCode", index);
                            // With index 0 this is simply the clicked row converted to a 0-based
                            // line.
                            if (index == 0)
                                itemProperty.Words.SetCurrentLine(cfl.Row - 1 + index);
                            else
                                itemProperty.Words.Add();
                            itemProperty.Words.U_WordCode = (string)wordCode;
                        }

                        ((UIUDOBean)itemProperty).LoadToForm(form);
                        // Switching to update mode marks the edited record as changed. A form in
                        // add mode is left in add mode.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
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
                if (menuEvent.MenuUID == "1282") //ADD
                {
                    Form form = menuEvent.CurrentForm;
                    try
                    {
                        // This guard skips the combo lookups when the form has no items.
                        if (form.Items.Count > 0)
                        {
                            ComboBox grpCodCmb = form.Items.Item("grpCodCmb").Specific as ComboBox;
                            ComboBox subGrpCmb = form.Items.Item("subLNoCmb").Specific as ComboBox;

                            if (grpCodCmb != null && subGrpCmb != null)
                            {
                                // Add mode gets fresh group choices. The subgroup list stays empty
                                // until a group is picked, and then OnComboSelectAfter fills it.
                                ItemPropertyTools.SetGroupValidValues(grpCodCmb);
                                // Values are removed from the last index downward so that each
                                // removal does not shift the indexes still to be removed.
                                for (int i = subGrpCmb.ValidValues.Count; i > 0; i--)
                                {
                                    subGrpCmb.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
                else
                if (menuEvent.MenuUID == "1281") // FIND
                {
                    Form form = menuEvent.CurrentForm;
                    try
                    {
                        ComboBox grpCodCmb = form.Items.Item("grpCodCmb").Specific as ComboBox;
                        ComboBox subGrpCmb = form.Items.Item("subLNoCmb").Specific as ComboBox;

                        if (grpCodCmb != null && subGrpCmb != null)
                        {
                            // Find mode empties both combos of their valid values.
                            for (int i = grpCodCmb.ValidValues.Count; i > 0; i--)
                            {
                                grpCodCmb.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                            }
                            for (int i = subGrpCmb.ValidValues.Count; i > 0; i--)
                            {
                                subGrpCmb.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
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
            try
            {
                // Every item event for other form types is passed over by this handler.
                return itemEvent.FormTypeEx == "DORBEFEN_ItemPrp";
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Activation of this form is handed to the business partner relations form's
                // parent activation handling.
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
                // The layout file path is built from the process's current working directory, not
                // from the assembly's location.
                formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemProperty\\DORBEFEN_ItemPropertyForm.xml");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private string GetWordCode(string wordCode)
        {
            if (string.IsNullOrEmpty(wordCode))
                return string.Empty;
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_OWRD";
            qm.SetSimpleResultFields("Code");
            qm.SetSimpleWhereFields("U_WordCode");
            // The using block disposes the recordset on every return path, including the early
            // empty return.
            using (CTRecordset rs = qm.ExecuteSimpleParameters("", wordCode))
            {
                if (rs.RecordCount == 0)
                    return string.Empty;
                return rs.Fields.Item("Code").Value;
            }
        }

        private Conditions SetCflConditions()
        {
            try
            {
                // Builds a single bracketed condition, U_ItemProp equal to "Y", which
                // OnChooseFromListBefore applies to CFL_WordCode.
                Conditions oConds = new Conditions();
                Condition oCond;
                oCond = oConds.Add();
                oCond.BracketOpenNum = 1;
                oCond.Alias = "U_ItemProp";
                oCond.Operation = BoConditionOperation.co_EQUAL;
                oCond.CondVal = "Y";
                oCond.BracketCloseNum = 1;
                return oConds;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
