/*
 * Handles the UI events for forms of type DORBEFEN_ItemPrp, which have a group combo, a subgroup
 * combo and a words matrix. Most handlers follow one pattern. They create an empty item property
 * document through the factory and copy the form's current contents into it with LoadFromForm.
 * They then change the document and write it back with LoadToForm, so the form shows the new
 * values. Before-events cancel default processing with SetBubbleEvent(false) when this handler
 * does the work itself. The combo valid values are rebuilt or cleared on combo selection and on
 * form status menu events.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.ItemProperty;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SAP_Events = SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Documents.ItemProperty;
    using PostSharp.Patterns.Diagnostics;

    /// <summary>
    /// The attribute registers the handler for the DORBEFEN_ItemPrp form type, and HandleEvent
    /// filters on the same type.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemPrp")]
    class ItemPropertyEventHandler : ApplicationItemEvent
    {
        public ItemPropertyEventHandler()
        {
            // Only validate events from these two item UIDs trigger the refresh in
            // OnValidateAfter.
            controlsToValidate = new List<string>();
            controlsToValidate.Add("prpCodTbx");
            controlsToValidate.Add("iprWrdMtx");
            // Builds the resize helper from the form's XML definition, so construction depends on
            // that file's path.
            InitializeFormResizeInfo();
        }

        #region *** BEFORE EVENTS ***
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Both link buttons open the same master data form keyed by U_GrpCode, so the subgroup
            // link also uses the group code.
            if (itemEvent.ItemUID == "grpCodLnk" || itemEvent.ItemUID == "subLNoLnk")
            {
                SAP_Events.Form form = itemEvent.CurrentForm;
                IItemProperty itemProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                (itemProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                // With no group code the event keeps bubbling, and the default link behavior runs.
                if (!String.IsNullOrEmpty(itemProperty.U_GrpCode))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_30", itemProperty.U_GrpCode, true);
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
                    SAP_Events.Form form = itemEvent.CurrentForm;
                    IItemProperty itemProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                    (itemProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    itemProperty.Words.SetCurrentLine(itemEvent.Row - 1);

                    // The matrix cell holds the word's U_WordCode, but the opened form is keyed by
                    // the Code that GetWordCode looks up.
                    string wordCode = GetWordCode(itemProperty.Words.U_WordCode);

                    if (!String.IsNullOrEmpty(wordCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_34", wordCode, false);
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    // Bubbling stops in finally, so the default link action never runs for this
                    // column, even when no code was found or the lookup threw.
                    SetBubbleEvent(false);
                }
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAP_Events.Form form = itemEvent.CurrentForm;
            try
            {
                // The Load user data source counts matrix load events to suppress. Each pass with
                // a positive value decrements it and cancels the event, so a value of 2 blocks the
                // next two loads. A missing or non-numeric value throws, is ignored, and lets the
                // event bubble.
                int stepBackLable = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (stepBackLable > 0)
                {
                    form.DataSources.UserDataSources.Item("Load").Value = (stepBackLable - 1).ToString();
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception) { }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAP_Events.Form form = itemEvent.CurrentForm;

            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
            {
                // The conditions are reapplied each time before the list opens, which limits the
                // choices to records whose U_ItemProp is Y.
                form.ChooseFromLists.Item("CFL_WordCode").SetConditions(SetCflConditions());
            }
        }
        #endregion

        #region *** AFTER EVENTS ***

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grpCodCmb")
            {
                SAP_Events.Form form = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops redraws while the combo and the document change, and finally
                    // always unfreezes the form, even when an error is rethrown.
                    form.Freeze(true);

                    SAP_Events.ComboBox grpCodCmb = form.Items.Item("grpCodCmb").Specific as SAP_Events.ComboBox;
                    SAP_Events.ComboBox subLNoCmb = form.Items.Item("subLNoCmb").Specific as SAP_Events.ComboBox;

                    // An empty selection leaves the subgroup choices and the stored subgroup
                    // untouched.
                    if (!string.IsNullOrEmpty(grpCodCmb.Selected.Value))
                    {
                        // Loads the subgroup choices for the chosen group, then resets
                        // U_SubGrpLineNo to 0 so that a subgroup from the previous group is not
                        // kept.
                        Events.Custom.ItemProperty.ItemPropertyTools.SetSubgroupValidValues(grpCodCmb.Selected.Value, subLNoCmb);

                        IItemProperty itemProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                        (itemProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        itemProperty.U_SubGrpLineNo = 0;
                        (itemProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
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
            // Acts only when the value actually changed in one of the two tracked items.
            if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
            {
                SAP_Events.Form form = itemEvent.CurrentForm;
                IItemProperty itemProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;

                try
                {
                    // Loading the form into the document and writing it straight back refreshes
                    // the form from the document's state. Errors go to the status bar instead of
                    // propagating.
                    form.Freeze(true);
                    (itemProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (itemProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormRefreshError", ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Keeps the rectangle item 10 units larger than the matrix in each dimension, so a 400
            // by 200 matrix gives a 410 by 210 rectangle. Every COM object fetched here, the form
            // included, is released in finally.
            SAP_Events.Form form = itemEvent.CurrentForm;
            SAP_Events.Items items = form.Items;
            SAP_Events.Item cBoxStepBack = items.Item("iprWrdRct");
            SAP_Events.Item matrixStepBack = items.Item("iprWrdMtx");

            try
            {
                cBoxStepBack.Height = matrixStepBack.Height + 10;
                cBoxStepBack.Width = matrixStepBack.Width + 10;
            }
            finally
            {
                Memory.ReleaseComObject(matrixStepBack);
                Memory.ReleaseComObject(cBoxStepBack);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAP_Events.ChooseFromListEvent oCFL = itemEvent.CFL_Event;
            SAP_Events.Form form = itemEvent.CurrentForm;

            // Nothing happens when the list closes without a selection.
            if (oCFL.SelectedObjects != null)
            {
                IItemProperty itemProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                (itemProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                if (oCFL.ChooseFromListUID == "CFL_WordCode")
                {
                    for (int i = 0; i < oCFL.SelectedObjects.Rows.Count; i++)
                    {
                        string wordCode = oCFL.SelectedObjects.GetValue("U_WordCode", i);

                        if (i == 0)
                        {
                            itemProperty.Words.SetCurrentLine((oCFL.Row - 1) + i);
                        }
                        else
                        {
                            itemProperty.Words.Add();
                        }
                        itemProperty.Words.U_WordCode = wordCode;
                    }

                    (itemProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    // Outside add mode the form is switched to update mode, so the inserted words
                    // count as a change to the form.
                    if (form.Mode != SAP_Events.BoFormMode.fm_ADD_MODE)
                    {
                        form.Mode = SAP_Events.BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            // For menu 1282, the group combo is refilled and the subgroup combo emptied, leaving
            // no subgroup choice until a group is selected. The Items.Count check skips forms that
            // have no items yet.
            if (menuEvent.MenuUID == "1282")
            {
                SAP_Events.Form form = menuEvent.CurrentForm;
                try
                {
                    if (form.Items.Count > 0)
                    {
                        SAP_Events.ComboBox grpCodCmb = form.Items.Item("grpCodCmb").Specific as SAP_Events.ComboBox;
                        SAP_Events.ComboBox subLNoCmb = form.Items.Item("subLNoCmb").Specific as SAP_Events.ComboBox;

                        if (grpCodCmb != null && subLNoCmb != null)
                        {
                            Events.Custom.ItemProperty.ItemPropertyTools.SetGroupValidValues(grpCodCmb);
                            // Removal runs from the last index down to 0, so the remaining indexes
                            // stay valid as items are removed.
                            for (int i = subLNoCmb.ValidValues.Count; i > 0; i--)
                            {
                                subLNoCmb.ValidValues.Remove(i - 1, SAP_Events.BoSearchKey.psk_Index);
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
                // For menu 1281, both combos are emptied of all valid values, using the same
                // reverse index removal.
                SAP_Events.Form form = menuEvent.CurrentForm;
                try
                {
                    SAP_Events.ComboBox grpCodCmb = form.Items.Item("grpCodCmb").Specific as SAP_Events.ComboBox;
                    SAP_Events.ComboBox subLNoCmb = form.Items.Item("subLNoCmb").Specific as SAP_Events.ComboBox;

                    if (grpCodCmb != null && subLNoCmb != null)
                    {
                        for (int i = grpCodCmb.ValidValues.Count; i > 0; i--)
                        {
                            grpCodCmb.ValidValues.Remove(i - 1, SAP_Events.BoSearchKey.psk_Index);
                        }

                        for (int i = subLNoCmb.ValidValues.Count; i > 0; i--)
                        {
                            subLNoCmb.ValidValues.Remove(i - 1, SAP_Events.BoSearchKey.psk_Index);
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
        #endregion

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This handler acts only on forms whose type is DORBEFEN_ItemPrp.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemPrp";
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Forwards every activation of this form to the business partner relations form's
            // handler, passing the event on unchanged.
            BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }

        public void InitializeFormResizeInfo()
        {
            // The path is built from the process's current directory at construction time, so it
            // depends on the working directory the application started in.
            formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemProperty\DORBEFEN_ItemPropertyForm.xml");
        }

        [Log(AttributeExclude = true)]
        private string GetWordCode(string wordCode)
        {
            // Returns empty for empty input or for no match. Otherwise it returns the Code field
            // of the first row of @DORBEFEN_OWRD whose U_WordCode equals the input.
            if (String.IsNullOrEmpty(wordCode))
            {
                return String.Empty;
            }

            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_OWRD";
            qm.SetSimpleResultFields("Code");
            qm.SetSimpleWhereFields("U_WordCode");

            using (CTRecordset recordSet = qm.ExecuteSimpleParameters("", wordCode))
            {
                if (recordSet.RecordCount == 0)
                {
                    return String.Empty;
                }
                return recordSet.Fields.Item("Code").Value;
            }
        }

        [Log(AttributeExclude = true)]
        private SAP_Events.Conditions SetCflConditions()
        {
            try
            {

                SAP_Events.Conditions conditions = new SAP_Events.Conditions();

                // A single condition inside one bracket pair, U_ItemProp equal to Y, which
                // OnChooseFromListBefore applies to CFL_WordCode.
                SAP_Events.Condition condition = conditions.Add();

                condition.BracketOpenNum = 1;
                condition.Alias = "U_ItemProp";
                condition.Operation = SAP_Events.BoConditionOperation.co_EQUAL;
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
