/*
 * Runs the item details form's "before" UI events and, where the UI's own handling is replaced or
 * must not happen, stops it with SetBubbleEvent(false). Most handlers build an IItemDetails
 * document from the factory and fill it with LoadFromForm, so they see the form's current,
 * possibly unsaved values. They then read a header field or one child line and open the linked
 * master data form through FormOpener, or write the changed document back with LoadToForm. Some
 * state is shared between events: the isDisplayAttachment flag links the attachment buttons to
 * presses on the attachment matrix, and the "Load" user data source counts matrix loads that are
 * to be suppressed.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Connection;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Database;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.Bridge;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.Documents.MaterialReservations;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.Tools.ItemDetails;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.ItemDetails;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using UdoObjectType = CylaLia.ProcessForce.API.Core.ObjectTypes;
using Recordset = SAPbobsCOM.Recordset;
using ItemUtils = CylaLia.ProcessForce.API.Tools.ItemUtils;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemDetails
{
    partial class ItemDetailsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Fills the lists of control UIDs the handler keeps in its fields: the controls to
        /// validate, and the controls on the planning data tab. It then sets up the form's resize
        /// information.
        /// </summary>
        public ItemDetailsEventHandler()
        {
            controlsToValidate = new List<string>();
            controlsToValidate.Add("idtCodTbx");
            controlsToValidate.Add("idtRevMtx");
            controlsToValidate.Add("idtAttMtx");
            controlsToValidate.Add("idtClsMtx");
            controlsToValidate.Add("idtPrpMtx");

            planningDataTabControls = new List<string>() { "pldplmcbx", "pldprmcbx", "pldorIcbx", "pldOrMTxt", "pldldTTxt", "pldTlDTxt", "pldIltTxt", "pldMiQTxt", "pldMaQTxt", "pldFpDChx", "pldUiPChx", "pldIttTxt" , "pldlvITxt", "pldlvsTxt" };

            InitializeFormResizeInfo();
        }

        /// <summary>
        /// If the title contains "#", the form is switched to OK mode before it closes, so the
        /// close goes ahead without the form still being in add or update mode. Other titles leave
        /// the mode as it is.
        /// </summary>
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            if (form.Title.Contains("#"))
            {
                form.Mode = BoFormMode.fm_OK_MODE;
            }
        }


        /// <summary>
        /// Each branch is keyed on the pressed item's UID. The first check and the next five (the
        /// link and the batch, expiry and serial template presses) are separate ifs, and only the
        /// last group is an else-if chain. The idtAttMtx check stays independent of the others
        /// because it reacts to presses the attachment buttons set off.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // A press on the attachment matrix is cancelled unless the display button has just set
            // isDisplayAttachment to true. The browse button resets the flag to false, so presses
            // it causes on the matrix are blocked here.
            if (itemEvent.ItemUID == "idtAttMtx" && isDisplayAttachment == false)
            {
                SetBubbleEvent(false);
            }
            if (itemEvent.ItemUID.Equals("idtItCLnk"))
            {
                Form form = itemEvent.CurrentForm;
                // The document is loaded from the form rather than from the database, so the item
                // code and revisions are the ones currently shown.
                IItemDetails item = UdoFactoryClass.CreateDocument(string.Empty, UdoObjectType.poItemDetails) as IItemDetails;
                (item as UIUDOBean).LoadFromForm(form);
                string itemCode = item.U_ItemCode;
                // The first revision flagged as default is taken; with none flagged the revision
                // is null and the link press still goes on.
                string revCode = item.Revisions.Where(_revision => _revision.U_Default == YesNoType.Yes).Select(_revision => _revision.U_Code).FirstOrDefault();
                // If the item has a bill of materials, it opens at the default revision. Otherwise
                // the menu is activated and its form is filled and submitted instead. In both
                // cases the link's own handling is cancelled.
                if (IsItemBillOfMaterials(itemCode))
                {
                    FormOpener.OpenBillOfMaterials(itemCode, revCode);
                    SetBubbleEvent(false);
                }
                else
                {
                    // Activating the menu makes its form the active one, which is why ActiveForm
                    // is read straight after. The item code is then written into item "5" and item
                    // "1" is clicked.
                    ConnectionHolder.Application.Menus.Item("3073").Activate();
                    Form bomForm = ConnectionHolder.Application.Forms.ActiveForm;
                    ((EditText)bomForm.Items.Item("5").Specific).Value = itemCode;
                    bomForm.Items.Item("1").Click();
                    SetBubbleEvent(false);
                }
            }
            if (itemEvent.ItemUID == "Btchln")
            {
                Form form = itemEvent.CurrentForm;
                // A value of exactly "N" takes the template stored on the header record. Any other
                // value, including an empty one, takes the template held in the U_BtchTmpl user
                // data source. For example, "Y" reads the user data source.
                string isItInherited = form.DataSources.DBDataSources.Item("@DORBEFEN_OIDT").GetValue("U_InheritBatch", 0).Trim();
                string BatchTemplate = string.Empty;
                if (isItInherited == "N")
                {
                    BatchTemplate = form.DataSources.DBDataSources.Item("@DORBEFEN_OIDT").GetValue("U_BtchTmpl", 0).Trim();
                }
                else
                {
                    BatchTemplate = form.DataSources.UserDataSources.Item("U_BtchTmpl").Value.Trim();
                }
                if (!string.IsNullOrEmpty(BatchTemplate))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_68", BatchTemplate, UdoObjectType.poBatchTemplates, false);
                }
                // The press is cancelled even when no template was found, so an empty template
                // opens nothing.
                SetBubbleEvent(false);
            }
            if (itemEvent.ItemUID == "ExETnk")
            {
                Form form = itemEvent.CurrentForm;
                DBDataSource formDatasourcetable = form.DataSources.DBDataSources.Item("@DORBEFEN_OIDT");
                string inherited = string.Empty;
                // The test here is the reverse of the batch and serial cases. Only "Y" reads the
                // user data source, so an empty or unexpected U_Inherit falls back to the header's
                // U_ExpTmpl.
                if (formDatasourcetable.GetValue("U_Inherit", 0).Trim() == "Y")
                {
                    inherited = form.DataSources.UserDataSources.Item("U_ExpTmpl").Value.Trim();
                }
                else
                {
                    inherited = formDatasourcetable.GetValue("U_ExpTmpl", 0).Trim();
                }
                if (!string.IsNullOrEmpty(inherited))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_ExpExtTempl", inherited, UdoObjectType.poExpiryExtensionTemplate, false);
                }
                SetBubbleEvent(false);
            }
            if (itemEvent.ItemUID == "Srlln")
            {
                Form form = itemEvent.CurrentForm;
                // Serial templates follow the batch rule: only "N" uses the header's own
                // U_SrlTmpl, and anything else uses the U_SrlTmpl user data source.
                string isItInherited = form.DataSources.DBDataSources.Item("@DORBEFEN_OIDT").GetValue("U_InheritSerial", 0).Trim();
                string serialTemplate = string.Empty;
                if (isItInherited == "N")
                {
                    serialTemplate = form.DataSources.DBDataSources.Item("@DORBEFEN_OIDT").GetValue("U_SrlTmpl", 0).Trim();
                }
                else
                {
                    serialTemplate = form.DataSources.UserDataSources.Item("U_SrlTmpl").Value.Trim();
                }
                if (!string.IsNullOrEmpty(serialTemplate))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_69", serialTemplate, UdoObjectType.poSerialTemplates, false);
                }
                SetBubbleEvent(false);
            }
            // Matrix rows start at 1, so row Attachments.Count is the last line of the attachment
            // matrix. The code focuses column 5 there and sends it a double-click. Clearing
            // isDisplayAttachment first makes the top check of this method block matrix presses
            // until display is requested again.
            if (itemEvent.ItemUID == "AttBrwBtn")
            {
                Form form = itemEvent.CurrentForm;
                IItemDetails item = UdoFactoryClass.CreateDocument(string.Empty, UdoObjectType.poItemDetails);
                (item as UIUDOBean).LoadFromForm(form);
                Matrix attachmentsMtx = (Matrix)form.Items.Item("idtAttMtx").Specific;
                isDisplayAttachment = false;
                attachmentsMtx.SetCellFocus(item.Attachments.Count, 5);
                attachmentsMtx.Columns.Item(5).Cells.Item(item.Attachments.Count).Click(BoCellClickType.ct_Double);
            }
            else if (itemEvent.ItemUID == "AttDspBtn")
            {
                Form form = itemEvent.CurrentForm;
                IItemDetails item = UdoFactoryClass.CreateDocument(string.Empty, UdoObjectType.poItemDetails);
                (item as UIUDOBean).LoadFromForm(form);
                int currentRow = GetSelectedRow(form, "idtAttMtx");
                if (currentRow != -1 && currentRow - 1 < item.Attachments.Count)
                {
                    item.Attachments.SetCurrentLine(currentRow - 1);
                    // Only a line with a full path is shown. The flag is set before the regular
                    // click so that the matrix press the click raises passes the check at the top
                    // of this method.
                    if (!string.IsNullOrEmpty(item.Attachments.U_FullPath))
                    {
                        Matrix attachmentsMtx = (Matrix)form.Items.Item("idtAttMtx").Specific;
                        isDisplayAttachment = true;
                        attachmentsMtx.Columns.Item(5).Cells.Item(currentRow).Click(BoCellClickType.ct_Regular);
                    }
                }
            }
            else if (itemEvent.ItemUID == "AttDelBtn")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // The form is frozen while the attachments are rebuilt from the document. The
                    // finally block unfreezes it even if loading or deleting throws.
                    form.Freeze(true);
                    IItemDetails item = UdoFactoryClass.CreateDocument(string.Empty, UdoObjectType.poItemDetails);
                    (item as UIUDOBean).LoadFromForm(form);
                    int currentRow = GetSelectedRow(form, "idtAttMtx");
                    if (currentRow != -1 && currentRow - 1 < item.Attachments.Count)
                    {
                        item.Attachments.SetCurrentLine(currentRow - 1);
                        // Only lines that have an attachment path are removed, and the whole
                        // document is then written back so the matrix shows the shortened list.
                        if (!string.IsNullOrEmpty(item.Attachments.U_AttPath))
                        {
                            item.Attachments.DelRowAtPos(currentRow - 1);
                            (item as UIUDOBean).LoadToForm(form);
                        }
                    }
                    // The form goes into update mode even when nothing was deleted, for example
                    // when no row was selected.
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            else if (itemEvent.ItemUID == "OgnCpyFBtn")
            {
                // Copying origins is handed to ItemDetailsOrigins with an empty string as the
                // second argument.
                ItemDetailsOrigins.CopyFrom(itemEvent.CurrentForm, string.Empty);
            }
            else if (itemEvent.ItemUID == "OgnClrBtn")
            {
                ItemDetailsOrigins.ClearOrigins(itemEvent.CurrentForm);
            }
        }

        /// <summary>
        /// Only data rows count here, because row 0 is the header. A click on the revision matrix's
        /// revMrpCol cell is cancelled when IsCellEnabled reports that row's cell as disabled.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.Row > 0 && itemEvent.ItemUID == "idtRevMtx" && itemEvent.ColUID == "revMrpCol")
            {
                Form form = itemEvent.CurrentForm;
                if (!IsCellEnabled(form, itemEvent.Row))
                {
                    SetBubbleEvent(false);
                    return;
                }
            }
        }

        /// <summary>
        /// A double-click on the path cell of a data row loads the document and moves to that row's
        /// line (row minus one). If the line already has a full path, the document is written back
        /// to the form. Otherwise ItemDetailsForm.IsFileDialogDisplayed is set.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.Row > 0 && itemEvent.ItemUID == "idtAttMtx" && itemEvent.ColUID == "fpathCol")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IItemDetails item = UdoFactoryClass.CreateDocument(string.Empty, UdoObjectType.poItemDetails);
                    (item as UIUDOBean).LoadFromForm(form);
                    item.Attachments.SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(item.Attachments.U_FullPath))
                    {
                        (item as UIUDOBean).LoadToForm(form);
                    }
                    else
                    {
                        ItemDetailsForm.IsFileDialogDisplayed = true;
                    }

                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        /// <summary>
        /// The classification, phrase, group and text matrices follow one pattern, and all four use
        /// the column UIDs clsCodCol and clsNamCol. Each reads the code from its own child table,
        /// resolves it to a table code through ItemUtils.ItemDetails, and opens the matching master
        /// data form. The default link action is always cancelled.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "idtClsMtx")
            {
                if (itemEvent.ColUID == "clsCodCol" || itemEvent.ColUID == "clsNamCol")
                {
                    Form form = itemEvent.CurrentForm;
                    DataSource dataSource = form.DataSources;
                    DBDataSources dBDataSources = dataSource.DBDataSources;
                    DBDataSource formDatasourcetable = dBDataSources.Item("@DORBEFEN_IDT3");
                    try
                    {
                        // GetValue takes a zero-based offset while event rows start at 1, so row 1
                        // reads offset 0.
                        string itemClassificationCode = formDatasourcetable.GetValue("U_ClsCode", itemEvent.Row - 1).Trim();
                        if (!string.IsNullOrEmpty(itemClassificationCode))
                        {
                            string ItemclassificationTableCode = ItemUtils.ItemDetails.GetItemClassificationTableCode(string.Empty, itemClassificationCode);
                            // An empty table code, for example when the lookup finds nothing,
                            // opens no form, but the link press is still cancelled below.
                            if (!string.IsNullOrEmpty(ItemclassificationTableCode))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_32", ItemclassificationTableCode, UdoObjectType.poItemClassifications, false);
                            }
                        }
                        SetBubbleEvent(false);
                    }
                    finally
                    {
                        // The COM wrappers are released in the finally block in the reverse order
                        // they were taken, from the table back to the form. This happens whether
                        // or not a form was opened.
                        Memory.ReleaseComObject(formDatasourcetable);
                        Memory.ReleaseComObject(dBDataSources);
                        Memory.ReleaseComObject(dataSource);
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            else if (itemEvent.ItemUID == "idtPhMtx")
            {
                if (itemEvent.ColUID == "clsCodCol" || itemEvent.ColUID == "clsNamCol")
                {
                    Form form = itemEvent.CurrentForm;
                    DataSource dataSource = form.DataSources;
                    DBDataSources dBDataSources = dataSource.DBDataSources;
                    DBDataSource formDatasourcetable = dBDataSources.Item("@DORBEFEN_IDT6");
                    try
                    {
                        // The phrase matrix reads U_PhCode from @DORBEFEN_IDT6, using the same
                        // row-minus-one offset.
                        string itemPhraseCode = formDatasourcetable.GetValue("U_PhCode", itemEvent.Row - 1).Trim();
                        if (!string.IsNullOrEmpty(itemPhraseCode))
                        {
                            string ItemPhraseTableCode = ItemUtils.ItemDetails.GetItemPhraseTableCode(string.Empty, itemPhraseCode);
                            if (!string.IsNullOrEmpty(ItemPhraseTableCode))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_35", ItemPhraseTableCode, UdoObjectType.poItemPhrases, false);
                            }
                        }
                        SetBubbleEvent(false);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(formDatasourcetable);
                        Memory.ReleaseComObject(dBDataSources);
                        Memory.ReleaseComObject(dataSource);
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            else if (itemEvent.ItemUID == "idtGrpMtx")
            {
                if (itemEvent.ColUID == "clsCodCol" || itemEvent.ColUID == "clsNamCol")
                {
                    Form form = itemEvent.CurrentForm;
                    DataSource dataSource = form.DataSources;
                    DBDataSources dBDataSources = dataSource.DBDataSources;
                    DBDataSource formDatasourcetable = dBDataSources.Item("@DORBEFEN_IDT5");
                    try
                    {
                        // The group matrix reads U_GrpCode from @DORBEFEN_IDT5.
                        string itemGroupCode = formDatasourcetable.GetValue("U_GrpCode", itemEvent.Row - 1).Trim();
                        if (!string.IsNullOrEmpty(itemGroupCode))
                        {
                            string ItemGroupTableCode = ItemUtils.ItemDetails.GetItemGroupTableCode(string.Empty, itemGroupCode);
                            if (!string.IsNullOrEmpty(ItemGroupTableCode))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_37", ItemGroupTableCode, UdoObjectType.poItemGroups, false);
                            }
                        }
                        SetBubbleEvent(false);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(formDatasourcetable);
                        Memory.ReleaseComObject(dBDataSources);
                        Memory.ReleaseComObject(dataSource);
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            else if (itemEvent.ItemUID == "idtTxtMtx")
            {
                if (itemEvent.ColUID == "clsCodCol" || itemEvent.ColUID == "clsNamCol")
                {
                    Form form = itemEvent.CurrentForm;
                    DataSource dataSource = form.DataSources;
                    DBDataSources dBDataSources = dataSource.DBDataSources;
                    DBDataSource formDatasourcetable = dBDataSources.Item("@DORBEFEN_IDT7");
                    try
                    {
                        // The text matrix reads U_TxtCode from @DORBEFEN_IDT7.
                        string itemTextCode = formDatasourcetable.GetValue("U_TxtCode", itemEvent.Row - 1).Trim();
                        if (!string.IsNullOrEmpty(itemTextCode))
                        {
                            string ItemTextTableCode = ItemUtils.ItemDetails.GetItemTextTableCode(string.Empty, itemTextCode);
                            if (!string.IsNullOrEmpty(ItemTextTableCode))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_39", ItemTextTableCode, UdoObjectType.poItemTexts, false);
                            }
                        }
                        SetBubbleEvent(false);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(formDatasourcetable);
                        Memory.ReleaseComObject(dBDataSources);
                        Memory.ReleaseComObject(dataSource);
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            else if (itemEvent.ItemUID == "idtPrpMtx")
            {
                // For the property code column, the line's U_PrpCode is passed through
                // GetPropertyCode, and the resulting code opens the property master data form.
                if (itemEvent.ColUID == "prpCodCol")
                {
                    try
                    {
                        Form form = itemEvent.CurrentForm;
                        IItemDetails itemDetails = UdoFactoryClass.CreateDocument(string.Empty, UdoObjectType.poItemDetails) as IItemDetails;
                        (itemDetails as UIUDOBean).LoadFromForm(form);
                        itemDetails.Properties.SetCurrentLine(itemEvent.Row - 1);

                        var PropertyCode = GetPropertyCode(itemDetails.Properties.U_PrpCode);
                        if (!string.IsNullOrEmpty(PropertyCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_33", PropertyCode, UdoObjectType.poPropertyCodes, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        // Cancelling sits in the finally block, so the default link action is
                        // suppressed even when loading or opening throws.
                        SetBubbleEvent(false);
                    }
                }
                else if (itemEvent.ColUID == "prpWrCCol")
                {
                    try
                    {
                        Form form = itemEvent.CurrentForm;
                        IItemDetails itemDetails = UdoFactoryClass.CreateDocument(string.Empty, UdoObjectType.poItemDetails) as IItemDetails;
                        (itemDetails as UIUDOBean).LoadFromForm(form);
                        itemDetails.Properties.SetCurrentLine(itemEvent.Row - 1);

                        // The word code column resolves U_WordCode through GetWordCode and opens
                        // its form through the overload that takes no object type.
                        var WordCode = GetWordCode(itemDetails.Properties.U_WordCode);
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
        }

        /// <summary>
        /// "Load" works as a counter of matrix loads to swallow. For example, "2" cancels this load
        /// and stores "1", the next load cancels and stores "0", and the one after that passes. If
        /// the value can't be converted, the exception is caught and the load goes ahead unchanged.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    SetBubbleEvent(false);
                }

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Before a choose-from-list opens, its conditions are replaced by the list built through
        /// SetCflConditions, so only codes computed from the form's current document can be chosen.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
            if (oCFLEvento.ChooseFromListUID == "DORBEFEN_DefCountryCode")
            {
                IItemDetails itemDetails = UdoFactoryClass.CreateDocument(string.Empty, UdoObjectType.poItemDetails) as IItemDetails;
                (itemDetails as UIUDOBean).LoadFromForm(form);
                // The fully qualified type is needed to call IsRowFilled on each origin line. Only
                // filled rows count, and each country code is kept once, even when several origins
                // share it.
                List<string> countryCodes = itemDetails.Origins.Where(q => ((ChildBeans)q as CylaLia.ProcessForce.API.Documents.ItemDetails.ItemDetailsOrigins).IsRowFilled()).Select(x => x.U_CountryCode).Distinct().ToList();
                if (countryCodes.Count == 0)
                {
                    // With no filled origins, this single literal code is added so that
                    // SetCflConditions is never given an empty list.
                    countryCodes.Add("-1.");
                }
                form.ChooseFromLists.Item("DORBEFEN_DefCountryCode").SetConditions(SetCflConditions(countryCodes));
            }
            if (oCFLEvento.ChooseFromListUID == "CFL_WordCode")
            {
                IItemDetails itemDetails = UdoFactoryClass.CreateDocument(string.Empty, UdoObjectType.poItemDetails) as IItemDetails;
                (itemDetails as UIUDOBean).LoadFromForm(form);
                // The CFL row is one-based and selects the property line whose word code is being
                // chosen. The choices are limited to the word codes of that line's resolved
                // property code.
                itemDetails.Properties.SetCurrentLine(itemEvent.Row - 1);
                string propertyCode = itemDetails.Properties.U_PrpCode;
                if (!string.IsNullOrEmpty(propertyCode))
                {
                    form.ChooseFromLists.Item("CFL_WordCode").SetConditions(SetCflConditions(GetPropertyWordCodes(GetPropertyCode(propertyCode))));
                }
                else
                {
                    // Without a property code on the line, the list is cancelled, so a word code
                    // can't be picked before its property.
                    SetBubbleEvent(false);
                }
            }
            // For the origin copy field, the standard list is replaced by the data selector form,
            // and the original choose-from-list is cancelled.
            if (oCFLEvento.ItemUID == "OgnCpyFEdt")
            {
                var items = itemEvent.CurrentForm.Items;
                var editTextItem = items.Item("OgnCpyFEdt");
                var oEditText = (EditText)editTextItem.Specific;
                try
                {
                    // The left join keeps item detail records that have no matching item, and
                    // those records show an empty name.
                    var query = @"select oidt.""U_ItemCode"", oitm.""ItemName"" from ""@DORBEFEN_OIDT"" oidt left join ""OITM"" oitm on oidt.""U_ItemCode"" = oitm.""ItemCode""";
                    // The data selector is set up through static properties, so each one is set
                    // again here before OpenForm uses them.
                    DataSelectorForm.AutoCallWhenOneResult = false;
                    DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsItemsList");
                    DataSelectorForm.DataTable = query;
                    DataSelectorForm.MultipleSelection = false;
                    DataSelectorForm.InfoMessage = string.Empty;
                    DataSelectorForm.FormUid = itemEvent.FormUID;
                    DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("DORBEFEN_ItemCode"), Translation.GetTranslatedMessage("DataSelectorRevisions_DataSelector_DescriptionColumn") };
                    DataSelectorForm.OpenForm("CFL_ItemCodeC", itemEvent, true);
                    SetBubbleEvent(false);
                }
                finally
                {
                    // The edit text, its item and the items collection are released in the finally
                    // block even if opening the selector throws.
                    Memory.ReleaseComObject(oEditText, editTextItem, items);
                }

            }
        }
    }
}
