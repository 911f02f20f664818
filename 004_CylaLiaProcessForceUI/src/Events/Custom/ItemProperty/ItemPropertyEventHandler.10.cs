/*
 * Handles SAP Business One UI events for forms of type DORBEFEN_ItemPrp. It opens linked master
 * data forms, refills or clears the group and subgroup combo boxes, writes choose-from-list picks
 * into the words matrix and keeps a frame rectangle sized to that matrix. Most handlers follow the
 * same round trip: create an empty item property document through UdoFactoryClass, load it from
 * the current form, change fields on it, then load it back to the form, often between Freeze(true)
 * and Freeze(false). The constructor fills controlsToValidate and builds formresizer, and
 * OnValidateAfter reads that list.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Application;
using CylaLia.ProcessForce.UI.Events.Custom.ItemProperty;
using CylaLia.ProcessForce.UI.Forms.Custom;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    /// <summary>
    /// The attribute names the same form type that HandleEvent compares against FormTypeEx.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemPrp")]
    class ItemPropertyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Builds the list of control IDs whose changes trigger a refresh in OnValidateAfter, then
        /// loads the resize layout from the form XML.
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
            try
            {
                // Both link buttons open the same form type, keyed by U_GrpCode, so subLNoLnk also
                // opens the group record and not a subgroup.
                if (itemEvent.ItemUID == "grpCodLnk" || itemEvent.ItemUID == "subLNoLnk")
                {
                    const string linkedFormType = "DORBEFEN_30";
                    var target = itemEvent.CurrentForm;
                    // The document is created with an empty key and filled from the form, so the
                    // group code is taken from what the form shows.
                    var itemProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                    (itemProperty as UIUDOBean).LoadFromForm(target);

                    string code = itemProperty.U_GrpCode;

                    if (!String.IsNullOrEmpty(code))
                    {
                        FormOpener.OpenMasterDataForm(linkedFormType, code, true);
                        // SetBubbleEvent(false) is reached only after a form was opened, so with
                        // an empty group code the link press goes on as usual.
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
                // Only link presses in the word code column of the words matrix are handled here.
                if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
                {
                    try
                    {
                        const string linkedFormType = "DORBEFEN_34";
                        var target = itemEvent.CurrentForm;
                        var itemProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                        (itemProperty as UIUDOBean).LoadFromForm(target);
                        itemProperty.Words.SetCurrentLine(itemEvent.Row - 1);
                        // The matrix holds U_WordCode, while the word form is opened by the
                        // record's Code, so the value is looked up in @DORBEFEN_OWRD first.
                        var code = GetWordCode(itemProperty.Words.U_WordCode);
                        if (!String.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm(linkedFormType, code, false);
                        }

                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        // This runs in finally, so SetBubbleEvent(false) follows every press in
                        // this column, including when no Code is found or an exception is thrown.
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
        /// The user data source Load works as a countdown of matrix loads to cancel. With a value
        /// of 2, the next two load events are cancelled, the value drops to 1 and then 0, and the
        /// third load goes through.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var target = itemEvent.CurrentForm;
                try
                {
                    int isLoad = Convert.ToInt32(target.DataSources.UserDataSources.Item("Load").Value);
                    if (isLoad > 0)
                    {
                        target.DataSources.UserDataSources.Item("Load").Value = (isLoad - 1).ToString();
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception) { }

            }
            catch (Exception ex) { throw; }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var target = itemEvent.CurrentForm;
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
                {
                    // The conditions are set again each time the list opens, so it only offers
                    // records whose U_ItemProp equals Y.
                    target.ChooseFromLists.Item("CFL_WordCode").SetConditions(SetCflConditions());
                }
            }
            catch (Exception ex) { throw; }
        }


        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Changing the group refills the subgroup combo for that group and resets
                // U_SubGrpLineNo to 0, so the form does not keep a subgroup chosen under the
                // previous group.
                if (itemEvent.ItemUID == "grpCodCmb")
                {
                    var target = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops the form from redrawing during the refill; the finally
                        // block unfreezes it even when an exception is rethrown.
                        target.Freeze(true);

                        ComboBox grpCodCmb = target.Items.Item("grpCodCmb").Specific as ComboBox;
                        ComboBox subLNoCmb = target.Items.Item("subLNoCmb").Specific as ComboBox;
                        // An empty group selection leaves the subgroup combo and its value as they
                        // are.
                        if (!String.IsNullOrEmpty(grpCodCmb.Selected.Value))
                        {
                            ItemPropertyTools.SetSubgroupValidValues(grpCodCmb.Selected.Value, subLNoCmb);
                            var itemProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                            (itemProperty as UIUDOBean).LoadFromForm(target);
                            itemProperty.U_SubGrpLineNo = 0;
                            (itemProperty as UIUDOBean).LoadToForm(target);
                        }
                    }
                    catch (Exception ex) { throw ex; }
                    finally
                    {
                        target.Freeze(false);
                    }

                }
            }
            catch (Exception ex) { throw; }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only changed values in prpCodTbx or iprWrdMtx lead to a refresh.
                if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
                {
                    var target = itemEvent.CurrentForm;
                    var itemProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                    try
                    {
                        target.Freeze(true);

                        (itemProperty as UIUDOBean).LoadFromForm(target);
                        (itemProperty as UIUDOBean).LoadToForm(target);
                    }
                    catch (Exception ex)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormRefreshError", ex.Message);
                    }
                    finally
                    {
                        target.Freeze(false);
                    }
                }
            }
            catch (Exception ex) { throw; }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex) { throw; }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The resize handler keeps the rectangle 10 units larger than the matrix in both
                // directions, so a 300 by 150 matrix gives a 310 by 160 rectangle.
                var target = itemEvent.CurrentForm;
                var items = target.Items;
                var iprWrdRct = items.Item("iprWrdRct");
                var iprWrdMtx = items.Item("iprWrdMtx");
                try
                {
                    iprWrdRct.Height = iprWrdMtx.Height + 10;
                    iprWrdRct.Width = iprWrdMtx.Width + 10;
                }
                finally
                {
                    // The COM objects fetched above, including the form, are released in the
                    // reverse order of fetching, whether or not the resize succeeded.
                    Memory.ReleaseComObject(iprWrdMtx);
                    Memory.ReleaseComObject(iprWrdRct);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(target);
                }
            }
            catch (Exception ex) { throw; }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var chooseFromListEvent = itemEvent.CFL_Event;
                var target = itemEvent.CurrentForm;
                // When SelectedObjects is null, nothing is loaded or changed.
                if (chooseFromListEvent.SelectedObjects != null)
                {
                    var itemProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                    (itemProperty as UIUDOBean).LoadFromForm(target);
                    if (chooseFromListEvent.ChooseFromListUID == "CFL_WordCode")
                    {
                        for (int i = 0; i < chooseFromListEvent.SelectedObjects.Rows.Count; i++)
                        {
                            string value = chooseFromListEvent.SelectedObjects.GetValue("U_WordCode", i);
                            if (i == 0)
                            {
                                itemProperty.Words.SetCurrentLine(chooseFromListEvent.Row - 1 + i);
                            }
                            else
                            {
                                itemProperty.Words.Add();
                            }
                            itemProperty.Words.U_WordCode = value;
                        }
                        (itemProperty as UIUDOBean).LoadToForm(target);
                        // A form in add mode stays in add mode; any other mode is set to update so
                        // the changed words can be saved.
                        if (target.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            target.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
            }
            catch (Exception ex) { throw; }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // Menu 1282 is the standard Add command and 1281 the standard Find command. On
                // Add, the group combo is refilled and every subgroup value is removed; on Find,
                // both combos are emptied.
                if (menuEvent.MenuUID == "1282")
                {
                    var target = menuEvent.CurrentForm;
                    try
                    {
                        // The Items.Count check skips forms that have no items yet.
                        if (target.Items.Count > 0)
                        {
                            var grpCodeCmb = target.Items.Item("grpCodCmb").Specific as ComboBox;
                            var subLNoCmb = target.Items.Item("subLNoCmb").Specific as ComboBox;
                            // The as casts give null when an item is not a combo box, and then
                            // nothing is changed.
                            if (grpCodeCmb != null && subLNoCmb != null)
                            {
                                ItemPropertyTools.SetGroupValidValues(grpCodeCmb);
                                // Values are removed from the last index down so that earlier
                                // indexes stay valid. With three values, indexes 2, 1 and 0 are
                                // removed in that order.
                                for (int i = subLNoCmb.ValidValues.Count; i > 0; i--)
                                {
                                    subLNoCmb.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                                }
                            }
                        }
                    }
                    catch (Exception ex) { throw ex; }

                }
                else if (menuEvent.MenuUID == "1281")
                {
                    var target = menuEvent.CurrentForm;

                    try
                    {
                        var grpCodeCmb = target.Items.Item("grpCodCmb").Specific as ComboBox;
                        var subLNoCmb = target.Items.Item("subLNoCmb").Specific as ComboBox;
                        if (grpCodeCmb != null && subLNoCmb != null)
                        {
                            // Both loops remove from the highest index to 0 for the same reason as
                            // the Add branch, leaving both combos without valid values in Find
                            // mode.
                            for (int i = grpCodeCmb.ValidValues.Count; i > 0; i--)
                            {
                                grpCodeCmb.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                            }
                            for (int i = subLNoCmb.ValidValues.Count; i > 0; i--)
                            {
                                subLNoCmb.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                            }
                        }
                    }
                    catch (Exception ex) { throw ex; }
                }
            }
            catch (Exception ex) { throw; }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex) { throw; }
        }

        /// <summary>
        /// The handler accepts an event only when its FormTypeEx is DORBEFEN_ItemPrp; it returns
        /// false for every other form.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            var result = false;
            try
            {
                result = itemEvent.FormTypeEx == "DORBEFEN_ItemPrp";
            }
            catch (Exception ex) { throw; }

            return result;
        }


        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Each activate event of this form is passed to
                // BusinessPartnerRelationsForm.OnParentFormActivate.
                BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
            }
            catch (Exception ex) { throw; }
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The XML path is built from the process's current directory when the handler is
                // constructed, so it depends on the working directory at that moment.
                formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemProperty\DORBEFEN_ItemPropertyForm.xml");
            }
            catch (Exception ex) { throw; }
        }

        private string GetWordCode(string wordCode)
        {
            if (string.IsNullOrEmpty(wordCode)) return string.Empty;
            var qWordCodes = new CylaLia.Core.DI.Database.QueryManager();
            qWordCodes.SimpleTableName = "@DORBEFEN_OWRD";
            qWordCodes.SetSimpleResultFields("Code");
            qWordCodes.SetSimpleWhereFields("U_WordCode");
            // The using block disposes the result set on both return paths.
            using (var rscodes = qWordCodes.ExecuteSimpleParameters("", wordCode))
            {
                if (rscodes.RecordCount == 0) return string.Empty;
                return rscodes.Fields.Item("Code").Value;
            }
        }

        /// <summary>
        /// Builds a new Conditions object on every call with one bracketed condition, U_ItemProp
        /// equal to Y, which OnChooseFromListBefore applies to CFL_WordCode.
        /// </summary>
        private Conditions SetCflConditions()
        {
            try
            {
                Conditions conds = new Conditions();
                Condition cond = conds.Add();
                cond.BracketOpenNum = 1;
                cond.Alias = "U_ItemProp";
                cond.Operation = BoConditionOperation.co_EQUAL;
                cond.CondVal = "Y";
                cond.BracketCloseNum = 1;
                return conds;
            }
            catch (Exception ex) { throw ex; }
        }
    }
}
