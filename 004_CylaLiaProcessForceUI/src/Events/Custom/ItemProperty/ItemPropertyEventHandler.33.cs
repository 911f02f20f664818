/*
 * Handles SAP Business One UI events for the "DORBEFEN_ItemPrp" form. Most handlers create a blank
 * item-property UDO bean from the factory, fill it from the form with LoadFromForm, change it, and
 * write it back with LoadToForm, so the bean is a short-lived working model between reading and
 * writing the screen. Link presses open the group or word master-data forms, and the word
 * choose-from-list is filtered before it opens; its selections fill matrix rows. The group combo
 * drives the subgroup combo's valid values, and form-mode menu events clear or reload those lists.
 * A "Load" user data source acts as a counter that cancels matrix load events.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    /// <summary>
    /// The same form type string is checked again in HandleEvent, so events from other forms are
    /// not processed here.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemPrp")]
    [Log]
    internal class ItemPropertyEventHandler : ApplicationItemEvent
    {
        #region Constructors
        /// <summary>
        /// A changed value in the property code text box or the word matrix makes OnValidateAfter
        /// redraw the form. The resize layout is loaded once, when the handler is built.
        /// </summary>
        public ItemPropertyEventHandler()
        {
            controlsToValidate = new List<string>();
            controlsToValidate.Add("prpCodTbx");
            controlsToValidate.Add("iprWrdMtx");
            InitializeFormResizeInfo();
        }

        #endregion Constructors

        #region Event handlers
        /// <summary>
        /// Both the group link and the subgroup link open the group master-data form keyed by
        /// U_GrpCode. When no group code is set, the event bubbles on and the default link
        /// behaviour runs.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grpCodLnk" || itemEvent.ItemUID == "subLNoLnk")
            {
                Form itemPropertyForm = itemEvent.CurrentForm;
                // The bean starts empty and is filled from the form, so the group code read here
                // is the one currently shown on screen.
                IItemProperty itemProperty = UdoFactoryClass.CreateDocument("", ObjectTypes.udoItemProperty) as IItemProperty;
                (itemProperty as UIUDOBean).LoadFromForm(itemPropertyForm);

                if (!string.IsNullOrEmpty(itemProperty.U_GrpCode))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_30", itemProperty.U_GrpCode, true);
                    // Cancelling the bubble stops SAP's own link handling, so only the form opened
                    // above appears.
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
                    Form itemPropertyForm = itemEvent.CurrentForm;
                    IItemProperty itemProperty = UdoFactoryClass.CreateDocument("", ObjectTypes.udoItemProperty) as IItemProperty;
                    (itemProperty as UIUDOBean).LoadFromForm(itemPropertyForm);
                    itemProperty.Words.SetCurrentLine(itemEvent.Row - 1);
                    string wordCode = GetWordCode(itemProperty.Words.U_WordCode);
                    // An empty result means no word record matched, so no form is opened. The
                    // bubble is still cancelled in finally, and the same happens when an exception
                    // is raised.
                    if (!string.IsNullOrEmpty(wordCode))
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
                    SetBubbleEvent(false);
                }
            }
        }

        /// <summary>
        /// Each matrix load while "Load" is positive lowers the value by one and cancels the load.
        /// A value of 2 cancels the next two loads and then lets later loads through. A missing
        /// data source or a non-numeric value is swallowed, so the load then goes ahead normally.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form itemPropertyForm = itemEvent.CurrentForm;

            // hack
            try
            {
                int loadValue = Convert.ToInt32(itemPropertyForm.DataSources.UserDataSources.Item("Load").Value);
                if (loadValue > 0)
                {
                    itemPropertyForm.DataSources.UserDataSources.Item("Load").Value = (loadValue - 1).ToString();
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form itemPropertyForm = itemEvent.CurrentForm;
            // The conditions are set again each time the word list is about to open.
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode") //CFL_WordCode
            {
                itemPropertyForm.ChooseFromLists.Item("CFL_WordCode").SetConditions(SetCflConditions());
            }
        }

        /// <summary>
        /// When a group is picked, the subgroup list is refilled for that group and U_SubGrpLineNo
        /// is reset to 0, so no subgroup from the previous group stays selected. Freezing stops
        /// repainting during the update, and finally unfreezes the form even after an error.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grpCodCmb")
            {
                Form itemPropertyForm = itemEvent.CurrentForm;
                try
                {
                    itemPropertyForm.Freeze(true);
                    ComboBox groupComboBox = itemPropertyForm.Items.Item("grpCodCmb").Specific as ComboBox;
                    ComboBox subGroupComboBox = itemPropertyForm.Items.Item("subLNoCmb").Specific as ComboBox;
                    // An empty group selection leaves the subgroup list and the bean untouched.
                    if (!string.IsNullOrEmpty(groupComboBox.Selected.Value))
                    {
                        ItemPropertyTools.SetSubgroupValidValues(groupComboBox.Selected.Value, subGroupComboBox);

                        IItemProperty itemProperty = UdoFactoryClass.CreateDocument("", ObjectTypes.udoItemProperty) as IItemProperty;
                        (itemProperty as UIUDOBean).LoadFromForm(itemPropertyForm);
                        itemProperty.U_SubGrpLineNo = 0;
                        (itemProperty as UIUDOBean).LoadToForm(itemPropertyForm);
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    itemPropertyForm.Freeze(false);
                }
            }
        }

        /// <summary>
        /// The round trip from form to bean and back redraws the values after a watched control
        /// changes. Errors are shown on the status bar instead of being raised.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
            {
                Form itemPropertyForm = itemEvent.CurrentForm;
                IItemProperty itemProperty = UdoFactoryClass.CreateDocument("", ObjectTypes.udoItemProperty) as IItemProperty;
                try
                {
                    itemPropertyForm.Freeze(true);
                    (itemProperty as UIUDOBean).LoadFromForm(itemPropertyForm);
                    (itemProperty as UIUDOBean).LoadToForm(itemPropertyForm);
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormRefreshError", ex.Message);
                }
                finally
                {
                    itemPropertyForm.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Keeps the frame rectangle 10 larger than the matrix in both directions, so a 300 by 200
        /// matrix gets a 310 by 210 frame. Every COM object fetched here, including the form, is
        /// released in finally.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form itemPropertyForm = itemEvent.CurrentForm;

            // hack to adjust margin after resize
            Items items = itemPropertyForm.Items;
            Item wordMatrixRctItem = items.Item("iprWrdRct");
            Item wordMatrixItem = items.Item("iprWrdMtx");
            try
            {
                wordMatrixRctItem.Height = wordMatrixItem.Height + 10;
                wordMatrixRctItem.Width = wordMatrixItem.Width + 10;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(wordMatrixItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(wordMatrixRctItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemPropertyForm);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent cfl_event = itemEvent.CFL_Event;
            Form itemPropertyForm = itemEvent.CurrentForm;

            if (cfl_event.SelectedObjects != null)
            {
                //ItemProperty master data
                IItemProperty itemProperty = UdoFactoryClass.CreateDocument("", ObjectTypes.udoItemProperty) as IItemProperty;
                (itemProperty as UIUDOBean).LoadFromForm(itemPropertyForm);

                if (cfl_event.ChooseFromListUID == "CFL_WordCode")
                {
                    for (int i = 0; i < cfl_event.SelectedObjects.Rows.Count; i++)
                    {
                        string wordCode = cfl_event.SelectedObjects.GetValue("U_WordCode", i);

                        if (i == 0)
                            itemProperty.Words.SetCurrentLine(cfl_event.Row - 1 + i);
                        else
                            itemProperty.Words.Add();

                        itemProperty.Words.U_WordCode = wordCode;
                    }

                    (itemProperty as UIUDOBean).LoadToForm(itemPropertyForm);

                    // A form not in add mode is put into update mode so the new words can be
                    // saved.
                    if (itemPropertyForm.Mode != BoFormMode.fm_ADD_MODE)
                    {
                        itemPropertyForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
        }

        /// <summary>
        /// For menu "1282", the group list is reloaded and the subgroup list is emptied. For menu
        /// "1281", both lists are emptied.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            // hack
            if (menuEvent.MenuUID == "1282")
            {
                Form itemPropertyForm = menuEvent.CurrentForm;
                try
                {
                    // Checking the item count skips forms that have no items yet, where looking up
                    // the combos would fail.
                    if (itemPropertyForm.Items.Count > 0)
                    {
                        ComboBox groupCombo = itemPropertyForm.Items.Item("grpCodCmb").Specific as ComboBox;
                        ComboBox subGroupCombo = itemPropertyForm.Items.Item("subLNoCmb").Specific as ComboBox;
                        if (groupCombo != null && subGroupCombo != null)
                        {
                            ItemPropertyTools.SetGroupValidValues(groupCombo);
                            //hack wrong validValues list are reloading after postback
                            for (int i = subGroupCombo.ValidValues.Count; i > 0; i--)
                            {
                                subGroupCombo.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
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
                Form itemPropertyForm = menuEvent.CurrentForm;
                try
                {
                    ComboBox groupCombo = itemPropertyForm.Items.Item("grpCodCmb").Specific as ComboBox;
                    ComboBox subGroupCombo = itemPropertyForm.Items.Item("subLNoCmb").Specific as ComboBox;
                    if (groupCombo != null && subGroupCombo != null)
                    {
                        // Same reverse-index removal as above, applied to both combos.
                        for (int i = groupCombo.ValidValues.Count; i > 0; i--)
                        {
                            groupCombo.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                        }
                        for (int i = subGroupCombo.ValidValues.Count; i > 0; i--)
                        {
                            subGroupCombo.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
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

        /// <summary>
        /// Returns true only for the item-property form type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ItemPrp";
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Activation is forwarded to BusinessPartnerRelationsForm with the raw event.
            BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }

        #endregion Event handlers

        #region Initialization

        /// <summary>
        /// The XML path is built from the process's current directory, so a different working
        /// directory points to a different file.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            // loads the form layout into the 'formresizer' object
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemProperty\DORBEFEN_ItemPropertyForm.xml");
        }

        #endregion Initialization

        #region helpers

        private string GetWordCode(string wordCode)
        {
            if (string.IsNullOrEmpty(wordCode))
            {
                return string.Empty;
            }

            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_OWRD";
            qm.SetSimpleResultFields("Code");
            qm.SetSimpleWhereFields("U_WordCode");

            // The recordset is disposed when the using block ends, including on the early return.
            // When several records match, Code is read from the record the recordset is positioned
            // on.
            using (var recordset = qm.ExecuteSimpleParameters(string.Empty, wordCode))
            {
                if (recordset.RecordCount == 0)
                    return string.Empty;
                return recordset.Fields.Item("Code").Value;
            }
        }

        /// <summary>
        /// Builds the choose-from-list conditions that limit the word
        /// definitions to those marked for item properties.
        /// </summary>
        private SAPbouiCOM.Conditions SetCflConditions()
        {
            try
            {
                // A new Conditions object with one bracketed condition, U_ItemProp equal to "Y",
                // is built on every call and handed to SetConditions by the caller.
                SAPbouiCOM.Conditions oCons = (new SAPbouiCOM.Conditions());
                SAPbouiCOM.Condition oCon = oCons.Add();
                oCon.BracketOpenNum = 1;
                oCon.Alias = "U_ItemProp";
                oCon.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                oCon.CondVal = "Y";
                oCon.BracketCloseNum = 1;
                return oCons;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion helpers
    }
}
