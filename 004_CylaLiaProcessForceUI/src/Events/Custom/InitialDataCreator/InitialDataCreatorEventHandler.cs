/*
 * Handles button presses and choose-from-list picks on the "DORBEFEN_IDCF" form to create item
 * master data and one bill of materials record in bulk. Each before-press handler checks the
 * form's fields and cancels the press with SetBubbleEvent(false) and a status bar error when a
 * value is wrong. The after-press handler then does the work. For items, it loops over a numeric
 * range and builds each code as a prefix plus a zero-padded number in CreateItemCode. It adds each
 * item through the DI API, then adds an item-details UDO for it. For a bill of materials, it loads
 * the parent item, fills the ingredient, co-product, scrap and phantom lines from their own prefix
 * and range fields, and adds the UDO. A choose-from-list pick writes the chosen item code into the
 * "bomCodUds" user data source.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using SAPbouiCOM;
using System;
using System.Text;

namespace CylaLia.ProcessForce.UI.Events.Custom.InitialDataCreator
{
    [EnableEvent("DORBEFEN_IDCF")]
    internal partial class InitialDataCreatorEventHandler : ApplicationItemEvent
    {
        public InitialDataCreatorEventHandler() : base() { }

        /// <summary>
        /// Runs before the press is processed. Every failed check calls SetBubbleEvent(false) and
        /// returns, so the press does not go on to the creation code in OnItemPressedAfter. Checks
        /// run in order and stop at the first failure, so the user sees one error at a time.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The form is looked up by its UID. Its type is checked so the handler only acts on
            // its own form type.
            var form = application.Forms.Item(FormUID);
            if (form == null || form.TypeEx != "DORBEFEN_IDCF")
            {
                return;
            }
            // The item branch needs a non-empty prefix, a unit of measure of at most 20 characters
            // (or none), numeric From and To values with From not greater than To, and a resulting
            // code of at most 20 characters.
            if (itemEvent.ItemUID == "imdAddBtn")
            {
                //Item master settings
                string imdPrefix = (form.Items.Item("imdPfxBox").Specific as EditText).Value;
                // An empty prefix is rejected. The box id is appended to the translated message so
                // the user can tell which field failed.
                if (String.IsNullOrEmpty(imdPrefix))
                {
                    SetBubbleEvent(false);
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(new StringBuilder(Translation.GetTranslatedMessage("DORBEFEN_IDCF_InvalidValue")).Append(" [imdPfxBox]").ToString(), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    return;
                }
                string imdUom = (form.Items.Item("imdUomBox").Specific as EditText).Value;
                // The unit of measure is optional. Only a filled value longer than 20 characters
                // is rejected.
                if (!String.IsNullOrEmpty(imdUom) && imdUom.Length > 20)
                {
                    SetBubbleEvent(false);
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(new StringBuilder(Translation.GetTranslatedMessage("DORBEFEN_IDCF_ImdUomToBig")).Append(" [imdUomBox]").ToString(), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    return;
                }
                try
                {
                    // int.Parse throws on empty, non-numeric or out-of-range text. The catch below
                    // turns that into one invalid-value message naming both boxes.
                    int imdFrom = int.Parse((form.Items.Item("imdFrmBox").Specific as EditText).Value);
                    int imdTo = int.Parse((form.Items.Item("imdToBox").Specific as EditText).Value);
                    if (imdFrom > imdTo)
                    {
                        SetBubbleEvent(false);
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_IDCF_ToBiggerThanFrom"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        return;
                    }
                    // CreateItemCode pads every number to the digit count of imdTo, so this is the
                    // length of every generated code. For example, prefix "ITM" with To 500 gives
                    // 3 + 3 = 6 characters; a total above 20 is rejected.
                    if (imdPrefix.Length + imdTo.ToString().Length > 20)
                    {
                        SetBubbleEvent(false);
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_IDCF_ItemCodeIsToBig"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        return;
                    }

                }
                catch (Exception)
                {
                    SetBubbleEvent(false);
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(new StringBuilder(Translation.GetTranslatedMessage("DORBEFEN_IDCF_InvalidValue")).Append(" [imdFrmBox/imdToBox]").ToString(), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    return;
                }
            }
            // The BOM branch needs a parent item code that exists in item master data. Each child
            // group (ingredients, co-products, scrap, phantoms) is checked only when its prefix
            // box is filled.
            if (itemEvent.ItemUID == "bomAddBtn")
            {
                //Bill Of Materials settings
                string bomCode = (form.Items.Item("bomCodBox").Specific as EditText).Value;
                if (String.IsNullOrEmpty(bomCode))
                {
                    SetBubbleEvent(false);
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(new StringBuilder(Translation.GetTranslatedMessage("DORBEFEN_IDCF_BomInvalidValue")).Append(" [bomPfxBox]").ToString(), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    return;
                }
                // GetByKey on a fresh Items object returns false when no item has this code. The
                // message then appends the code itself rather than a box id.
                if (ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oItems).GetByKey(bomCode) == false)
                {
                    SetBubbleEvent(false);
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(new StringBuilder(Translation.GetTranslatedMessage("DORBEFEN_IDCF_ImdDoesNotExist")).Append(bomCode).ToString(), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    return;
                }
                string ingredientPrefix = (form.Items.Item("bomIPxBox").Specific as EditText).Value;
                // An empty prefix skips this group here. DefineChildsForBillOfMaterials skips it
                // the same way, so no lines are built for it.
                if (!String.IsNullOrEmpty(ingredientPrefix))
                {
                    string bomIFrmBoxValue = (form.Items.Item("bomIFrBox").Specific as EditText).Value;
                    string bomIToBoxValue = (form.Items.Item("bomIToBox").Specific as EditText).Value;
                    // On failure, ValidateNumberRangeValues has already cancelled the press and
                    // shown the message, so this only needs to return.
                    if (!ValidateNumberRangeValues(ingredientPrefix, bomIFrmBoxValue, bomIToBoxValue))
                    {
                        return;
                    }
                }
                string coproductPrefix = (form.Items.Item("bomCPxBox").Specific as EditText).Value;
                if (!String.IsNullOrEmpty(coproductPrefix))
                {
                    string bomCFrmBoxValue = (form.Items.Item("bomCFrBox").Specific as EditText).Value;
                    string bomCToBoxValue = (form.Items.Item("bomCToBox").Specific as EditText).Value;
                    if (!ValidateNumberRangeValues(coproductPrefix, bomCFrmBoxValue, bomCToBoxValue))
                    {
                        return;
                    }
                }
                string scrapPrefix = (form.Items.Item("bomSPxBox").Specific as EditText).Value;
                if (!String.IsNullOrEmpty(scrapPrefix))
                {
                    string bomSFrmBoxValue = (form.Items.Item("bomSFrBox").Specific as EditText).Value;
                    string bomSToBoxValue = (form.Items.Item("bomSToBox").Specific as EditText).Value;
                    if (!ValidateNumberRangeValues(scrapPrefix, bomSFrmBoxValue, bomSToBoxValue))
                    {
                        return;
                    }
                }
                string phantomPrefix = (form.Items.Item("bomPPxBox").Specific as EditText).Value;
                if (!String.IsNullOrEmpty(phantomPrefix))
                {
                    string bomPFrmBoxValue = (form.Items.Item("bomPFrBox").Specific as EditText).Value;
                    string bomPToBoxValue = (form.Items.Item("bomPToBox").Specific as EditText).Value;
                    // The result isn't tested here. On failure the helper has already cancelled
                    // the press, and since this is the last check, the return below ends the
                    // method either way.
                    ValidateNumberRangeValues(phantomPrefix, bomPFrmBoxValue, bomPToBoxValue);
                    return;
                }
            }
        }

        /// <summary>
        /// Runs after a press that was not cancelled and dispatches on the pressed item:
        /// "imdAddBtn" creates items, "bomAddBtn" creates the bill of materials, and "closeBtn"
        /// closes the form. The result labels are cleared first, then show the last created code,
        /// "OK!" or "Error!".
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = application.Forms.Item(FormUID);
            if (form == null || form.TypeEx != "DORBEFEN_IDCF")
            {
                return;
            }
            if (itemEvent.ItemUID == "imdAddBtn")
            {
                try
                {
                    (form.Items.Item("imdCrtLbl").Specific as StaticText).Caption = string.Empty;

                    // The prefix is used as typed. The before-press check has already rejected an
                    // empty one.
                    string itemPrefix = (form.Items.Item("imdPfxBox").Specific as EditText).Value;

                    // TryParse writes into these variables. The before-press check has already
                    // rejected input that int.Parse cannot read.
                    int imdFrom = -1;
                    int imdTo = -1;
                    int.TryParse((form.Items.Item("imdFrmBox").Specific as EditText).Value, out imdFrom);
                    int.TryParse((form.Items.Item("imdToBox").Specific as EditText).Value, out imdTo);

                    if (imdFrom != -1 && imdTo != -1)
                    {
                        // The range is inclusive. For example, From 1 and To 12 with prefix "A"
                        // creates 12 items, A01 through A12, because each number is padded to the
                        // two digits of 12.
                        for (int itemNo = imdFrom; itemNo < imdTo + 1; itemNo++)
                        {
                            // A new Items object is created on each pass. It is released right
                            // after Add, so no COM object is kept across iterations.
                            SAPbobsCOM.Items item = ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oItems);
                            string itemCode = CreateItemCode(itemPrefix, itemNo, imdTo.ToString().Length);
                            // The unit of measure is read again on every pass and given to each
                            // item unchanged.
                            string uom = (form.Items.Item("imdUomBox").Specific as EditText).Value;
                            item.ItemCode = itemCode;
                            item.ItemName = itemCode;
                            item.InventoryUOM = uom;
                            item.WhsInfo.SetCurrentLine(0);
                            item.WhsInfo.WarehouseCode = "01";
                            item.WhsInfo.Add();
                            item.DefaultWarehouse = "01";


                            // The phantom check box is read through the "imdPhmUds" user data
                            // source. "Y" makes every item in the range a non-inventory phantom
                            // with backflush issue.
                            if (form.DataSources.UserDataSources.Item("imdPhmUds").ValueEx == "Y")
                            {
                                item.IsPhantom = SAPbobsCOM.BoYesNoEnum.tYES;
                                item.InventoryItem = SAPbobsCOM.BoYesNoEnum.tNO;
                                item.IssueMethod = SAPbobsCOM.BoIssueMethod.im_Backflush;
                            }
                            else
                            {
                                item.IsPhantom = SAPbobsCOM.BoYesNoEnum.tNO;
                                item.InventoryItem = SAPbobsCOM.BoYesNoEnum.tYES;
                                // Non-phantom items alternate their issue method by number: even
                                // numbers get manual, odd numbers backflush. For example, 1..4
                                // gives backflush, manual, backflush, manual.
                                if (!IsOdd(itemNo))
                                {
                                    item.IssueMethod = SAPbobsCOM.BoIssueMethod.im_Manual;
                                }
                                else
                                {
                                    item.IssueMethod = SAPbobsCOM.BoIssueMethod.im_Backflush;
                                }
                            }
                            // Add returns 0 on success and a nonzero code on failure. The object
                            // is released before the result is checked, so the error text is read
                            // from the company afterwards.
                            int i = item.Add();
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                            if (i == 0)
                            {
                                // For every created item, an ItemDetails UDO is added with the
                                // item code as both its code and its remarks. The label then shows
                                // the latest created code as progress.
                                IItemDetails udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemDetails) as IItemDetails;
                                udo.U_ItemCode = itemCode;
                                udo.U_Remarks = itemCode;
                                udo.Add();
                                (form.Items.Item("imdCrtLbl").Specific as StaticText).Caption = itemCode;
                            }
                            else
                            {
                                // On failure, the last DI error number and message are read from
                                // the company and shown with the translated text. The label is set
                                // to "Error!" and the loop stops; items created earlier in the
                                // range remain.
                                int err = 0;
                                string errstr = string.Empty;
                                ConnectionHolder.Company.GetLastError(out err, out errstr);
                                StringBuilder errordesc = new StringBuilder(" [Error: ");
                                errordesc.Append(err);
                                errordesc.Append(", Message: ");
                                errordesc.Append(errstr);
                                errordesc.Append("]");
                                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(new StringBuilder(Translation.GetTranslatedMessage("DORBEFEN_IDCF_ImdError")).Append(errordesc.ToString()).ToString(), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                                (form.Items.Item("imdCrtLbl").Specific as StaticText).Caption = "Error!";
                                return;
                            }
                        }
                        (form.Items.Item("imdCrtLbl").Specific as StaticText).Caption = "OK!";
                    }

                }
                catch (Exception error)
                {
                    // Any exception from the calls above is reported in the status bar with its
                    // message. The label keeps whatever it last showed.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(new StringBuilder(Translation.GetTranslatedMessage("DORBEFEN_IDCF_ImdError")).Append(" [").Append(error.Message + "]").ToString(), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
            }
            // Builds one bill of materials UDO for the parent item chosen in "bomCodBox". The
            // before-press check has confirmed that the parent item exists.
            if (itemEvent.ItemUID == "bomAddBtn")
            {
                try
                {
                    (form.Items.Item("bomCrtLbl").Specific as StaticText).Caption = string.Empty;

                    string bomItemCode = (form.Items.Item("bomCodBox").Specific as EditText).Value;
                    // The parent item is loaded so that its name, inventory unit and warehouse
                    // code can be copied into the UDO header. Revision, occurrence code and
                    // currency are left empty, and quantity and factor are both 1.
                    SAPbobsCOM.Items item = ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oItems);
                    item.GetByKey(bomItemCode);
                    IBillOfMaterial udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.BillOfMaterial) as IBillOfMaterial;
                    udo.U_ItemCode = bomItemCode;
                    udo.U_Description = item.ItemName;
                    udo.U_InventoryUoM = item.InventoryUOM;
                    udo.U_WhsCode = item.WhsInfo.WarehouseCode;
                    udo.U_Revision = String.Empty;
                    udo.U_OccrCode = String.Empty;
                    udo.U_Currency = String.Empty;
                    udo.U_Quantity = 1;
                    udo.U_Factor = 1;

                    // The four child groups are filled in a fixed order: ingredients, co-products,
                    // scrap, phantoms. Each call gets the group's own prefix, From and To boxes
                    // and returns the same UDO it was given.
                    int childType = (int)BillOfMaterialChildType.Ingredients;
                    string ingredientPrefix = (form.Items.Item("bomIPxBox").Specific as EditText).Value;
                    string ingredientPrefixFromBox = (form.Items.Item("bomIFrBox").Specific as EditText).Value;
                    udo = DefineChildsForBillOfMaterials(udo, (BillOfMaterialChildType)childType, ingredientPrefix, ingredientPrefixFromBox, (form.Items.Item("bomIToBox").Specific as EditText).Value);

                    childType = (int)BillOfMaterialChildType.CoProducts;
                    string coproductPrefix = (form.Items.Item("bomCPxBox").Specific as EditText).Value;
                    string coproductFromValue = (form.Items.Item("bomCFrBox").Specific as EditText).Value;
                    udo = DefineChildsForBillOfMaterials(udo, (BillOfMaterialChildType)childType, coproductPrefix, coproductFromValue, (form.Items.Item("bomCToBox").Specific as EditText).Value);

                    childType = (int)BillOfMaterialChildType.Scrap;
                    string scrapPrefix = (form.Items.Item("bomSPxBox").Specific as EditText).Value;
                    string scrapFromValue = (form.Items.Item("bomSFrBox").Specific as EditText).Value;
                    udo = DefineChildsForBillOfMaterials(udo, (BillOfMaterialChildType)childType, scrapPrefix, scrapFromValue, (form.Items.Item("bomSToBox").Specific as EditText).Value);

                    childType = (int)BillOfMaterialChildType.Phantoms;
                    string phantomPrefix = (form.Items.Item("bomPPxBox").Specific as EditText).Value;
                    string phantomFromValue = (form.Items.Item("bomPFrBox").Specific as EditText).Value;
                    udo = DefineChildsForBillOfMaterials(udo, (BillOfMaterialChildType)childType, phantomPrefix, phantomFromValue, (form.Items.Item("bomPToBox").Specific as EditText).Value);
                    // The UDO is added only after all four groups have been filled. An exception
                    // anywhere goes to the catch, which shows the error and sets the label to
                    // "Error!".
                    udo.Add();
                    (form.Items.Item("bomCrtLbl").Specific as StaticText).Caption = "OK!";
                }
                catch (Exception error)
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(new StringBuilder(Translation.GetTranslatedMessage("DORBEFEN_IDCF_BomError")).Append(" [").Append(error.Message + "]").ToString(), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    (form.Items.Item("bomCrtLbl").Specific as StaticText).Caption = "Error!";
                }
            }
            // The close button closes the form after the press has been processed.
            if (itemEvent.ItemUID == "closeBtn")
            {
                form.Close();
            }
        }

        /// <summary>
        /// Copies the item chosen in a choose-from-list into the "bomCodUds" user data source, but
        /// only for this form type.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (form.TypeEx == "DORBEFEN_IDCF")
            {
                ChooseFromListEvent choosenItemCode = itemEvent.CFL_Event;
                // SelectedObjects is null when nothing was chosen, so there is no row to read.
                if (choosenItemCode.SelectedObjects == null)
                {
                    return;
                }
                // Only the "ItemCode" column of the first selected row (index 0) is used, even if
                // several rows were picked.
                var selectedObject = choosenItemCode.SelectedObjects.GetValue("ItemCode", 0);
                string value = selectedObject.ToString();

                // An empty code leaves the data source as it was.
                if (!String.IsNullOrEmpty(value))
                {
                    form.DataSources.UserDataSources.Item("bomCodUds").ValueEx = value;
                }
            }
        }

        /// <summary>
        /// This filter limits the handler to events whose form type is "DORBEFEN_IDCF".
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("DORBEFEN_IDCF");
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }

        #region Functions

        /// <summary>
        /// Creates SAP item code
        /// </summary>
        /// <param name="itemPrefix">item code prefix</param>
        /// <param name="itemNo">consecutive item number</param>
        /// <param name="imdToLength">value form box to check how long item code sufix have to be</param>
        /// <returns>complete item code</returns>
        private string CreateItemCode(string itemPrefix, int itemNo, int imdToLength)
        {
            // The number of zeros to insert is the digit count of the range end minus the digit
            // count of this number. For example, prefix "RM", itemNo 7 and range end 150 (length
            // 3) give 2 zeros and "RM007". If itemNo has as many digits or more, the count is zero
            // or negative and no zeros are added.
            int iterations = imdToLength - itemNo.ToString().Length;
            StringBuilder itemCodeBuilder = new StringBuilder(itemPrefix);
            for (int i = 0; i < iterations; i++)
            {
                itemCodeBuilder.Append(0);
            }
            itemCodeBuilder.Append(itemNo);
            return itemCodeBuilder.ToString();
        }

        /// <summary>
        /// Creates required childs for particular BOM udo
        /// </summary>
        /// <param name="bomUdo">BOM udo where childs will be defined</param>
        /// <param name="childType">type of child which will be defined</param>
        /// <param name="childPrefix">child prefix</param>
        /// <param name="fromValue">child prefix range starting value</param>
        /// <param name="toValue">child prefix range end value</param>
        /// <returns>BOM udo</returns>
        private IBillOfMaterial DefineChildsForBillOfMaterials(IBillOfMaterial bomUdo, BillOfMaterialChildType childType, string childPrefix, string fromValue, string toValue)
        {
            // With an empty prefix the UDO is returned unchanged, so an unused group adds no
            // lines.
            if (!String.IsNullOrEmpty(childPrefix))
            {

                // The active form is used only to show each child code in the "bomCrtLbl" label.
                // This relies on the form that raised the press still being the active one.
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                int fromNumberValue = -1;
                int toNumberValue = -1;

                // When the prefix is filled, the before-press check has already parsed both values
                // and confirmed that From is not greater than To.
                int.TryParse(fromValue, out fromNumberValue);
                int.TryParse(toValue, out toNumberValue);

                // lineCounter is the row index in this group's collection and starts at 0 for each
                // group. childSequence runs 10, 20, 30 and so on; for example, the third child
                // gets row 2 and sequence 30.
                int lineCounter = 0;
                int childSequence = 10;
                for (int itemNo = fromNumberValue; itemNo < toNumberValue + 1; itemNo++)
                {

                    // The code is built the same way as in IsItemMasterDataExist. The before-press
                    // check has therefore already confirmed that every looked-up code exists.
                    string itemCode = CreateItemCode(childPrefix, itemNo, toNumberValue.ToString().Length);
                    var item = ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oItems);
                    item.GetByKey(itemCode);

                    // Ingredients, co-products and scrap are filled the same way. Ingredients take
                    // the item's DefaultWarehouse, while co-products and scrap take
                    // WhsInfo.WarehouseCode.
                    if (childType == BillOfMaterialChildType.Ingredients)
                    {
                        // A row is added, then row lineCounter is selected so the following field
                        // assignments go to it.
                        bomUdo.Items.Add();
                        bomUdo.Items.SetCurrentLine(lineCounter);
                        bomUdo.Items.U_ItemCode = item.ItemCode;
                        bomUdo.Items.U_Description = item.ItemName;
                        bomUdo.Items.U_InventoryUoM = item.InventoryUOM;
                        bomUdo.Items.U_WhsCode = item.DefaultWarehouse;
                        bomUdo.Items.U_Sequence = childSequence;
                        bomUdo.Items.U_Formula = "=1";

                        // Backflush maps to "B" and manual to "M". Any other issue method leaves
                        // U_IssueType unset.
                        if ((int)item.IssueMethod == (int)SAPbobsCOM.BoIssueMethod.im_Backflush)
                        {
                            bomUdo.Items.U_IssueType = "B";
                        }
                        else if (item.IssueMethod == SAPbobsCOM.BoIssueMethod.im_Manual)
                        {
                            bomUdo.Items.U_IssueType = "M";
                        }
                    }
                    else if (childType == BillOfMaterialChildType.CoProducts)
                    {
                        bomUdo.CoProducts.Add();
                        bomUdo.CoProducts.SetCurrentLine(lineCounter);
                        bomUdo.CoProducts.U_ItemCode = item.ItemCode;
                        bomUdo.CoProducts.U_Description = item.ItemName;
                        bomUdo.CoProducts.U_InventoryUoM = item.InventoryUOM;
                        bomUdo.CoProducts.U_WhsCode = item.WhsInfo.WarehouseCode;
                        bomUdo.CoProducts.U_Sequence = childSequence;
                        bomUdo.CoProducts.U_Formula = "=1";

                        if ((int)item.IssueMethod == (int)SAPbobsCOM.BoIssueMethod.im_Backflush)
                        {
                            bomUdo.CoProducts.U_IssueType = "B";
                        }
                        else if (item.IssueMethod == SAPbobsCOM.BoIssueMethod.im_Manual)
                        {
                            bomUdo.CoProducts.U_IssueType = "M";
                        }
                    }
                    else if (childType == BillOfMaterialChildType.Scrap)
                    {
                        bomUdo.Scraps.Add();
                        bomUdo.Scraps.SetCurrentLine(lineCounter);
                        bomUdo.Scraps.U_ItemCode = item.ItemCode;
                        bomUdo.Scraps.U_Description = item.ItemName;
                        bomUdo.Scraps.U_InventoryUoM = item.InventoryUOM;
                        bomUdo.Scraps.U_WhsCode = item.WhsInfo.WarehouseCode;
                        bomUdo.Scraps.U_Sequence = childSequence;
                        bomUdo.Scraps.U_Formula = "=1";

                        if ((int)item.IssueMethod == (int)SAPbobsCOM.BoIssueMethod.im_Backflush)
                        {
                            bomUdo.Scraps.U_IssueType = "B";
                        }
                        else if (item.IssueMethod == SAPbobsCOM.BoIssueMethod.im_Manual)
                        {
                            bomUdo.Scraps.U_IssueType = "M";
                        }
                    }
                    else if (childType == BillOfMaterialChildType.Phantoms)
                    {
                        // Phantom rows carry only the item code, description and sequence; no
                        // unit, warehouse, formula or issue type is set.
                        bomUdo.Phantoms.Add();
                        bomUdo.Phantoms.SetCurrentLine(lineCounter);
                        bomUdo.Phantoms.U_ItemCode = item.ItemCode;
                        bomUdo.Phantoms.U_Description = item.ItemName;
                        bomUdo.Phantoms.U_Sequence = childSequence;
                    }
                    // Update is called on the UDO after each child row is filled.
                    bomUdo.Update();

                    lineCounter++;
                    childSequence += 10;

                    (form.Items.Item("bomCrtLbl").Specific as StaticText).Caption = item.ItemCode;
                }
            }

            // The same instance that was passed in is returned, now holding the added rows.
            return bomUdo;
        }

        /// <summary>
        /// Checks if item exits in master data
        /// </summary>
        /// <param name="imdPrefix">item code prefix</param>
        /// <param name="imdFrom">first consecutive item number</param>
        /// <param name="imdTo">last consecutive item number, its length defines how long item code sufix have to be</param>
        /// <returns>true - item exist, false - item does not exist</returns>
        private bool IsItemMasterDataExist(string imdPrefix, int imdFrom, int imdTo)
        {
            // One Items object is reused for every lookup. The loop stops at the first missing
            // code and returns false. A range where From is greater than To never enters the loop
            // and returns true, but the caller rejects that case first.
            bool exist = true;
            var item = ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oItems);

            for (int itemNo = imdFrom; itemNo < imdTo + 1; itemNo++)
            {
                // Codes are padded exactly as CreateItemCode pads them for creation. For example,
                // prefix "SC" with range 1..3 checks SC1, SC2 and SC3 with no padding.
                string itemCode = CreateItemCode(imdPrefix, itemNo, imdTo.ToString().Length);

                if (!item.GetByKey(itemCode))
                {
                    exist = false;
                    break;
                }
            }
            return exist;
        }

        /// <summary>
        /// Checks if the number is dived by 2 with remainder
        /// </summary>
        /// <param name="number">value which is checked</param>
        /// <returns>odd/even</returns>
        private bool IsOdd(int number)
        {
            // The remainder is 1 only for positive odd numbers. In C#, -3 % 2 is -1, so negative
            // odd numbers give false and are treated as even.
            return number % 2 == 1 ? true : false;
        }

        /// <summary>
        /// Checks if values from value boxes are correct
        /// </summary>
        /// <param name="childPrefix">item code prefix</param>
        /// <param name="childFrom">value from that defines item code prefix lenght and from which value its consecutive number is defined</param>
        /// <param name="childTo">value to which defines item code prefix lenght and to which value its consecutive number is defined</param>
        /// <returns>when it is correct validation returns true, when is not (which requires preventing bubble event) it returns false</returns>
        private bool ValidateNumberRangeValues(string childPrefix, string childFrom, string childTo)
        {
            // Checks run in this order: both values parse, From is not greater than To, and every
            // code in the range exists. On any failure the method cancels the press and shows a
            // status bar message itself, so callers only need to stop.
            try
            {
                // A parse failure on either value jumps to the catch and produces the
                // "DORBEFEN_IDCF_BomInvalidValue" message.
                int bomFromIngredient = int.Parse(childFrom);
                int bomToIngredient = int.Parse(childTo);
                if (bomFromIngredient > bomToIngredient)
                {
                    SetBubbleEvent(false);
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(new StringBuilder(Translation.GetTranslatedMessage("DORBEFEN_IDCF_BomToBiggerThanFrom")).Append(" [bom*FrBox/bom*ToBox]").ToString(), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    return false;
                }

                // This check runs only after the range order is known to be valid, so
                // IsItemMasterDataExist always gets From less than or equal to To here.
                if (!IsItemMasterDataExist(childPrefix, bomFromIngredient, bomToIngredient))
                {
                    SetBubbleEvent(false);
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(new StringBuilder(Translation.GetTranslatedMessage("DORBEFEN_IDCF_ImdDoesNotExist")).Append(" [bom*PxBox/bom*FrBox/bom*ToBom]").ToString(), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    return false;
                }
            }
            catch (Exception)
            {
                SetBubbleEvent(false);
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(new StringBuilder(Translation.GetTranslatedMessage("DORBEFEN_IDCF_BomInvalidValue")).Append(" [bom*FrBox/bom*ToBox]").ToString(), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                return false;
            }
            // Reached only when both values parsed, the range is in order and all codes exist.
            return true;
        }
        #endregion
    }
}
