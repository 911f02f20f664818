/*
 * Handles the UI events of the form whose type HandleEvent accepts. Most handlers build an
 * IItemProperty document from the factory, fill it from the open form with LoadFromForm, change
 * it, and write it back with LoadToForm, so the form itself is the only state kept between events.
 * Link presses open master-data forms for the group or a word, and the word choose-from-list is
 * filtered to U_ItemProp "Y"; its picks are written into the words matrix. Group selection and the
 * add and find menus rebuild the group and subgroup combo values. A "Load" user data source counts
 * down and blocks matrix loads while it is positive.
 */
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    /// <summary>
    /// The same form type string is checked again in HandleEvent, which decides whether these
    /// handlers react to an event.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemPrp")]
    class ItemPropertyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// DORBEFEN_ItemPropertyEventHandler
        /// </summary>
        public ItemPropertyEventHandler()
        {
            // OnValidateAfter refreshes the form only for items named in this list: the property
            // code box and the words matrix.
            controlsToValidate = new List<string>();
            controlsToValidate.Add("prpCodTbx");
            controlsToValidate.Add("iprWrdMtx");
            // The resize layout has to be ready before any resize event, so it is loaded from the
            // form XML when the handler is built.
            InitializeFormResizeInfo();
        }

        /// <summary>
        /// OnItemPressedBefore
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="itemEvent"></param>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Both the group link and the subgroup link open the group master data by U_GrpCode;
            // the subgroup line number is not used for this.
            if ((itemEvent.ItemUID == "grpCodLnk") || (itemEvent.ItemUID == "subLNoLnk"))
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                IItemProperty document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                ((document as UIUDOBean)).LoadFromForm(form);
                // With no group code no form opens and the bubble flag is left unchanged.
                if (!string.IsNullOrEmpty(document.U_GrpCode))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_30", document.U_GrpCode, true);
                    // The bubble flag is cleared only after a form has been opened.
                    this.SetBubbleEvent(false);
                }
            }
        }

        /// <summary>
        /// OnMatrixLinkPressedBefore
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="itemEvent"></param>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the word code column of the words matrix opens a linked form.
            if ((itemEvent.ItemUID == "iprWrdMtx") && (itemEvent.ColUID == "wrdCodCol"))
            {
                try
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    IItemProperty document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                    ((document as UIUDOBean)).LoadFromForm(form);
                    (document.Words as CylaLia.ProcessForce.API.Core.IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);
                    // The matrix holds the U_WordCode value, which GetWordCode turns into the Code
                    // key of the word record; an unknown word gives an empty string and no form
                    // opens.
                    string WordCode = GetWordCode(document.Words.U_WordCode);
                    if (!string.IsNullOrEmpty(WordCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_34", WordCode, false);
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    // In finally, so the bubble flag is cleared even when no form opened or an
                    // exception was rethrown.
                    SetBubbleEvent(false);
                }
            }
        }

        /// <summary>
        /// OnMatrixLoadBefore
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="itemEvent"></param>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                // "Load" works as a countdown: starting at 2, the first two matrix loads lower it
                // to 1 and then 0 and are blocked, and the third goes through. Text that does not
                // parse as a number throws, the catch ignores it and the load proceeds.
                int value = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (value > 0)
                {
                    form.DataSources.UserDataSources.Item("Load").Value = (value - 1).ToString();
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                //value not numeric;
            }
        }

        /// <summary>
        /// OnChooseFromListBefore
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="itemEvent"></param>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
            {
                // The word list conditions are set again each time this list is about to open.
                form.ChooseFromLists.Item("CFL_WordCode").SetConditions(SetCflConditions());
            }
        }


        /// <summary>
        /// OnComboSelectAfter
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="itemEvent"></param>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grpCodCmb")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops redraws while the combos and fields are rewritten; finally
                    // always unfreezes, also when the exception is rethrown.
                    form.Freeze(true);

                    SAPbouiCOM.ComboBox groupCombo = form.Items.Item("grpCodCmb").Specific as SAPbouiCOM.ComboBox;
                    SAPbouiCOM.ComboBox subgroupCombo = form.Items.Item("subLNoCmb").Specific as SAPbouiCOM.ComboBox;
                    if (!string.IsNullOrEmpty(groupCombo.Selected.Value))
                    {
                        // The subgroup choices are rebuilt for the newly chosen group.
                        ItemPropertyTools.SetSubgroupValidValues(groupCombo.Selected.Value, subgroupCombo);
                        IItemProperty document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                        ((document as UIUDOBean)).LoadFromForm(form);
                        // The old subgroup line belonged to the previous group, so it is reset to
                        // 0 before the document is written back to the form.
                        document.U_SubGrpLineNo = 0;
                        ((document as UIUDOBean)).LoadToForm(form);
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
        /// OnValidateAfter
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="itemEvent"></param>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // A refresh happens only when the item's value really changed and the item is one of
            // the two listed in the constructor.
            if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                IItemProperty document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                try
                {
                    form.Freeze(true);
                    (document as UIUDOBean).LoadFromForm(form);
                    (document as UIUDOBean).LoadToForm(form);

                }
                catch (Exception ex)
                {
                    // Errors are shown on the status bar and not rethrown, so a failed refresh
                    // does not break validation.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormRefreshError", new object[] { ex.Message });
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }


        /// <summary>
        /// OnFormLoadAfter
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="itemEvent"></param>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// OnFormResizeAfter
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="itemEvent"></param>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item roundedFrame = items.Item("iprWrdRct");
            SAPbouiCOM.Item matrix = items.Item("iprWrdMtx");

            try
            {
                // The frame keeps a 10-pixel margin around the matrix: a 300 by 120 matrix gives a
                // 310 by 130 frame.
                roundedFrame.Height = matrix.Height + 10;
                roundedFrame.Width = matrix.Width + 10;
            }
            finally
            {
                // The COM references are released in finally, in the reverse of the order they
                // were taken, even when setting a size fails.
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(roundedFrame);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// OnChooseFromListAfter
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="itemEvent"></param>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            // When there are no selected objects nothing is written to the form.
            if (cflEvent.SelectedObjects != null)
            {
                IItemProperty document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                (document as UIUDOBean).LoadFromForm(form);
                if (cflEvent.ChooseFromListUID == "CFL_WordCode")
                {
                    // The first pick overwrites the clicked row and each further pick adds a line:
                    // clicking row 4 and picking three words overwrites line index 3 and appends
                    // two lines.
                    for (int i=0;i<cflEvent.SelectedObjects.Rows.Count;i++)
                    {
                        string WordCode = cflEvent.SelectedObjects.GetValue("U_WordCode", i);
                        if(i==0)
                        {
                            (document.Words as IUDOChildBean).SetCurrentLine(cflEvent.Row - 1 + i);
                        }
                        else
                        {
                            (document.Words as IUDOChildBean).Add();
                        }
                        // The word code goes into whichever words line is current after
                        // SetCurrentLine or Add.
                        document.Words.U_WordCode = WordCode;
                    }
                    (document as UIUDOBean).LoadToForm(form);
                    // Outside add mode the form is put into update mode so the changed words can
                    // be saved; in add mode it is left unchanged.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
            }
        }


        /// <summary>
        /// OnFormStatusChanged
        /// </summary>
        /// <param name="menuEvent"></param>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            // On the add menu the group values are reloaded and the subgroup values cleared,
            // because subgroups depend on a group that has not been picked yet.
            if (menuEvent.MenuUID == "1282")//add
            {
                SAPbouiCOM.Form form = menuEvent.CurrentForm;
                try
                {
                    // Only a form that already has items has combos to fill.
                    if (form.Items.Count > 0)
                    {
                        SAPbouiCOM.ComboBox groupCombo = form.Items.Item("grpCodCmb").Specific as SAPbouiCOM.ComboBox;
                        SAPbouiCOM.ComboBox subgroupCombo = form.Items.Item("subLNoCmb").Specific as SAPbouiCOM.ComboBox;
                        if (groupCombo != null && subgroupCombo != null)
                        {
                            ItemPropertyTools.SetGroupValidValues(groupCombo);
                            // Values are removed from the last index downwards so the remaining
                            // indexes stay valid: a count of 3 removes 2, then 1, then 0.
                            for (int i = subgroupCombo.ValidValues.Count; i > 0; i--)
                                subgroupCombo.ValidValues.Remove(i - 1, SAPbouiCOM.BoSearchKey.psk_Index);
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            // On the find menu both combos are emptied, removing all group and subgroup values.
            if (menuEvent.MenuUID == "1281")//find
            {
                SAPbouiCOM.Form form = menuEvent.CurrentForm;
                try
                {
                    SAPbouiCOM.ComboBox groupCombo = form.Items.Item("grpCodCmb").Specific as SAPbouiCOM.ComboBox;
                    SAPbouiCOM.ComboBox subgroupCombo = form.Items.Item("subLNoCmb").Specific as SAPbouiCOM.ComboBox;
                    if (groupCombo != null && subgroupCombo != null)
                    {
                        for (int i = groupCombo.ValidValues.Count; i > 0; i--)
                            groupCombo.ValidValues.Remove(i - 1, SAPbouiCOM.BoSearchKey.psk_Index);
                        for (int i = subgroupCombo.ValidValues.Count; i > 0; i--)
                            subgroupCombo.ValidValues.Remove(i - 1, SAPbouiCOM.BoSearchKey.psk_Index);
                    }

                }
                catch (Exception ex)
                {
                    throw ex;
                }

            }
        }


        /// <summary>
        /// OnEveryEvent
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="itemEvent"></param>
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        ///HandleEvent
        /// </summary>
        /// <param name="itemEvent"></param>
        /// <returns></returns>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {

            // Only events of this form type are handled.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemPrp";
        }

        /// <summary>
        /// OnFormActivateAfter
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="itemEvent"></param>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Activation is passed on to the business partner relations form, with this form as
            // the parent.
            BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }


        public void InitializeFormResizeInfo()
        {
            // The layout path depends on the process's current directory, not on the assembly's
            // location.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemProperty\DORBEFEN_ItemPropertyForm.xml");
        }

        private string GetWordCode(string wordCode)
        {
            if (string.IsNullOrEmpty(wordCode))
            {
                return string.Empty;
            }
            QueryManager queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_OWRD";
            queryManager.SetSimpleResultFields(new string[] { "Code" });
            queryManager.SetSimpleWhereFields(new string[] { "U_WordCode" });

            // The single parameter fills the one U_WordCode where field; the recordset is disposed
            // when the using block ends, also on the early return.
            using (CTRecordset recordset = queryManager.ExecuteSimpleParameters("", new object[] { wordCode }))
            {
                if (recordset.RecordCount == 0)
                {
                    // No matching word record gives an empty string, which callers treat as "do
                    // not open a form".
                    return string.Empty;
                }

                // The Code is read from the current record of the result.
                return recordset.Fields.Item("Code").Value;

            }


        }


        /// <summary>
        /// Builds a single bracketed condition that limits the word list to records with U_ItemProp
        /// equal to "Y".
        /// </summary>
        private SAPbouiCOM.Conditions SetCflConditions()
        {
            try
            {
                SAPbouiCOM.Conditions retVal = new SAPbouiCOM.Conditions();
                SAPbouiCOM.Condition oCon = retVal.Add();

                oCon.BracketOpenNum = 1;
                oCon.Alias = "U_ItemProp";
                oCon.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                oCon.CondVal = "Y";
                oCon.BracketCloseNum = 1;

                return retVal;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
