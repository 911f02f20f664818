/*
 * Handles SAP Business One UI item and menu events for forms whose FormTypeEx is
 * "DORBEFEN_ItemPrp". Most handlers build an item property document from the factory, fill it from
 * the form with LoadFromForm, change it, and push it back with LoadToForm, usually with the form
 * frozen during the round trip. Other handlers open linked master data forms for the group and
 * word codes and limit the word choose-from-list to words flagged U_ItemProp = "Y". They also keep
 * the group and subgroup combo valid values in step with menus 1281 and 1282, and size a rectangle
 * around the words matrix when the form is resized.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.ItemProperty;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    [EnableEvent("DORBEFEN_ItemPrp")]
    internal class ItemPropertyEventHandler : ApplicationItemEvent
    {
        #region constructor
        /// <summary>
        /// Registers the two item UIDs whose changes trigger a refresh in OnValidateAfter, then
        /// loads the resize layout; if the layout cannot be loaded, InitializeFormResizeInfo
        /// rethrows and the handler is not constructed.
        /// </summary>
        public ItemPropertyEventHandler()
        {
            controlsToValidate = new System.Collections.Generic.List<string>();

            controlsToValidate.Add("prpCodTbx");
            controlsToValidate.Add("iprWrdMtx");

            InitializeFormResizeInfo();
        }
        #endregion
        #region >> Functions<<
        #region >> OnEvent<<

        /// <summary>
        /// Both the group link and the subgroup link open the group master data form "DORBEFEN_30",
        /// keyed by U_GrpCode. When the group code is empty, nothing is opened and the press
        /// bubbles on as usual.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "grpCodLnk" || itemEvent.ItemUID == "subLNoLnk")
                {
                    Form sapForm = itemEvent.CurrentForm;
                    CylaLia.ProcessForce.API.Documents.ItemProperty.IItemProperty Document
                        = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemProperty) as CylaLia.ProcessForce.API.Documents.ItemProperty.IItemProperty;

                    (Document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(sapForm);
                    if (!string.IsNullOrEmpty(Document.U_GrpCode))
                    {
                        FormOpener.OpenMasterDataForm
                           ("DORBEFEN_30", Document.U_GrpCode, true);
                        // Cancels the default link behaviour, so only the form opened above is
                        // shown.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The link arrow in the word code column resolves the line's U_WordCode to its record Code
        /// and opens "DORBEFEN_34". The finally block cancels bubbling in every case, so default
        /// link handling is suppressed even when no code is found or an error is rethrown.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
                {
                    try
                    {
                        Form sapForm = itemEvent.CurrentForm;
                        CylaLia.ProcessForce.API.Documents.ItemProperty.IItemProperty Document
                            = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemProperty) as CylaLia.ProcessForce.API.Documents.ItemProperty.IItemProperty;
                        (Document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(sapForm);
                        Document.Words.SetCurrentLine(itemEvent.Row - 1);
                        string WordCode = GetWordCode(Document.Words.U_WordCode);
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
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The user data source "Load" works as a countdown: while it is positive, each matrix load
        /// is cancelled and the counter is decremented. For example, a value of 2 skips the next
        /// two loads, and later loads go ahead. A missing source or a non-numeric value throws, is
        /// swallowed, and the load proceeds.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form sapForm = itemEvent.CurrentForm;

            try
            {
                int Load = Convert.ToInt32(sapForm.DataSources.UserDataSources.Item("Load").Value);

                if (Load > 0)
                {
                    sapForm.DataSources.UserDataSources.Item("Load").Value = (Load - 1).ToString();
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Before the word code list opens, its conditions are replaced so that only words with
        /// U_ItemProp = "Y" are offered.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form sapForm = itemEvent.CurrentForm;

            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
            {
                sapForm.ChooseFromLists.Item("CFL_WordCode").SetConditions(this.SetCflConditions());
            }
        }

        /// <summary>
        /// After a group is chosen, the subgroup valid values are reloaded for that group.
        /// U_SubGrpLineNo is reset to 0 so a subgroup belonging to the previous group does not stay
        /// selected. The freeze stops repainting during the round trip and is always released in
        /// finally.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grpCodCmb")
            {
                Form sapForm = itemEvent.CurrentForm;
                try
                {
                    sapForm.Freeze(true);
                    ComboBox GrpCmb = sapForm.Items.Item("grpCodCmb").Specific as ComboBox;
                    ComboBox SubGrpCmb = sapForm.Items.Item("subLNoCmb").Specific as ComboBox;
                    if (!string.IsNullOrEmpty(GrpCmb.Selected.Value))
                    {
                        ItemPropertyTools.SetSubgroupValidValues(GrpCmb.Selected.Value, SubGrpCmb);
                        CylaLia.ProcessForce.API.Documents.ItemProperty.IItemProperty Document
                            = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemProperty) as CylaLia.ProcessForce.API.Documents.ItemProperty.IItemProperty;
                        (Document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(sapForm);
                        Document.U_SubGrpLineNo = 0;
                        (Document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(sapForm);
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    sapForm.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Runs only when one of the registered controls actually changed. Loading the document
        /// from the form and back again refreshes the values it derives on the form. Errors are
        /// shown in the status bar instead of propagating.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged
                 && controlsToValidate.Contains(itemEvent.ItemUID))
            {
                Form sapForm = itemEvent.CurrentForm;
                CylaLia.ProcessForce.API.Documents.ItemProperty.IItemProperty Document
                    = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemProperty) as CylaLia.ProcessForce.API.Documents.ItemProperty.IItemProperty;
                try
                {

                    sapForm.Freeze(true);
                    (Document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(sapForm);
                    (Document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(sapForm);
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormRefreshError", ex.Message);
                }
                finally
                {
                    sapForm.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Keeps the rectangle "iprWrdRct" 10 pixels larger in each dimension than the words
        /// matrix; for example, a 300×200 matrix gives a 310×210 rectangle.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form sapForm = itemEvent.CurrentForm;

            SAPbouiCOM.Items Items = sapForm.Items;


            SAPbouiCOM.Item item1 = Items.Item("iprWrdRct");

            SAPbouiCOM.Item item2 = Items.Item("iprWrdMtx");

            try
            {
                item1.Height = item2.Height + 10;
                item1.Width = item2.Width + 10;
            }
            finally
            {
                // The COM references, the form included, are released in reverse order of
                // acquisition, even when a size assignment throws.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item2);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item1);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Items);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(sapForm);
            }


        }


        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {

            ChooseFromListEvent evCFL = itemEvent.CFL_Event;
            Form sapForm = itemEvent.CurrentForm;

            if (evCFL.SelectedObjects == null)
            {
                return;
            }

            CylaLia.ProcessForce.API.Documents.ItemProperty.IItemProperty Document
                = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemProperty) as CylaLia.ProcessForce.API.Documents.ItemProperty.IItemProperty;

            (Document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(sapForm);
            if (evCFL.ChooseFromListUID == "CFL_WordCode")
            {
                for (int i = 0; i < evCFL.SelectedObjects.Rows.Count; i++)
                {
                    string wordCode = evCFL.SelectedObjects.GetValue("U_WordCode", i);
                    if (i == 0)
                    {
                        Document.Words.SetCurrentLine(evCFL.Row - 1 + i);
                    }
                    else
                    {
                        Document.Words.Add();
                    }
                    Document.Words.U_WordCode = wordCode;
                }

                (Document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(sapForm);
                // Outside add mode, the form is switched to update mode so the written codes count
                // as an unsaved edit.
                if (sapForm.Mode != BoFormMode.fm_ADD_MODE)
                {
                    sapForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }

        }

        /// <summary>
        /// Menu 1282 refills the group combo and empties the subgroup combo, whose values depend on
        /// a chosen group. Menu 1281 empties both combos. Only the 1282 branch checks that the form
        /// has items before looking them up.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            if (menuEvent.MenuUID == "1282")
            {

                Form sapForm = menuEvent.CurrentForm;
                try
                {

                    if (sapForm.Items.Count > 0)
                    {

                        ComboBox GrpCmb = sapForm.Items.Item("grpCodCmb").Specific as ComboBox;
                        ComboBox SubGrpCmb = sapForm.Items.Item("subLNoCmb").Specific as ComboBox;

                        if (GrpCmb != null && SubGrpCmb != null)
                        {
                            ItemPropertyTools.SetGroupValidValues(GrpCmb);

                            // Removes values from the last index down, so the remaining indices
                            // stay valid; a count of 3 removes index 2, then 1, then 0.
                            for (int i = SubGrpCmb.ValidValues.Count; i > 0; i--)
                            {
                                SubGrpCmb.ValidValues.Remove((i - 1), BoSearchKey.psk_Index);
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
                Form sapForm = menuEvent.CurrentForm;
                try
                {
                    ComboBox GrpCmb = sapForm.Items.Item("grpCodCmb").Specific as ComboBox;
                    ComboBox SubGrpCmb = sapForm.Items.Item("subLNoCmb").Specific as ComboBox;
                    if (GrpCmb != null && SubGrpCmb != null)
                    {
                        for (int i = GrpCmb.ValidValues.Count; i > 0; i--)
                        {
                            GrpCmb.ValidValues.Remove((i - 1), BoSearchKey.psk_Index);
                        }

                        for (int i = SubGrpCmb.ValidValues.Count; i > 0; i--)
                        {
                            SubGrpCmb.ValidValues.Remove((i - 1), BoSearchKey.psk_Index);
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

        /// <summary>
        /// Filters incoming events so this handler acts only on forms whose FormTypeEx is
        /// "DORBEFEN_ItemPrp".
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool handled = itemEvent.FormTypeEx == "DORBEFEN_ItemPrp";
            return handled;
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            global::CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations.BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }
        #endregion
        #region >> Functions <<
        /// <summary>
        /// Builds the resize info from the form's XML definition, resolved against the process's
        /// current directory. That directory must therefore contain the
        /// UI\Forms\Custom\ItemProperty folder.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            try
            {
                formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemProperty\DORBEFEN_ItemPropertyForm.xml");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        private string GetWordCode(string wordCode)
        {
            if (string.IsNullOrEmpty(wordCode))
            {
                return string.Empty;
            }

            QueryManager qWord = new QueryManager();
            qWord.SimpleTableName = "@DORBEFEN_OWRD";
            qWord.SetSimpleResultFields("Code");
            qWord.SetSimpleWhereFields("U_WordCode");
            using (CTRecordset recWord = qWord.ExecuteSimpleParameters("", wordCode))
            {
                if (recWord.RecordCount == 0)
                    return string.Empty;
                return recWord.Fields.Item("Code").Value;
            }
        }
        /// <summary>
        /// Creates a Conditions COM object by its class ID and adds one bracketed condition,
        /// U_ItemProp equal to "Y". The result is applied to the word choose-from-list each time it
        /// opens.
        /// </summary>
        private SAPbouiCOM.Conditions SetCflConditions()
        {
            try
            {
                SAPbouiCOM.Conditions oConds = (SAPbouiCOM.Conditions)Activator.CreateInstance(System.Runtime.InteropServices.Marshal.GetTypeFromCLSID(
                   new Guid("2BF953B9-745C-4CFE-8337-094653DE508B")));

                SAPbouiCOM.Condition oCond = oConds.Add();
                oCond.BracketOpenNum = 1;
                oCond.Alias = "U_ItemProp";
                oCond.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                oCond.CondVal = "Y";
                oCond.BracketCloseNum = 1;

                return oConds;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
        #endregion
    }
}
