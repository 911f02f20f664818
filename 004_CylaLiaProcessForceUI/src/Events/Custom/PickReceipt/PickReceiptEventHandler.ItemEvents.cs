/*
 * Handles the UI events of the pick receipt form, where required-item lines are picked and
 * receipted. Nearly every handler follows the same steps. It creates an IPickReceipt bean, fills
 * it with LoadFromForm, changes lines through SetCurrentLine (0-based, so matrix Row minus 1), and
 * writes it back with LoadToForm, usually while the form is frozen. The static SubstituteRowNo map
 * carries the row being substituted from OnChooseFromListBefore to OnDataSelectionAfter, keyed by
 * form UID. The user data sources AssgForm, CpyFrmTp and Load carry state between handlers. The
 * Copy From combo, the choose-from-lists and the data selectors feed the CreatePickReceipt action,
 * and OnClickBefore can add or update the document itself when auto receipt is configured.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Messages;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Actions.CreatePickReceiptForProductionReceipt;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Materials;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.API.Documents.SelectDistributionRule;
using CylaLia.ProcessForce.API.Generators;
using static CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.ProcessForce.API.Resources.ItemDetails;
using CylaLia.ProcessForce.API.Resources.System;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations;
using CylaLia.ProcessForce.UI.Tools;
using DlhSoft.ProjectData;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Tools;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    using Connection = CylaLia.Core.Connection;
    using Factory = CylaLia.ProcessForce.API.Core.Factory;
    using ItemUtils = CylaLia.Core.DI.Tools.ItemUtils;
    using SqlQueryManager = CylaLia.ProcessForce.API.Tools.SqlQueryManager;
    using SerialNumberGenerator = CylaLia.ProcessForce.API.Generators.SerialNumberGenerator.SerialNumberGenerator;

    internal partial class PickReceiptEventHandler : ApplicationItemEvent
    {
        #region ctor

        /// <summary>
        /// Sets up SubstituteRowNo. Because the map is static, one map serves every open pick
        /// receipt form this class handles, and entries are told apart only by form UID.
        /// </summary>
        static PickReceiptEventHandler()
        {
            SubstituteRowNo = new Dictionary<string, int>(1);
        }

        /// <summary>
        /// Builds the per-instance resize and validation state. ItemsToValidate starts empty, and
        /// OnValidateAfter only does its full reload for item UIDs placed in that list.
        /// </summary>
        public PickReceiptEventHandler()
            : base()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();

            // Must run before any resize event, because OnFormResizeAfter calls formresizer.Resize
            // without checking it for null.
            InitializeFormResizeInfo();

            // OnFormResizeAfter checks this helper's DisableEventAfterResize flag first and passes
            // every resize through it before the form layout is applied.
            formRestoreAdjHelper = new ProcessForce.Tools.FormRestoreAdjustHelper();
        }

        public void InitializeFormResizeInfo()
        {
            // The layout is read from this form XML path. A rename or move of the file would break
            // resizing at run time, not at compile time.
            formresizer = new FormResizeInfo(@"UI/Forms/Custom/PickReceipt/DORBEFEN_PickReceiptForm.xml");
        }

        #endregion ctor

        /// <summary>
        /// Rebuilds the picked-item lines of one required-item line after its picked quantity cell
        /// changes. It first deletes that line's picked lines that are not yet receipted. It then
        /// regenerates lines by the item's manage type: one batch line carrying the whole quantity,
        /// or one line per serial number. Last it sets the default and derived bin allocations and
        /// the receipt price. Any failure is rethrown as OperationFailedException, and the form is
        /// always unfrozen.
        /// </summary>
        private void GeneratePickedItems(PItemEvent itemEvent)
        {
            // Runs only when the picked quantity column (rqIPiQCol) of the required-items matrix
            // (preRqIMtx) really changed. Focus moving through the cell without an edit does
            // nothing here.
            if (itemEvent.ItemChanged && itemEvent.ItemUID == "preRqIMtx" && itemEvent.ColUID == "rqIPiQCol")
            {
                var form = itemEvent.CurrentForm;
                form.Freeze(true);
                try
                {
                    var pickReceipt = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PickReceipt) as IPickReceipt;
                    pickReceipt.LoadFromForm(form, true);
                    pickReceipt.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                    // The manage type chooses the branch. B and S get their picked lines
                    // regenerated, and N only has its quantity re-set. Any other value skips all
                    // three branches and the generation below, but the bin allocations are still
                    // refreshed.
                    string itemType = ItemUtils.GetItemManageType(string.Empty, pickReceipt.RequiredItems.U_ItemCode);
                    if (itemType == "B")
                    {
                        // Picked lines point back to their required line through U_ReqItmLn. This
                        // collects the U_LineNum values of every picked line that belongs to the
                        // current required line.
                        List<int> rels =
                            (from rel in pickReceipt.PickedItems where rel.U_ReqItmLn == pickReceipt.RequiredItems.U_LineNum select rel.U_LineNum)
                            .ToList();
                        // Walks backwards so each DelRowAtPos only shifts rows that were already
                        // visited. Deleting index 3 and then index 1 of four rows leaves indexes 0
                        // and 2 valid throughout.
                        for (int i = pickReceipt.PickedItems.Count - 1; i >= 0; i--)
                        {
                            pickReceipt.PickedItems.SetCurrentLine(i);
                            // Only lines whose U_Receipted is N are removed. Lines already
                            // receipted stay, and the new batch line is added next to them.
                            if (rels.Contains(pickReceipt.PickedItems.U_LineNum) &&
                                pickReceipt.PickedItems.U_Receipted == "N"
                                )
                            {
                                pickReceipt.PickedItems.DelRowAtPos(i);
                            }
                        }
                    }
                    else if (itemType == "S")
                    {
                        // Serial lines are deleted by index in descending order for the same
                        // reason as the batch loop. Here every status other than Y is removed,
                        // while the batch branch removes only N.
                        pickReceipt.PickedItems
                            .Select((px, i) => new { px, i })
                            .Where(t => t.px.U_ReqItmLn == pickReceipt.RequiredItems.U_LineNum && t.px.U_Receipted != "Y")
                            .OrderByDescending(t => t.i)
                            .Select(t => t.i)
                            .ToList().ForEach(p => pickReceipt.PickedItems.DelRowAtPos(p));
                    }
                    else if (itemType == "N")
                    {
                        // Non-managed items have no picked lines to rebuild. The quantity is set
                        // to zero and then back to the saved value, so the line's setter runs once
                        // for the change to 0 and once for the change back.
                        double pickedQty = pickReceipt.RequiredItems.U_PickedQty;
                        pickReceipt.RequiredItems.U_PickedQty = 0;
                        pickReceipt.RequiredItems.U_PickedQty = pickedQty;
                    }

                    // A zero or negative picked quantity stops here. The deletions above stand, no
                    // default bin allocation is created, and the line is left with no open picked
                    // lines.
                    if (pickReceipt.RequiredItems.U_PickedQty > 0)
                    {
                        if (itemType == "B")
                        {
                            // Looks up the DocNum of the production order whose DocEntry is the
                            // line's U_BaseEntry. The batch generator receives it as a string
                            // together with this receipt's DocNum.
                            var productionOrderId = QueryManager.ExecuteSimpleQuery<int>(string.Empty, "@DORBEFEN_OMOR", "DocNum", "DocEntry", pickReceipt.RequiredItems.U_BaseEntry).ToString();
                            var batchDetail = BatchNumberGenerator.GenerateBatch(string.Empty, pickReceipt.RequiredItems.U_ItemCode, pickReceipt.RequiredItems.U_Classification, pickReceipt.RequiredItems.U_RevisionCode, String.Empty, false, productionOrderId, pickReceipt.DocNum.ToString());

                            // When the line's base reference is HR and the config flag
                            // U_BatchCreate is Y, the generated batch number is replaced with the
                            // order's own U_DistNumber.
                            if (pickReceipt.RequiredItems.U_BaseRef == "HR" &&
                                QueryManager.ExecuteSimpleQuery<string>(String.Empty, "@DORBEFEN_CONFIG", "U_BatchCreate") == "Y"
                                )
                            {
                                batchDetail.DistNumber = QueryManager.ExecuteSimpleQuery<string>(String.Empty, "@DORBEFEN_OMOR", "U_DistNumber", "DocEntry", pickReceipt.RequiredItems.U_BaseEntry);

                                // An empty order batch number only raises a warning. Processing
                                // goes on, and the picked line is written with the empty number.
                                if (string.IsNullOrEmpty(batchDetail.DistNumber))
                                {
                                    Connection.ConnectionHolder.Application.StatusBar.SetSystemMessage(Translation.GetTranslatedMessage("DORBEFEN_BatchNumerIsNullAndOptionIsChecked"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
                                }
                            }

                            // Moves to the last picked line. If it is still blank it is reused,
                            // and if it holds data a new row is added, so the batch data never
                            // overwrites an existing line.
                            pickReceipt.PickedItems.SetCurrentLine(pickReceipt.PickedItems.Count - 1);
                            if ((((ChildBeans)pickReceipt.PickedItems as PickReceiptPickedItems)).IsRowFilled())
                            {
                                pickReceipt.PickedItems.Add();
                            }

                            pickReceipt.PickedItems.U_BnDistNumber = batchDetail.DistNumber;
                            pickReceipt.PickedItems.U_SupNumber = batchDetail.SuppNumber;
                            pickReceipt.PickedItems.U_BnQCStatus = batchDetail.QCStatus;
                            pickReceipt.PickedItems.U_BnStatus = batchDetail.Status;
                            pickReceipt.PickedItems.U_BnExpDate = batchDetail.ExpiryDate;
                            pickReceipt.PickedItems.U_BnExpTime = batchDetail.ExpiryDate;
                            pickReceipt.PickedItems.U_BnConsDate = batchDetail.ConsumeDate;
                            pickReceipt.PickedItems.U_BnInspDate = batchDetail.InspectionDate;
                            pickReceipt.PickedItems.U_BnLInspDate = batchDetail.LastInspectionDate;
                            pickReceipt.PickedItems.U_BnNInspDate = batchDetail.NextInspectionDate;
                            pickReceipt.PickedItems.U_BnWConsDate = batchDetail.WarningConsumeDate;
                            pickReceipt.PickedItems.U_BnWExpDate = batchDetail.WarningExpiryDate;
                            pickReceipt.PickedItems.U_Origin = batchDetail.Origin;
                            pickReceipt.PickedItems.U_BestBefDate = batchDetail.BestBeforeDate;
                            pickReceipt.PickedItems.U_ItemCode = pickReceipt.RequiredItems.U_ItemCode;
                            // A batch item gets one picked line for the full picked quantity. A
                            // picked quantity of 12 gives a single line of 12 with the generated
                            // batch.
                            pickReceipt.PickedItems.U_Quantity = pickReceipt.RequiredItems.U_PickedQty;
                            pickReceipt.PickedItems.U_Receipted = "N";
                            pickReceipt.PickedItems.U_ReqItmLn = pickReceipt.RequiredItems.U_LineNum;
                            pickReceipt.PickedItems.Add();
                        }
                        else if (itemType == "S")
                        {
                            // Serial numbers are counted in whole units. The cast drops any
                            // fraction, so 3.7 becomes 3, and the truncated value is written back
                            // to the required line.
                            int quantity = (int)pickReceipt.RequiredItems.U_PickedQty;
                            pickReceipt.RequiredItems.U_PickedQty = quantity;
                            pickReceipt.PickedItems.SetCurrentLine(pickReceipt.PickedItems.Count - 1);

                            if (quantity > 0)
                            {
                                int lastId;
                                int lastLotId;
                                int lastIntId;

                                // Asks the generator for exactly quantity serial numbers. The out
                                // values lastId, lastLotId and lastIntId are not used afterwards
                                // in this method.
                                foreach (var sinfo in SerialNumberGenerator.GenerateSerials(String.Empty, pickReceipt.RequiredItems.U_ItemCode, pickReceipt.RequiredItems.U_Classification, quantity, out lastId, out lastLotId, out lastIntId))
                                {
                                    // Inside the loop the same blank-row reuse applies. The first
                                    // serial may land in an empty trailing row, and each later one
                                    // adds a row because the previous one is now filled.
                                    if ((((ChildBeans)pickReceipt.PickedItems as PickReceiptPickedItems)).IsRowFilled())
                                    {
                                        pickReceipt.PickedItems.Add();
                                    }

                                    pickReceipt.PickedItems.U_ItemCode = pickReceipt.RequiredItems.U_ItemCode;
                                    // Each serial line carries quantity 1, so a picked quantity of
                                    // 3 yields three picked lines, each with its own serial, lot
                                    // and manufacturer numbers.
                                    pickReceipt.PickedItems.U_Quantity = 1;
                                    pickReceipt.PickedItems.U_SnLotNumber = sinfo.LotNumber;
                                    pickReceipt.PickedItems.U_SnMnfNumber = sinfo.ManufacturingSerialNumber;
                                    pickReceipt.PickedItems.U_SnDistNumber = sinfo.SerialNumber;
                                    pickReceipt.PickedItems.U_ReqItmLn = pickReceipt.RequiredItems.U_LineNum;
                                }
                            }
                        }

                        // The default bin allocation is created only after lines were generated
                        // for a positive picked quantity.
                        pickReceipt.RequiredItems.CreateDefaultBinAllocation();
                    }

                    (pickReceipt.RequiredItems as PickReceiptRequiredItems).SetBinAllocations();
                    (pickReceipt.RequiredItems as PickReceiptRequiredItems).UpdateReciptPrice();

                    // Writes the whole rebuilt bean back to the matrix. The finally block below
                    // unfreezes the form whether this succeeds or not.
                    pickReceipt.LoadToForm(form);
                }
                catch (Exception ex)
                {
                    // Every exception becomes OperationFailedException with the same message and
                    // the original kept as the inner exception. OnClickBefore checks that inner
                    // exception for serial and batch mismatches.
                    throw new API.Assigners.Base.OperationFailedException(ex.Message, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Keeps a dialog opened from this form in front. AssgForm holds that dialog's UID, as set
        /// when the bin allocation form opens. When the pick receipt form is activated, the dialog
        /// is selected instead and the activation stops bubbling.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var chosenFormUid = form.DataSources.UserDataSources.Item("AssgForm").Value;
            if (!string.IsNullOrEmpty(chosenFormUid))
            {
                try
                {
                    // Forms.Item throws if the dialog is no longer open. The catch below then
                    // clears AssgForm, so later activations pass through normally.
                    form = Connection.ConnectionHolder.Application.Forms.Item(chosenFormUid);
                    form.Select();
                    SetBubbleEvent(false);
                }
                catch
                {
                    try
                    {
                        // Clearing is itself guarded, because the data source may be missing on
                        // the form. A failure here is ignored.
                        form.DataSources.UserDataSources.Item("AssgForm").Value = String.Empty;
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Before a link is followed, picks its target by the base document type cell (rqIBDTCol).
        /// Type 999000001 opens the manufacturing order form directly and stops the default link.
        /// Type 22 retargets the column's linked button to purchase orders and lets the default
        /// link open it. The old LinkedObject is saved first, and OnMatrixLinkPressedAfter sets the
        /// button back to lf_None.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "preRqIMtx" && itemEvent.ColUID == "rqIBDECol")
            {
                Matrix matrix = (Matrix)form.Items.Item(itemEvent.ItemUID).Specific;
                Column column = matrix.Columns.Item(itemEvent.ColUID);

                LinkedButton lb = (LinkedButton)column.ExtendedObject;
                baseEntryOldLinkedObjectTypeValue = lb.LinkedObject;

                string eatype = matrix.GetCellSpecific("rqIBDTCol", itemEvent.Row).Value;
                string ea = matrix.GetCellSpecific("rqIBDECol", itemEvent.Row).Value;
                if (eatype == "999000001")
                {
                    FormOpener.OpenDocumentForm("DORBEFEN_6", ea, API.Core.ObjectTypes.ManufacturingOrder);
                    SetBubbleEvent(false);
                }
                else if (eatype == "22")
                {
                    lb.LinkedObject = BoLinkedObject.lf_PurchaseOrder;
                }
            }

            // A second dispatch on the same matrix by column, each branch opening a related master
            // record. It also runs for the base entry column handled above, where no branch below
            // matches.
            if (itemEvent.ItemUID == "preRqIMtx")
            {
                string colUid = itemEvent.ColUID;
                int row = itemEvent.Row;
                var pickReceipt = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PickReceipt) as IPickReceipt;
                pickReceipt.LoadFromForm(form);
                if (colUid.Equals("rqIItCCol"))
                {
                    // The pre-decrement turns the 1-based matrix row into the 0-based bean line,
                    // and row keeps the decremented value.
                    pickReceipt.RequiredItems.SetCurrentLine(--row);
                    string itemCode = pickReceipt.RequiredItems.U_ItemCode;
                    string revisionCode = pickReceipt.RequiredItems.U_RevisionCode;
                    // Only items that have a bill of materials get the BOM form, opened at the
                    // line's revision. Otherwise the event bubbles and the standard item link
                    // runs.
                    if (IsItemBillOfMaterials(itemCode))
                    {
                        FormOpener.OpenBillOfMaterials(itemCode, revisionCode);
                        SetBubbleEvent(false);
                        return;
                    }
                }

                else if (itemEvent.ColUID == "oprCdCol")
                {
                    // The bean is reloaded here with the extra LoadFromForm flag before U_OprCode
                    // is read. The default link is cancelled even when the line has no operation
                    // code, so nothing opens then.
                    pickReceipt = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PickReceipt) as IPickReceipt;
                    pickReceipt.LoadFromForm(form, true);
                    pickReceipt.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(pickReceipt.RequiredItems.U_OprCode))
                    {
                        string operationCode = API.Tools.ItemUtils.Technology.GetOperationCode(string.Empty, pickReceipt.RequiredItems.U_OprCode);
                        FormOpener.OpenMasterDataForm("DORBEFEN_14", operationCode, API.Core.ObjectTypes.Operation, false);
                    }
                    SetBubbleEvent(false);
                    return;
                }
                else if (colUid.Equals("reIItCCol"))
                {
                    // Picked-item rows come straight from the @DORBEFEN_PRE1 data source at Row-1
                    // rather than from the bean.
                    string itemCode = form.DataSources.DBDataSources.Item("@DORBEFEN_PRE1").GetValue("U_ItemCode", itemEvent.Row - 1).Trim();
                    // Resolves the item details record by item code. When none exists nothing
                    // opens, but the default link is still cancelled.
                    string itemDetailsCode = QueryManager.ExecuteSimpleQuery<string>(
                        string.Empty,
                        "@DORBEFEN_OIDT",
                        "Code",
                        "U_ItemCode",
                        itemCode
                        );
                    if (!string.IsNullOrEmpty(itemDetailsCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_1", itemDetailsCode, API.Core.ObjectTypes.ItemDetails, false);
                    }
                    SetBubbleEvent(false);
                    return;
                }
                else if (colUid.Equals("rqBinAlloc"))
                {
                    // Bin allocation link. Picked items are first generated for every line, and a
                    // false result stops here with no dialog. Batch and serial items get the
                    // picked-item selector. Other items need a positive picked quantity and get
                    // the bin allocation dialog, whose UID goes into AssgForm. The finally cancels
                    // the default link on every path, including thrown errors.
                    try
                    {
                        pickReceipt = Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.PickReceipt) as IPickReceipt;
                        pickReceipt.LoadFromForm(form, true);
                        if (PickReceiptHelper.GeneratePickItemsForAllLines(itemEvent.CurrentForm, pickReceipt, false))
                        {
                            pickReceipt.LoadToForm(itemEvent.CurrentForm);
                        }
                        else
                        {
                            return;
                        }
                        (pickReceipt as API.Documents.PickReceipt.PickReceipt).ValidatePickedItemsQuantity();
                        pickReceipt.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                        var itemType = ItemUtils.GetItemManageType(string.Empty, pickReceipt.RequiredItems.U_ItemCode);
                        if (itemType == "B" || itemType == "S")
                        {
                            PickReceiptHelper.ShowSelector(itemEvent.CurrentForm, pickReceipt, itemEvent.Row - 1);
                            return;
                        }

                        // The current line is set again after ValidatePickedItemsQuantity, which
                        // may move the bean's current line.
                        pickReceipt.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                        if (pickReceipt.RequiredItems.U_PickedQty == 0)
                        {
                            // A zero picked quantity is an error for non-managed items. The
                            // exception leaves this handler after the finally has stopped
                            // bubbling.
                            throw new Exception(Translation.GetTranslatedMessage("PickQtyMustBeGreterThanZero"));
                        }

                        var itemPickReceiptForm = new PickReceiptBinAllocationsForm(Connection.ConnectionHolder.Application);
                        itemPickReceiptForm.SetPathToFormXML(@"UI/Forms/Custom/PickReceiptSelectors/BinAllocations/PickReceiptBinAllocationsForm.xml");
                        var dlgForm = itemPickReceiptForm.LoadForm();
                        // Recording the dialog UID lets OnFormActivateAfter pull the dialog back
                        // to the front if the user clicks the pick receipt form.
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("AssgForm").Value = dlgForm.UniqueID;
                        PickReceiptBinController.FillBinAllocationForm(dlgForm, pickReceipt, BinManageType.None, form.UniqueID, pickReceipt.RequiredItems.U_LineNum);
                    }
                    finally
                    {
                        SetBubbleEvent(false);
                    }
                }
                else if (colUid.Equals("OcrCodeDS"))
                {
                    // The distribution rule column opens the rule selection form for this row. The
                    // row and the parent form are passed so the choice can be written back into
                    // preRqIMtx.
                    Form ParentForm = this.application.Forms.Item(itemEvent.FormUID);
                    SelectDistributionRuleEventHandler.DispatchDistributionRuleFormFromYellowArrowMatrix(API.Core.ObjectTypes.PickReceipt, "preRqIMtx", itemEvent.Row, ParentForm, itemEvent.CurrentForm.UniqueID, Objects.PickReceipt.ToString());
                    SetBubbleEvent(false, "");
                }
            }
        }

        /// <summary>
        /// True when a BOM record exists whose U_ItemCode equals the given code, that is when the
        /// lookup returns a non-empty Code. A null or empty result counts as no BOM.
        /// </summary>
        bool IsItemBillOfMaterials(string itemCode)
        {
            return !(string.IsNullOrEmpty(QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OBOM", "Code", "U_ItemCode", itemCode)));
        }

        /// <summary>
        /// Skips matrix loads while the Load user data source holds a positive counter, lowering it
        /// by one each time. A counter of 2 cancels the next two loads and lets the third through.
        /// A missing data source or a non-numeric value throws, the empty catch swallows it, and
        /// the load goes ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                int counter = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (counter > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (--counter).ToString();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Replaces three standard choose-from-lists before they open. CFL_Ocr_Code may open the
        /// custom distribution rule form, CFL_Rev_Code opens a revision selector, and CFL_Item_Code
        /// opens a substitute selector. Any other CFL passes through untouched.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            if (cflEvent.ChooseFromListUID == "CFL_Ocr_Code")
            {
                // When UseMultiDimensions returns 0, the custom distribution rule form opens and
                // the standard CFL is cancelled. Any other result lets the standard CFL open.
                var multiDimensions = API.Documents.DistributionRules.DistributionRules.UseMultiDimensions();
                if (multiDimensions == 0)
                {
                    OpenSelectDistributionRuleForm(cflEvent.ChooseFromListUID, itemEvent.Row, itemEvent.FormUID, ref itemEvent);
                    SetBubbleEvent(false, "");
                }
                else
                {
                    API.Documents.DistributionRules.DistributionRules.UseMultiDimensions();
                }
            }

            // The revision selector reads the item code of the picked-item row straight from the
            // @DORBEFEN_PRE1 data source at Row-1. The standard CFL is cancelled even when the
            // item code is empty, so then nothing opens.
            if (cflEvent.ChooseFromListUID == "CFL_Rev_Code")
            {
                var form = itemEvent.CurrentForm;
                string itemCode = form.DataSources.DBDataSources.Item("@DORBEFEN_PRE1").GetValue("U_ItemCode", itemEvent.Row - 1).Trim();
                if (!string.IsNullOrEmpty(itemCode))
                {
                    DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_BOMREVISIONLIST");
                    var revisions = new QueryManager { CommandText = CylaLia.ProcessForce.API.Resources.ItemDetails.QueryResourceManager.GetResurce("GetItemRevisionsWithStatuses") };
                    // Each of the four status codes becomes a query parameter named after it,
                    // holding its translated label, so the grid shows readable statuses.
                    foreach (var status in new[] { "ACT", "BPO", "ENG", "OBS" })
                        revisions.AddParameter(status, Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatus" + status));
                    revisions.AddParameter("ItemCode", itemCode);
                    DataSelectorForm.DataTable = revisions.GetPreparedSQL();
                    DataSelectorForm.MultipleSelection = false;
                    DataSelectorForm.InfoMessage = string.Empty;
                    // FormUid and the CFL UID given to OpenForm bring the choice back to
                    // OnDataSelectionAfter. That handler has no CFL_Rev_Code case, so the revision
                    // is written by its default branch.
                    DataSelectorForm.FormUid = FormUID;
                    DataSelectorForm.GridCaptions = new string[]
                                {
                                    Translation.GetTranslatedMessage("DORBEFEN_IDT_Code"),
                                    Translation.GetTranslatedMessage("DORBEFEN_IDT_Description"),
                                    Translation.GetTranslatedMessage("DORBEFEN_IDT_Status")
                                };
                    DataSelectorForm.OpenForm(cflEvent.ChooseFromListUID, itemEvent);
                }
                SetBubbleEvent(false);
            }

            // Offers substitutes for a required item. Each early return still cancels the standard
            // CFL through the finally, which also releases the form COM object. The early returns
            // cover a positive picked quantity, no original item, no parent item, and no
            // substitutes.
            if (cflEvent.ChooseFromListUID == "CFL_Item_Code")
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    IPickReceipt udo = Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PickReceipt);
                    udo.LoadFromForm(form);

                    udo.RequiredItems.SetCurrentLine(itemEvent.Row - 1);

                    // A line with a positive picked quantity keeps its item, so it cannot be
                    // substituted.
                    if (udo.RequiredItems.U_PickedQty > 0)
                    {
                        return;
                    }

                    SubstituteTools.Substitute originalItem = SubstituteTools.GetOriginalItemData(string.Empty, udo.RequiredItems.U_BaseEntry, udo.RequiredItems.U_BaseLineNo, udo.RequiredItems.U_BaseRef);

                    if (string.IsNullOrEmpty(originalItem.ItemCode))
                    {
                        return;
                    }

                    // The base document gives the parent item as a pair, with the item code first
                    // and the revision second. An empty parent code stops the substitution.
                    var baseDocumentData = SubstituteTools.GetBaseDocumentData(string.Empty, udo.RequiredItems.U_BaseEntry);
                    var parentItem = new { ItemCode = baseDocumentData.Item1, RevisionCode = baseDocumentData.Item2 };

                    if (string.IsNullOrEmpty(parentItem.ItemCode))
                    {
                        return;
                    }

                    List<SubstituteTools.Substitute> substitutes =
                        SubstituteTools.GetSubstituteData(string.Empty, originalItem, parentItem.ItemCode, parentItem.RevisionCode, udo.RequiredItems.U_BaseEntry, udo.RequiredItems.U_BaseLineNo, udo.RequiredItems.U_BaseRef);

                    // No substitutes means a status bar message naming the original item, and no
                    // selector.
                    if (substitutes.Count == 0)
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_PickOrder_ThereAreNoSubstitutesDefinedForThisItemOrTheyAreNoAvailableInWarehouse", originalItem.ItemCode);
                        return;
                    }

                    // The original item is appended after the substitutes, so the user can also
                    // pick it and return the line to its original item.
                    substitutes.Add(originalItem);

                    OpenDataSelectorForm(form, substitutes, originalItem.WarehouseCode, cflEvent.ChooseFromListUID, itemEvent);
                    string formId = form.UniqueID;

                    // Records the 0-based row being substituted under this form's UID. A second
                    // open on the same form overwrites it. OnDataSelectionAfter reads it for the
                    // CFL_Item_Code case.
                    if (SubstituteRowNo.ContainsKey(formId))
                    {
                        SubstituteRowNo[formId] = itemEvent.Row - 1;
                    }
                    else
                    {
                        SubstituteRowNo.Add(formId, itemEvent.Row - 1);
                    }
                }
                finally
                {
                    SetBubbleEvent(false);
                    // The form COM object is released here. No code after this point in the
                    // handler may use form.
                    Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Fills the distribution rule fields of a required line. Codes already typed into the
        /// matrix are first applied directly to the bean and the matrix. Only when there are none,
        /// or applying them fails, the selection form (DORBEFEN_SDRF) opens. It is seeded with the
        /// parent form UID, the row, the object type and the line's five current codes.
        /// </summary>
        private void OpenSelectDistributionRuleForm(string cflUID, int row, string ParentForm, ref PItemEvent itemEvent)
        {
            Form ParentFormIns = this.application.Forms.Item(ParentForm);

            var oldOcrCodes = SelectDistributionRuleEventHandler.GetInsertedOcrCodesFromMatrix(itemEvent);

            bool successAdded = false;

            // The direct path is used only when the event comes from preRqIMtx. From any other
            // item successAdded stays false and the selection form opens.
            if (!string.IsNullOrEmpty(oldOcrCodes) && itemEvent.ItemUID.Equals("preRqIMtx"))
                successAdded = SelectDistributionRuleEventHandler.SetOcrCodesIntoUdoAndDisplayOnMatrix(API.Core.ObjectTypes.PickReceipt, "preRqIMtx", itemEvent.Row, ParentFormIns, oldOcrCodes);

            if (string.IsNullOrEmpty(oldOcrCodes) || !successAdded)
            {
                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_SDRF").LoadForm();
                // Relies on the form just loaded by the dispatcher being the active form. All
                // following data source writes go to that form.
                Form activeForm = Connection.ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    activeForm.Freeze(true);
                    activeForm.DataSources.UserDataSources.Item("BaseFormDS").ValueEx = ParentForm;
                    // The 1-based matrix row is stored as text. The selection form uses it with
                    // BaseFormDS to find the line to write back.
                    activeForm.DataSources.UserDataSources.Item("BaseRowDS").ValueEx = row.ToString();

                    List<string> oldOcrCodeList = new List<string>();

                    IPickReceipt udo = Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PickReceipt);
                    udo.LoadFromForm(Connection.ConnectionHolder.Application.Forms.Item(ParentForm));

                    activeForm.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = Objects.PickReceipt.ToString();

                    // The bean line is row - 1, while BaseRowDS above keeps the 1-based row.
                    udo.RequiredItems.SetCurrentLine(row - 1);

                    // The five dimension codes go in order 1 to 5, and LoadDistributionRules
                    // receives them as an array in that order.
                    oldOcrCodeList.Add(udo.RequiredItems.U_OcrCode);
                    oldOcrCodeList.Add(udo.RequiredItems.U_OcrCode2);
                    oldOcrCodeList.Add(udo.RequiredItems.U_OcrCode3);
                    oldOcrCodeList.Add(udo.RequiredItems.U_OcrCode4);
                    oldOcrCodeList.Add(udo.RequiredItems.U_OcrCode5);

                    SelectDistributionRuleEventHandler.LoadDistributionRules(activeForm, oldOcrCodeList.ToArray());
                }
                finally
                {
                    activeForm.Freeze(false);
                    SetBubbleEvent(false, "");
                }
            }
        }

        /// <summary>
        /// Receives data selector results for this form type and dispatches on evargs.Type, the id
        /// passed to DataSelectorForm.OpenForm. A null or empty selection is ignored. Quality
        /// control types are passed on to QualityControlTestTools. CFL_Item_Code and NewSubstLine
        /// apply substitutes, MOR_OPR and MOR_ALL copy from manufacturing orders, and every other
        /// type sets a line revision.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (evargs.MasterFormTypeEx == "DORBEFEN_PickReceipt" && evargs.Values != null)
            {
                if (evargs.Values.Count == 0)
                {
                    return;
                }
                switch (evargs.Type)
                {
                    case "DORBEFEN_CreateQCT":
                        {
                            QualityControlTestTools.CreateQCTestOrPool(evargs, FormUID, UI.Forms.Custom.PickReceipt.PickReceiptForm.QualityControlData);
                            return;
                        }

                    case "DORBEFEN_OpenQCT":
                        {
                            QualityControlTestTools.OpenQCTestOrPool(evargs);
                            return;
                        }

                    // Applies chosen substitutes to the row recorded in SubstituteRowNo. The first
                    // selected entry replaces that row's item, revision and planned quantity in
                    // place. Every later one becomes a new line through AddSubstituteLine. Entries
                    // whose item and revision already exist on any line are skipped with a
                    // warning.
                    case "CFL_Item_Code":
                        {
                            var form = Connection.ConnectionHolder.Application.Forms.Item(FormUID);

                            try
                            {
                                // Without a recorded row for this form UID nothing is applied, and
                                // the finally still unfreezes and releases the form.
                                if (!SubstituteRowNo.ContainsKey(FormUID) || evargs.Values.Count == 0)
                                {
                                    return;
                                }

                                var selectSubstitutes = evargs.Values;
                                // Values comes from a SortedList, so the entries arrive in key
                                // order, and the first one decides whether anything happens.
                                var firstSelectedSubstitute = selectSubstitutes.Values.FirstOrDefault();

                                if (firstSelectedSubstitute == null)
                                {
                                    return;
                                }

                                form.Freeze(true);

                                bool rowChanged = false;

                                int index = 0;

                                int rowNum = SubstituteRowNo[FormUID];
                                IPickReceipt udo = Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PickReceipt);
                                udo.LoadFromForm(form, true);
                                udo.RequiredItems.SetCurrentLine(rowNum);

                                // index counts every entry, skipped ones included. If the first
                                // entry is a duplicate, the second goes through AddSubstituteLine
                                // and the row keeps its item. With selections A (duplicate) and B,
                                // B becomes a new line.
                                foreach (var selectedSubstitute in selectSubstitutes.Values)
                                {
                                    index++;
                                    string substituteCode = selectedSubstitute["SubCode"].ToString();
                                    string revisionCode = selectedSubstitute["SubRevCode"].ToString();

                                    // The duplicate check is case-insensitive on both item code
                                    // and revision. It covers every required line, the row being
                                    // replaced included, so picking the row's current item is
                                    // skipped.
                                    if (udo.RequiredItems.Any(p => p.U_ItemCode.Equals(substituteCode, StringComparison.InvariantCultureIgnoreCase) && p.U_RevisionCode.Equals(revisionCode, StringComparison.InvariantCultureIgnoreCase)))
                                    {
                                        Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PickOrder_SubstituteCanNotBeAddedWarning", substituteCode, revisionCode), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);

                                        continue;
                                    }

                                    // ReqQty is parsed with the invariant culture, so the text 2.5
                                    // becomes 2.5 whatever the user's decimal separator.
                                    double plannedQty = Convert.ToDouble(selectedSubstitute["ReqQty"], CultureInfo.InvariantCulture);

                                    if (index == 1)
                                    {
                                        udo.RequiredItems.U_ItemCode = substituteCode;
                                        udo.RequiredItems.U_RevisionCode = revisionCode;
                                        udo.RequiredItems.U_PlannedQty = plannedQty;
                                    }
                                    else
                                    {
                                        AddSubstituteLine(udo, rowNum, substituteCode, revisionCode, plannedQty);
                                    }

                                    rowChanged = true;
                                }

                                // The form is written back only if at least one entry was applied.
                                // A form not in add mode is moved to update mode so the change can
                                // be saved.
                                if (rowChanged)
                                {
                                    udo.LoadToForm(form);
                                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    {
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                            }
                            finally
                            {
                                form.Freeze(false);
                                Memory.ReleaseComObject(form);
                            }
                        }
                        break;

                    // Adds every selected substitute as a new line under the matrix row currently
                    // selected, not the row in SubstituteRowNo. Nothing happens when no row is
                    // selected and GetNextSelectedRow returns below 1.
                    case "NewSubstLine":
                        Form frm = Connection.ConnectionHolder.Application.Forms.Item(FormUID);
                        int selectedRow = ((Matrix)frm.Items.Item("preRqIMtx").Specific).GetNextSelectedRow();
                        try
                        {
                            SortedList<int, Dictionary<string, object>> selectedValues = evargs.Values;

                            if (evargs == null || selectedValues == null || selectedValues.Count == 0 || selectedRow < 1)
                            {
                                return;
                            }

                            frm.Freeze(true);

                            bool rowChanged = false;

                            // The selected row is 1-based, and AddSubstituteLine needs the 0-based
                            // index of the line whose base data it copies.
                            int rowNum = selectedRow - 1;

                            IPickReceipt pickReceipt = Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PickReceipt);

                            pickReceipt.LoadFromForm(frm, true);
                            pickReceipt.RequiredItems.SetCurrentLine(rowNum);

                            foreach (var row in selectedValues.Values)
                            {
                                string substituteCode = row["SubCode"].ToString();
                                var revisionCode = row["SubRevCode"].ToString();

                                // The same case-insensitive item-and-revision duplicate check as
                                // in CFL_Item_Code applies, and a skipped entry only warns.
                                if (pickReceipt.RequiredItems.Any(p => p.U_ItemCode.Equals(substituteCode, StringComparison.InvariantCultureIgnoreCase) && p.U_RevisionCode.Equals(revisionCode, StringComparison.InvariantCultureIgnoreCase)))
                                {
                                    Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PickOrder_SubstituteCanNotBeAddedWarning", substituteCode, revisionCode), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);

                                    continue;
                                }

                                double plannedQuantityQty = Convert.ToDouble(row["ReqQty"], CultureInfo.InvariantCulture);

                                AddSubstituteLine(pickReceipt, rowNum, substituteCode, revisionCode, plannedQuantityQty);

                                rowChanged = true;
                            }

                            if (rowChanged)
                            {
                                pickReceipt.LoadToForm(frm);
                                if (frm.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    frm.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                        finally
                        {
                            frm.Freeze(false);
                            Memory.ReleaseComObject(frm);
                        }
                        break;

                    #region "MOR_OPR"

                    // The operations chosen in OpenOperationsSelector are handed to
                    // CopyFromOperation, which fills the whole receipt from them.
                    case "MOR_OPR":
                        CopyFromOperation(FormUID, evargs);

                        return;

                    #endregion "MOR_OPR"

                    #region "MOR_ALL"

                    // Copies all receipt lines of the chosen manufacturing orders. Each selected
                    // DocEntry is added to the CreatePickReceipt action. The action fills the
                    // bean, user data sources and matrix are refreshed, and a form in OK mode
                    // moves to update mode.
                    case "MOR_ALL":
                        Form CurrentForm;
                        try
                        {
                            // If the form is already closed there is nothing to fill, so the
                            // result is dropped silently.
                            CurrentForm = Connection.ConnectionHolder.Application.Forms.Item(FormUID);
                        }
                        catch
                        { return; }
                        try
                        {
                            CurrentForm.Select();
                            CurrentForm.Freeze(true);
                            IPickReceipt udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PickReceipt);
                            udo.LoadFromForm(CurrentForm, true);

                            ICreatePickReceiptForProductionReceiptInternal action = Factory.UdoFactoryClass.CreateAction(string.Empty, API.Core.ActionType.CreatePickReceipt);

                            foreach (KeyValuePair<int, Dictionary<string, object>> selectedItemCode in evargs.Values)
                            {
                                // The DocEntry cell is unboxed straight to int, so the selector
                                // query must return it as an integer column.
                                action.AddManufacturingOrderDocEntry((int)selectedItemCode.Value["DocEntry"]);
                            }

                            action.DoAction(ref udo);

                            (udo as API.Documents.PickReceipt.PickReceipt).FillAllUserDataSource(CurrentForm);
                            udo.LoadToForm(CurrentForm);
                            if (CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                            {
                                CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        finally
                        {
                            CurrentForm.Freeze(false);
                            Memory.ReleaseComObject(CurrentForm);
                        }
                        return;

                    #endregion "MOR_ALL"

                    // Every other selector type lands here, such as the CFL_Rev_Code revision
                    // selector. The U_Code of the first selected value becomes the revision of
                    // line evargs.Row - 1. The form is put into update mode from OK mode before
                    // the bean is loaded.
                    default:
                        Form theForm;

                        try
                        {
                            theForm = Connection.ConnectionHolder.Application.Forms.Item(FormUID);
                        }
                        catch
                        { return; }

                        try
                        {
                            theForm.Select();
                            theForm.Freeze(true);
                            if (theForm.Mode == BoFormMode.fm_OK_MODE)
                            {
                                theForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            IPickReceipt udo = Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.PickReceipt);
                            (udo as IUIPickReceipt).LoadFromForm(theForm, true);
                            udo.RequiredItems.SetCurrentLine(evargs.Row - 1);
                            // Only the first selected value is used, because the revision selector
                            // is opened with single selection.
                            udo.RequiredItems.U_RevisionCode = (evargs.Values.First().Value)["U_Code"].ToString();
                            (udo as IUIPickReceipt).LoadToForm(theForm);
                        }
                        finally
                        {
                            theForm.Freeze(false);
                        }
                        return;
                }
            }
        }

        /// <summary>
        /// Adds a substitute as a new required line. Base entry, line, reference, warehouse,
        /// account, the five distribution codes, project, business partner and operation code are
        /// copied from line baseItemRowIndex. The base type becomes 999000001. Then the item,
        /// revision and planned quantity are replaced with the substitute's. A trailing Add closes
        /// the line.
        /// </summary>
        private void AddSubstituteLine(IPickReceipt udo, int baseItemRowIndex, string substituteItemCode, string substituteItemRevision, double plannedQty)
        {
            // All source values are read before the cursor moves, because the later SetCurrentLine
            // changes which line the property getters read.
            udo.RequiredItems.SetCurrentLine(baseItemRowIndex);

            int sbaseLineNo = udo.RequiredItems.U_BaseLineNo;
            int sbaseEntry = udo.RequiredItems.U_BaseEntry;
            string sitemCode = udo.RequiredItems.U_ItemCode;
            string srevisionCode = udo.RequiredItems.U_RevisionCode;
            string sdstWhsCode = udo.RequiredItems.U_DstWhsCode;
            double splannedQty = udo.RequiredItems.U_PlannedQty;
            string saccCode = udo.RequiredItems.U_AccCode;
            string socrCode = udo.RequiredItems.U_OcrCode;
            string socrCode2 = udo.RequiredItems.U_OcrCode2;
            string socrCode3 = udo.RequiredItems.U_OcrCode3;
            string socrCode4 = udo.RequiredItems.U_OcrCode4;
            string socrCode5 = udo.RequiredItems.U_OcrCode5;
            string sproject = udo.RequiredItems.U_Project;
            string sbpCode = udo.RequiredItems.U_BPCode;
            string soprCode = (udo.RequiredItems as PickReceiptRequiredItems).U_OprCode;
            string sbaseRef = udo.RequiredItems.U_BaseRef;
            string sdocType = udo.RequiredItems.U_DocType;

            // Moves to the last line. A blank last line is reused, and a filled one causes a new
            // row to be added first.
            udo.RequiredItems.SetCurrentLine(udo.RequiredItems.Count - 1);

            if ((udo.RequiredItems as PickReceiptRequiredItems).IsRowFilled())
            {
                udo.RequiredItems.Add();
            }

            // U_DocType is assigned twice. The copied source value assigned after the base fields
            // is the one that stays.
            udo.RequiredItems.U_DocType = "60";
            udo.RequiredItems.U_BaseLineNo = sbaseLineNo;
            udo.RequiredItems.U_BaseEntry = sbaseEntry;
            udo.RequiredItems.U_BaseRef = sbaseRef;
            udo.RequiredItems.U_BaseType = "999000001";
            udo.RequiredItems.U_DocType = sdocType;

            // The original's item, revision and planned quantity are written first and then
            // replaced by the substitute values further down. The line ends with the substitute's
            // data and the original's base links.
            udo.RequiredItems.U_ItemCode = sitemCode;
            udo.RequiredItems.U_RevisionCode = srevisionCode;
            udo.RequiredItems.U_DstWhsCode = sdstWhsCode;
            udo.RequiredItems.U_PlannedQty = splannedQty;
            udo.RequiredItems.U_AccCode = saccCode;
            udo.RequiredItems.U_OcrCode = socrCode;
            udo.RequiredItems.U_OcrCode2 = socrCode2;
            udo.RequiredItems.U_OcrCode3 = socrCode3;
            udo.RequiredItems.U_OcrCode4 = socrCode4;
            udo.RequiredItems.U_OcrCode5 = socrCode5;
            udo.RequiredItems.U_Project = sproject;
            udo.RequiredItems.U_BPCode = sbpCode;
            (udo.RequiredItems as PickReceiptRequiredItems).U_OprCode = soprCode;

            udo.RequiredItems.U_ItemCode = substituteItemCode;
            udo.RequiredItems.U_RevisionCode = substituteItemRevision;
            udo.RequiredItems.U_PlannedQty = plannedQty;

            udo.RequiredItems.Add();
        }

        /// <summary>
        /// Builds the receipt from selected manufacturing order operations. Selected rows are
        /// grouped by order DocEntry and queried for receipt items. The line numbers are split by
        /// Type into two maps: SC into the Include map, everything else into the Exclude map. Each
        /// map list that stays empty gets 99999999. The action then runs with ReceiptType All and
        /// OmmitHeader set. Orders whose query returns no rows are left out of the action
        /// altogether.
        /// </summary>
        private static void CopyFromOperation(string FormUID, DataSelectotEventArgs evargs)
        {
            ICreatePickReceiptForProductionReceiptInternal action = Factory.UdoFactoryClass.CreateAction(string.Empty, API.Core.ActionType.CreatePickReceipt);
            var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PickReceipt) as IPickReceipt;
            var CurrentForm = Connection.ConnectionHolder.Application.Forms.Item(FormUID);
            udo.LoadFromForm(CurrentForm);

            var docentry_operations = new Dictionary<int, List<int>>();

            // Groups operation line numbers per order. Selections (10,1), (10,3) and (12,2) give
            // {10: [1, 3], 12: [2]}.
            foreach (KeyValuePair<int, Dictionary<string, object>> selectedItemCode in evargs.Values)
            {
                int docEntry = (int)selectedItemCode.Value["DocEntry"];
                if (!docentry_operations.ContainsKey(docEntry))
                {
                    docentry_operations.Add(docEntry, new List<int>());
                }
                docentry_operations[docEntry].Add((int)selectedItemCode.Value["U_LineNum"]);
            }

            var docentry_operationsWithIncludeMateriaer = new Dictionary<int, List<int>>();
            var docentry_operationsWithExcludeMateriaer = new Dictionary<int, List<int>>();

            foreach (var docEntryPair in docentry_operations)
            {
                using (CTRecordset rs = PickAndPackQueries.GetReceiptItemsFromOperations(string.Empty, docEntryPair.Key, docEntryPair.Value))
                {
                    // An order with no receipt items is not added to either map or to the action.
                    if (rs.RecordCount == 0)
                    {
                        continue;
                    }

                    List<int> docWithOperations = new List<int>();
                    List<int> docWithOperationsOnly = new List<int>();

                    // Both lists are stored in the maps before they are filled, and the loop below
                    // adds to them through the same references.
                    docentry_operationsWithIncludeMateriaer.Add(docEntryPair.Key, docWithOperations);
                    docentry_operationsWithExcludeMateriaer.Add(docEntryPair.Key, docWithOperationsOnly);

                    action.AddManufacturingOrderDocEntry(docEntryPair.Key);

                    for (int row = 0; row < rs.RecordCount; row++)
                    {
                        // Rows of Type SC go to docWithOperations, which is the Include map. Every
                        // other type goes to the Exclude map.
                        if ((string)rs.Fields.Item("Type").Value == "SC")
                        {
                            docWithOperations.Add(rs.Fields.Item("U_LineNum").Value);
                        }
                        else
                        {
                            docWithOperationsOnly.Add(rs.Fields.Item("U_LineNum").Value);
                        }
                        // The cursor moves once per pass. The loop is bounded by RecordCount
                        // rather than by an end-of-file check.
                        rs.MoveNext();
                    }
                }
            }

            // Every order added to the action ends with a non-empty list in both maps. An order
            // with only SC rows gets [99999999] in the Exclude map.
            foreach (var pair in docentry_operationsWithIncludeMateriaer)
            {
                if (!pair.Value.Any())
                {
                    pair.Value.Add(99999999);
                }
            }

            foreach (var pair in docentry_operationsWithExcludeMateriaer)
            {
                if (!pair.Value.Any())
                {
                    pair.Value.Add(99999999);
                }
            }
            action.ReceiptType = PickOrderdReceiptType.All;
            action.OmmitHeader = true;
            // The Exclude map is passed before the Include map, in this order.
            action.DoAction(ref udo, docentry_operationsWithExcludeMateriaer, docentry_operationsWithIncludeMateriaer);

            (udo as API.Documents.PickReceipt.PickReceipt).FillAllUserDataSource(CurrentForm);
            udo.LoadToForm(CurrentForm);
        }

        /// <summary>
        /// After the main button (1) finishes successfully, a closed receipt is reloaded and given
        /// the after-load handling. Other buttons only reach SwitchPanel.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            string itemUID = itemEvent.ItemUID;
            switch (itemUID)
            {
                case "1":
                    if (itemEvent.ActionSuccess)
                    {
                        var form = itemEvent.CurrentForm;
                        IPickReceipt udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PickReceipt);
                        udo.LoadFromForm(form);
                        if (udo.U_Status == PickStatus.Closed)
                        {
                            (udo as API.Core.UDOBean).AfterLoadToFormAltefDataLoad(form);
                        }
                    }
                    break;

                default:
                    break;
            }
            SwitchPanel(ref itemEvent);
        }

        /// <summary>
        /// Drives the Copy From button combo. The chosen value is saved in CpyFrmTp for
        /// OnChooseFromListAfter. The hidden edit text's manufacturing order CFL is then opened, or
        /// the manufacturing order data selector for MOR_ALL and MOR_FG when configured. The
        /// combo's values are rebuilt afterwards.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "CpyFrom" && itemEvent.ItemChanged)
            {
                Form frm = itemEvent.CurrentForm;
                ButtonCombo btn = (ButtonCombo)(frm.Items.Item("CpyFrom").Specific);
                string val = btn.Selected.Value.Trim();

                EditText hidCFLBtn = (EditText)(frm.Items.Item("HidCFLBtn").Specific);
                frm.DataSources.UserDataSources.Item("CpyFrmTp").Value = val;

                // These three values always use the hidden edit text's MORCFL picker on DocEntry.
                // MOR_OPR's result turns into an operations selector later.
                if (val == "MOR_CP" || val == "MOR_SC" || val == "MOR_OPR")
                {
                    hidCFLBtn.ChooseFromListUID = "MORCFL";
                    hidCFLBtn.ChooseFromListAlias = "DocEntry";

                    // ClickPicker opens the picker only while menu 15883 is checked. Otherwise a
                    // warning asks the user to turn it on, and the event stops bubbling.
                    if (Connection.ConnectionHolder.Application.Menus.Item("15883").Checked)
                    {
                        hidCFLBtn.ClickPicker();
                    }
                    else
                    {
                        Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("PleaseActivateCFLPickersDisplay"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                        SetBubbleEvent(false);
                    }
                }
                else if (val == "MOR_ALL" || val == "MOR_FG")
                {
                    // When the data selector is configured, MOR_FG opens it under the MOR_ALL type
                    // too. Its result is handled by the MOR_ALL case of OnDataSelectionAfter,
                    // which sets no ReceiptType.
                    if (CheckIfToUseDataSelectorForMORS())
                    {
                        OpenDataSelectorForMORS(itemEvent);
                    }
                    else
                    {
                        hidCFLBtn.ChooseFromListUID = "MORCFL";
                        hidCFLBtn.ChooseFromListAlias = "DocEntry";

                        if (Connection.ConnectionHolder.Application.Menus.Item("15883").Checked)
                        {
                            hidCFLBtn.ClickPicker();
                        }
                        else
                        {
                            Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("PleaseActivateCFLPickersDisplay"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                            SetBubbleEvent(false);
                        }
                    }
                }
                // The combo is rebuilt after every selection, so it always offers the same five
                // values again.
                ReloadCopyToButton(btn);
            }

            // Changing the status combo of a form in view mode moves it to update mode so the
            // change can be saved.
            if (itemEvent.ItemChanged && itemEvent.ItemUID == "porStCb")
            {
                var form = itemEvent.CurrentForm;

                if (form.Mode == BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
        }

        /// <summary>
        /// Opens a multi-select data selector of manufacturing orders from a stored query. Its
        /// result comes back as type MOR_ALL. The first column, DocEntry, is hidden but still
        /// returned, and the MOR_ALL case reads it.
        /// </summary>
        private void OpenDataSelectorForMORS(PItemEvent itemevent)
        {
            DataSelectorForm.MultipleSelection = true;

            var query = CylaLia.ProcessForce.API.Resources.System.QueryResourceManager.GetResurce("GetMORsWithBatchCreateSettings");

            DataSelectorForm.FormUid = itemevent.FormUID;
            DataSelectorForm.DataTable = query;
            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectionCflTitle");
            DataSelectorForm.InfoMessage = string.Empty;
            DataSelectorForm.GridCaptions = new string[] {
                "DocEntry",
                Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorDocNum"),
                Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorItemCode"),
                Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorQuantity"),
                Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorParentMorDocNum"),
                Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorParentMorDocEntry"),
                Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorStatus")  };

            // Seven visibility flags line up with the seven captions. Adding a column to the query
            // needs a caption and a flag here as well.
            DataSelectorForm.GridVisibles = new bool[] { false, true, true, true, true, true, true };
            DataSelectorForm.AutoCallWhenOneResult = false;
            DataSelectorForm.MultipleSelection = true;
            DataSelectorForm.OpenForm("MOR_ALL", itemevent);
        }

        /// <summary>
        /// True when the check query returns at least one row. The using block disposes the
        /// recordset on both return paths.
        /// </summary>
        private bool CheckIfToUseDataSelectorForMORS()
        {
            using (CTRecordset rs = PickAndPackQueries.CheckIfToUseDataSelectorForMORS(string.Empty))
            {
                if (rs.RecordCount > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Empties the combo's values and adds the five Copy From options again in a fixed order.
        /// </summary>
        private void ReloadCopyToButton(ButtonCombo btn)
        {
            // Removes index 0 until the list is empty, since removing by index shifts the
            // remaining values down.
            while (btn.ValidValues.Count > 0)
            {
                btn.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }

            btn.Caption = "Copy From";
            btn.ValidValues.Add("MOR_FG", Translation.GetTranslatedMessage("DORBEFEN_PICKRECEIPT_COPY_FROM_FG"));
            btn.ValidValues.Add("MOR_CP", Translation.GetTranslatedMessage("DORBEFEN_PICKRECEIPT_COPY_FROM_CP"));
            btn.ValidValues.Add("MOR_SC", Translation.GetTranslatedMessage("DORBEFEN_PICKRECEIPT_COPY_FROM_SC"));
            btn.ValidValues.Add("MOR_ALL", Translation.GetTranslatedMessage("DORBEFEN_PICKRECEIPT_COPY_FROM_ALL"));
            btn.ValidValues.Add("MOR_OPR", Translation.GetTranslatedMessage("DORBEFEN_PICKRECEIPT_COPY_FROM_OPERATIONS"));
        }

        /// <summary>
        /// After a base entry link, the column's linked button is set back to lf_None, undoing any
        /// purchase order target chosen in OnMatrixLinkPressedBefore. For type 999000001 the
        /// manufacturing order form is opened.
        /// </summary>
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            string ItemUID = itemEvent.ItemUID;
            switch (ItemUID)
            {
                case "preRqIMtx":
                    {
                        var colUid = itemEvent.ColUID;
                        switch (colUid)
                        {
                            case "rqIBDECol":
                                {
                                    Form form = itemEvent.CurrentForm;

                                    ComboBox eatypeBox = ((Matrix)form.Items.Item(itemEvent.ItemUID).Specific).GetCellSpecific("rqIBDTCol", itemEvent.Row);
                                    string eatype = eatypeBox.Selected.Value;

                                    EditText eaBox = (EditText)((Matrix)form.Items.Item(itemEvent.ItemUID).Specific).GetCellSpecific("rqIBDECol", itemEvent.Row);

                                    Column column = ((Matrix)form.Items.Item(itemEvent.ItemUID).Specific).Columns.Item(itemEvent.ColUID);
                                    LinkedButton lb = (LinkedButton)column.ExtendedObject;

                                    string ea = eaBox.Value.Trim();

                                    if (eatype == "999000001")
                                    {
                                        FormOpener.OpenDocumentForm("DORBEFEN_6", ea, API.Core.ObjectTypes.ManufacturingOrder);
                                    }

                                    lb.LinkedObject = BoLinkedObject.lf_None;
                                }
                                break;

                            default:
                                break;
                        }
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// When a watched item changes outside find mode, the bean is loaded from the form and
        /// written straight back, which refreshes the displayed values. Errors appear in the status
        /// bar and are not thrown. A change in the distribution rule column instead clears that
        /// row's dimension codes in the matrix.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;
                if (form.Mode == BoFormMode.fm_FIND_MODE)
                {
                    return;
                }

                try
                {
                    form.Freeze(true);
                    var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PickReceipt) as IPickReceipt;
                    udo.LoadFromForm(form, true);
                    udo.LoadToForm(form);
                }
                catch (Exception ex)
                {
                    Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    form.Freeze(false);
                }
            }

            // Editing OcrCodeDS by hand clears the row's dimension codes through
            // CleanOcrCodesMatrix.
            if (itemEvent.ItemChanged && itemEvent.ItemUID.Equals("preRqIMtx") && itemEvent.ColUID.Equals("OcrCodeDS"))
            {
                var form = this.application.Forms.Item(itemEvent.FormUID);
                SelectDistributionRuleEventHandler.CleanOcrCodesMatrix(API.Core.ObjectTypes.PickReceipt, "preRqIMtx", itemEvent.Row, form);
            }
        }

        /// <summary>
        /// Does nothing while the restore helper has resize handling turned off. Otherwise the
        /// helper sees every resize, and the layout is applied only when the form is visible.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (formRestoreAdjHelper.DisableEventAfterResize)
            {
                return;
            }
            var form = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
            if (form.Visible)
            {
                formresizer.Resize(ref form);
            }
        }

        /// <summary>
        /// Reads the form mode, falling back to find mode if the COM call throws. In OnClickBefore
        /// that fallback counts as neither add nor update, so auto receipt is skipped.
        /// </summary>
        private BoFormMode getMode(Form frm)
        {
            try
            {
                return frm.Mode;
            }
            catch (System.Exception)
            {
                return BoFormMode.fm_FIND_MODE;
            }
        }

        /// <summary>
        /// Ctrl combined with character code 9 in the picked quantity cell opens the picked-item
        /// selector for that row. The UoM cell in the same row is clicked first so the typed
        /// quantity leaves the cell before the bean is read. Items that are neither batch- nor
        /// serial-managed get a warning instead.
        /// </summary>
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "preRqIMtx" && itemEvent.ColUID == "rqIPiQCol" && itemEvent.CharPressed == 9 && itemEvent.Modifiers == BoModifiersEnum.mt_CTRL)
            {
                ((Matrix)itemEvent.CurrentForm.Items.Item("preRqIMtx").Specific).Columns.Item("rqIUoMCol").Cells.Item(itemEvent.Row).Click();
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PickReceipt) as IPickReceipt;
                udo.LoadFromForm(itemEvent.CurrentForm, true);
                udo.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                var itemType = ItemUtils.GetItemManageType(string.Empty, udo.RequiredItems.U_ItemCode);
                if (itemType == "N")
                {
                    Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_NotManagedByBatchNeitherSerials"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
                    return;
                }
                PickReceiptHelper.ShowSelector(itemEvent.CurrentForm, udo, itemEvent.Row - 1);
            }
        }

        /// <summary>
        /// Before the main button (1) in add or update mode, pending edits are committed by moving
        /// focus. If config U_AutoReceipt is Y and some filled line has a positive picked quantity,
        /// the method generates picked items and checks inventory limits. It then adds or updates
        /// the document itself and cancels the standard click. Serial or batch quantity mismatches,
        /// thrown directly or wrapped as inner exceptions, open the selector on the first line of
        /// that manage type.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var mode = getMode(itemEvent.CurrentForm);
            if (itemEvent.ItemUID == "1")
            {
                if (mode == BoFormMode.fm_UPDATE_MODE || mode == BoFormMode.fm_ADD_MODE)
                {
                    Form f = itemEvent.CurrentForm;
                    IPickReceipt udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PickReceipt);
                    try
                    {
                        f.Freeze(true);
                        if (!f.Selected)
                        {
                            f.Select();
                        }
                        // Focus goes to the remarks box and then back to the active item, or to
                        // refValue when nothing is active, so the edited field loses focus and its
                        // value is committed.
                        var activeItemUid = !string.IsNullOrEmpty(itemEvent.CurrentForm.ActiveItem) ? itemEvent.CurrentForm.ActiveItem : "refValue";
                        API.UI.Tools.FormTools.SetFocusSafeOnEditTextItem(f, "porRmkBox");
                        API.UI.Tools.FormTools.SetFocusSafeOnEditTextItem(f, activeItemUid);

                        if (itemEvent.CurrentForm.ActiveItem == "preRqIMtx")
                        {
                            Matrix matrix = (Matrix)itemEvent.CurrentForm.Items.Item("preRqIMtx").Specific;
                            CellPosition cp = matrix.GetCellFocus();
                            try
                            {
                                // Moving cell focus away from the picked quantity cell (to the
                                // last row, or the one before it when the last row is edited) and
                                // back commits its value.
                                if (matrix.Columns.Item(cp.ColumnIndex).UniqueID == "rqIPiQCol")
                                {
                                    // Picks a different row in the same column and comes back.
                                    // With RowCount 5, row 5 moves to row 4 and row 2 moves to row
                                    // 5. With RowCount 1, row 1 stays row 1.
                                    var otherRow = cp.rowIndex == matrix.RowCount && matrix.RowCount > 1 ? matrix.RowCount - 1 : matrix.RowCount;
                                    matrix.SetCellFocus(otherRow, cp.ColumnIndex);
                                    matrix.SetCellFocus(cp.rowIndex, cp.ColumnIndex);
                                }
                            }
                            finally
                            {
                                Memory.ReleaseComObject(matrix, cp);
                            }
                        }

                        // Compared case-insensitively against Y. Any other value lets the standard
                        // button run with nothing added here.
                        var autoReceipt = QueryManager.ExecuteSimpleQuery<string>(String.Empty, "@DORBEFEN_CONFIG", "U_AutoReceipt");
                        if (autoReceipt.Equals("Y", StringComparison.CurrentCultureIgnoreCase))
                        {
                            udo.LoadFromForm(f, true);
                            // Only filled lines with a positive picked quantity start auto
                            // receipt. Otherwise the click bubbles normally.
                            if (udo.RequiredItems.Any(p => (p as ChildBeans).IsRowFilled() && p.U_PickedQty > 0))
                            {
                                var allLinesProccesed = PickReceiptHelper.GeneratePickItemsForAllLines(itemEvent.CurrentForm, udo, true);
                                (udo as API.Documents.PickReceipt.PickReceipt).ValidatePickedItemsQuantity();

                                // The generated lines are shown on the form even when not all
                                // lines were processed. Then bubbling stops, and nothing is saved.
                                udo.LoadToForm(itemEvent.CurrentForm);
                                if (!allLinesProccesed)
                                {
                                    SetBubbleEvent(false);
                                    return;
                                }
                                string message;
                                // Any No answer to an inventory limit warning stops the click, and
                                // that warning text becomes the bubble message.
                                if (!ValidateInventoryLimits(udo, out message))
                                {
                                    SetBubbleEvent(false, message);
                                    return;
                                }
                                // Update mode updates the existing document, and any other mode
                                // reaching here (add) adds a new one. Both then set OK mode and
                                // refresh open manufacturing order forms.
                                if (itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE)
                                {
                                    Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_AutoReceiptCreating"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_None);

                                    // The last log entry is fetched for this bean and DocEntry
                                    // right before Update.
                                    API.Core.Functional.UDOLogManager.GetLastLogEntry(udo as UDOBean, udo.DocEntry.ToString());
                                    udo.Update();
                                    f.Mode = BoFormMode.fm_OK_MODE;
                                    Connection.ConnectionHolder.Application.Menus.Item("1304").Activate();

                                    //refresh mors
                                    try
                                    {
                                        // Refreshes each open manufacturing order form that a line
                                        // points to (base type 999000001), once per distinct
                                        // DocEntry. Refresh failures are ignored so they cannot
                                        // undo the saved result.
                                        var mors = udo.RequiredItems.Where(p => p.U_BaseType == "999000001").Select(p => p.U_BaseEntry).Distinct();
                                        foreach (var mo in mors)
                                        {
                                            FormOpener.FindFormAndRefresh("DORBEFEN_ManufacOrd",
                                            "@DORBEFEN_OMOR", "DocEntry", mo.ToString(), API.Core.ObjectTypes.ManufacturingOrder);
                                        };
                                    }
                                    catch
                                    {
                                    }
                                    Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_AutoReceiptCreated"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
                                }
                                else
                                {
                                    Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_AutoReceiptCreating"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_None);
                                    udo.Add();
                                    f.Mode = BoFormMode.fm_OK_MODE;

                                    var menuAdd = Connection.ConnectionHolder.Application.Menus.Item("1282");
                                    // When menu 1282 is disabled, it is activated from a separate
                                    // task after a 200 ms sleep rather than at once.
                                    if (!menuAdd.Enabled)
                                    {
                                        System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(new Action(
                                                 () =>
                                                 {
                                                     Thread.Sleep(200);
                                                     menuAdd.Activate();
                                                 })
                                             );
                                        task.Start();
                                    }
                                    else
                                    {
                                        Connection.ConnectionHolder.Application.Menus.Item("1282").Activate();
                                    }

                                    //refresh mors
                                    try
                                    {
                                        var mors = udo.RequiredItems.Where(p => p.U_BaseType == "999000001").Select(p => p.U_BaseEntry).Distinct();
                                        foreach (var mo in mors)
                                        {
                                            FormOpener.FindFormAndRefresh("DORBEFEN_ManufacOrd",
                                            "@DORBEFEN_OMOR", "DocEntry", mo.ToString(), API.Core.ObjectTypes.ManufacturingOrder);
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_AutoReceiptCreated"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
                                }
                                // Stops the standard button, because the document was already
                                // added or updated above.
                                SetBubbleEvent(false);
                            }
                        }
                    }
                    catch (SerialNumberQuantityMissMatchException sex)
                    {
                        SetBubbleEvent(false);
                        Connection.ConnectionHolder.Application.StatusBar.SetText(sex.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                        PickReceiptHelper.ShowSelector(f, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                    }
                    catch (BatchNumberQuantityMissMatchException bex)
                    {
                        SetBubbleEvent(false);
                        Connection.ConnectionHolder.Application.StatusBar.SetText(bex.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                        PickReceiptHelper.ShowSelector(f, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                    }
                    catch (Exception ex)
                    {
                        // A general failure stops the click with its message. If it wraps a serial
                        // or batch mismatch, for example from GeneratePickedItems, the matching
                        // selector opens as well.
                        SetBubbleEvent(false, ex.Message);
                        Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                        if (ex.InnerException != null)
                        {
                            if (ex.InnerException is SerialNumberQuantityMissMatchException)
                            {
                                PickReceiptHelper.ShowSelector(f, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                            }
                            if (ex.InnerException is BatchNumberQuantityMissMatchException)
                            {
                                PickReceiptHelper.ShowSelector(f, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                            }
                        }
                    }
                    finally
                    {
                        f.Freeze(false);
                    }
                }
            }
        }

        /// <summary>
        /// Writes a choose-from-list result into the required-item line of the event row. The form
        /// then gets the updated bean, and modes other than add move to update. A cancelled CFL has
        /// no SelectedObjects and changes nothing. The MORCFL and MORCFLBatchCreate lists fill the
        /// whole receipt through the CreatePickReceipt action, or they open the operations selector
        /// for MOR_OPR.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent chf = itemEvent.CFL_Event;

            Form frm = itemEvent.CurrentForm;

            try
            {
                frm.Freeze(true);
                if (chf.SelectedObjects != null)
                {
                    IPickReceipt udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PickReceipt);
                    udo.LoadFromForm(frm, true);

                    if (chf.ChooseFromListUID == "CFL_BP_Code")
                    {
                        string value = chf.SelectedObjects.GetValue("CardCode", 0);

                        udo.RequiredItems.SetCurrentLine(chf.Row - 1);
                        udo.RequiredItems.U_BPCode = value;

                        udo.LoadToForm(frm);
                        if (frm.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            frm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (chf.ChooseFromListUID == "CFLOcrCodeC1")
                    {
                        string value = chf.SelectedObjects.GetValue("OcrCode", 0);

                        udo.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                        udo.RequiredItems.U_OcrCode = value;

                        udo.LoadToForm(frm);
                        if (frm.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            frm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (chf.ChooseFromListUID == "CFLOcrCodeC2")
                    {
                        string value = chf.SelectedObjects.GetValue("OcrCode", 0);

                        udo.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                        udo.RequiredItems.U_OcrCode2 = value;

                        udo.LoadToForm(frm);
                        if (frm.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            frm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (chf.ChooseFromListUID == "CFLOcrCodeC3")
                    {
                        string value = chf.SelectedObjects.GetValue("OcrCode", 0);

                        udo.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                        udo.RequiredItems.U_OcrCode3 = value;

                        udo.LoadToForm(frm);
                        if (frm.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            frm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (chf.ChooseFromListUID == "CFLOcrCodeC4")
                    {
                        string value = chf.SelectedObjects.GetValue("OcrCode", 0);

                        udo.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                        udo.RequiredItems.U_OcrCode4 = value;

                        udo.LoadToForm(frm);
                        if (frm.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            frm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (chf.ChooseFromListUID == "CFLOcrCodeC5")
                    {
                        string value = chf.SelectedObjects.GetValue("OcrCode", 0);

                        udo.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                        udo.RequiredItems.U_OcrCode5 = value;

                        udo.LoadToForm(frm);
                        if (frm.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            frm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (chf.ChooseFromListUID == "CFLProjectC")
                    {
                        string value = chf.SelectedObjects.GetValue("PrjCode", 0);

                        udo.RequiredItems.SetCurrentLine(chf.Row - 1);
                        udo.RequiredItems.U_Project = value;

                        udo.LoadToForm(frm);
                        if (frm.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            frm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (chf.ChooseFromListUID == "CFL_Item_Code_Multi")
                    {
                        for (int selectedItemsRowsIndex = 0; selectedItemsRowsIndex < chf.SelectedObjects.Rows.Count; selectedItemsRowsIndex++)
                        {
                            string isLicensePlate = chf.SelectedObjects.GetValue("U_LicPlate", selectedItemsRowsIndex);
                            if (!string.IsNullOrEmpty(isLicensePlate) && isLicensePlate == "True")
                            {
                                Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PickOrder_ItemIsLicensePlateError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                return;
                            }

                            string value = chf.SelectedObjects.GetValue("ItemCode", selectedItemsRowsIndex);
                            if (!string.IsNullOrEmpty(value))
                            {
                                // The bean is reloaded from the form in every pass, so the row
                                // inserted and written in the previous pass is part of it.
                                udo.LoadFromForm(frm, true);
                                // Each further item selected gets a line of its own after the row.
                                if (selectedItemsRowsIndex > 0)
                                    udo.RequiredItems.AddRowAtPos(chf.Row - 1 + selectedItemsRowsIndex);
                                udo.RequiredItems.SetCurrentLine(chf.Row - 1 + selectedItemsRowsIndex);

                                // A new item resets planned, receipted and picked quantities to 0.
                                // Picking the same item again keeps them.
                                if (udo.RequiredItems.U_ItemCode != value)
                                {
                                    udo.RequiredItems.U_ItemCode = value;
                                    udo.RequiredItems.U_PlannedQty = 0;
                                    udo.RequiredItems.U_ReceiptedQty = 0;
                                    udo.RequiredItems.U_PickedQty = 0;
                                }

                                //to refresh matrix
                                udo.LoadToForm(frm);
                                if (frm.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    frm.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                    }
                    else if (chf.ChooseFromListUID == "CFL_Src_Whs_Code")
                    {
                        string value = chf.SelectedObjects.GetValue("WhsCode", 0);

                        udo.RequiredItems.SetCurrentLine(chf.Row - 1);
                        udo.RequiredItems.U_SrcWhsCode = value;

                        udo.LoadToForm(frm);
                        if (frm.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            frm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (chf.ChooseFromListUID == "CFL_Dst_Whs_Code")
                    {
                        string value = chf.SelectedObjects.GetValue("WhsCode", 0);

                        udo.RequiredItems.SetCurrentLine(chf.Row - 1);

                        // Setting the destination warehouse can change U_Price. When it does, the
                        // user is asked, and any answer other than the first button restores the
                        // old price.
                        double itemPriceBackup = udo.RequiredItems.U_Price;

                        udo.RequiredItems.U_DstWhsCode = value;

                        if (itemPriceBackup != udo.RequiredItems.U_Price)
                        {
                            if (Connection.ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_PickReceiptChangePriceQuestion"), 1, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No")) != 1)
                            {
                                udo.RequiredItems.U_Price = itemPriceBackup;
                            }
                        }

                        // With branches enabled, the line's branch follows the branch of the
                        // chosen warehouse.
                        if (ItemUtils.BrancheEnabled(string.Empty))
                        {
                            (udo.RequiredItems as PickReceiptRequiredItems).Branch = ItemUtils.GetBranchName(string.Empty, value);
                        }

                        udo.LoadToForm(frm);

                        // Both column indexes are found by UID. The bin allocation cell of this
                        // row then gets the background color of the rqIDWCCol cell in the same
                        // row.
                        int poBinAllocationColIndex = -1;
                        int poAvColIndex = -1;
                        Matrix mtx = (Matrix)(frm.Items.Item("preRqIMtx").Specific);
                        for (int i = 0; i < mtx.Columns.Count; i++)
                        {
                            if (mtx.Columns.Item(i).UniqueID == "rqBinAlloc")
                                poBinAllocationColIndex = i;
                            if (mtx.Columns.Item(i).UniqueID == "rqIDWCCol")
                                poAvColIndex = i;
                        }
                        mtx.CommonSetting.SetCellBackColor(chf.Row, poBinAllocationColIndex, mtx.CommonSetting.GetCellBackColor(chf.Row, poAvColIndex));

                        if (frm.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            frm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (chf.ChooseFromListUID == "CFL_Ocr_Code")
                    {
                        string value = chf.SelectedObjects.GetValue("OcrCode", 0);

                        udo.RequiredItems.SetCurrentLine(chf.Row - 1);
                        udo.RequiredItems.U_OcrCode = value;

                        udo.LoadToForm(frm);
                        if (frm.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            frm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (chf.ChooseFromListUID == "CFL_Acc_Code" || chf.ChooseFromListUID == "CFL_Acc_Code2")
                    {
                        string value = chf.SelectedObjects.GetValue("AcctCode", 0);

                        udo.RequiredItems.SetCurrentLine(chf.Row - 1);
                        udo.RequiredItems.U_AccCode = value;

                        udo.LoadToForm(frm);
                        if (frm.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            frm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (chf.ChooseFromListUID == "MORCFL" || chf.ChooseFromListUID == "MORCFLBatchCreate")
                    {
                        // The Copy From type saved by OnComboSelectAfter decides the action's
                        // ReceiptType. A value not listed leaves ReceiptType as the action sets
                        // it.
                        string val = frm.DataSources.UserDataSources.Item("CpyFrmTp").Value.Trim();

                        ICreatePickReceiptForProductionReceiptInternal action = Factory.UdoFactoryClass.CreateAction(string.Empty, API.Core.ActionType.CreatePickReceipt);

                        switch (val)
                        {
                            case "MOR_ALL":
                                action.ReceiptType = PickOrderdReceiptType.All;
                                break;

                            case "MOR_CP":
                                action.ReceiptType = PickOrderdReceiptType.MaterialIssueOrAdjustmentCoProduct;
                                break;

                            case "MOR_SC":
                                action.ReceiptType = PickOrderdReceiptType.MaterialIssueOrAdjustmentScrap;
                                break;

                            case "MOR_FG":
                                action.ReceiptType = PickOrderdReceiptType.MaterialIssueOrAdjustmentHasNoBasesInPickReceipt;
                                break;

                            case "MOR_OPR":
                                {
                                    // MOR_OPR gathers the chosen orders, opens the operations
                                    // selector and returns. The receipt is built later in
                                    // CopyFromOperation.
                                    var orders = new List<int>();
                                    for (int row = 0; row < chf.SelectedObjects.Rows.Count; row++)
                                    {
                                        orders.Add(chf.SelectedObjects.GetValue("DocEntry", row));
                                    }

                                    OpenOperationsSelector(orders, itemEvent);

                                    return;
                                }
                        }

                        // Every selected order DocEntry goes into the action, and DoAction fills
                        // the bean from all of them in one call.
                        for (int row = 0; row < chf.SelectedObjects.Rows.Count; row++)
                        {
                            action.AddManufacturingOrderDocEntry(chf.SelectedObjects.GetValue("DocEntry", row));
                        }

                        action.DoAction(ref udo);

                        (udo as API.Documents.PickReceipt.PickReceipt).FillAllUserDataSource(frm);
                        udo.LoadToForm(frm);
                        if (frm.Mode == BoFormMode.fm_OK_MODE)
                        {
                            frm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Opens a multi-select list of the operations of the given orders, whose result comes back
        /// as MOR_OPR. Placeholder {0} is the DocEntry IN list, {1} to {4} are the operation status
        /// labels, and {5} to {7} are the issue status labels. Only operations whose status is not
        /// FI and that have a CP or SC line with issue type M are listed.
        /// </summary>
        private void OpenOperationsSelector(List<int> docentrys, PItemEvent itemevent)
        {
            DataSelectorForm.MultipleSelection = true;

            // The last column uses the summed U_Result minus U_ActualQty of the linked CP and SC
            // lines. A value at or below zero shows {7}. Otherwise it shows {5} when no pick
            // receipt line references those lines and {6} when some do.
            string query = @"select t1.""DocNum"",t0.""DocEntry"",t0.""U_LineNum"", t0.""U_OprCode"",t2.""U_OprName"",

case t0.""U_Status""
when 'ST' then '{1}'
when 'NS' then '{2}'
when 'HO' then '{3}'
else '{4}' end
,t0.""U_OprSequence"" ,
case 
 
when (sum(isnull(t4.""U_Result"",0))+sum(isnull(t5.""U_Result"",0))  )-(sum(isnull(t4.""U_ActualQty"",0))+sum(isnull(t5.""U_ActualQty"",0)))<=0 then '{7}' else 
case 
sum(case isnull(t7.""DocEntry"",0)  when 0 then 0 else 1 end)  + sum(case isnull(t6.""DocEntry"",0)  when 0 then 0 else 1 end) when 0 then '{5}'else '{6}' end
end 
from ""@DORBEFEN_MOR12"" T0 
inner join ""@DORBEFEN_OMOR"" t1 on t0.""DocEntry""=t1.""DocEntry""
inner join ""@DORBEFEN_OOPR"" t2 on t0.""U_OprCode""=t2.""U_OprCode""
inner join ""@DORBEFEN_MOR14"" t3 on t0.""DocEntry""=t3.""DocEntry"" and t0.""U_OprCode""=t3.""U_OprCode"" and t3.""U_Direction""='O' and t0.""U_RtgOprCode""=t3.""U_RtgOprCode""

left outer join ""@DORBEFEN_MOR1"" t4 on t0.""DocEntry""=t4.""DocEntry"" and t3.""U_ItemType""='CP' and t3.""U_BaseLine""=t4.""U_LineNum"" and t3.""U_ItemCode""=t4.""U_ItemCode""
left outer join ""@DORBEFEN_MOR4"" t5 on t0.""DocEntry""=t5.""DocEntry"" and t3.""U_ItemType""='SC' and t3.""U_BaseLine""=t5.""U_LineNum"" and t3.""U_ItemCode""=t5.""U_ItemCode""
left outer join ""@DORBEFEN_PRE1"" t6 on t6.""U_BaseEntry""=t0.""DocEntry"" and t6.""U_BaseLineNo"" =t4.""U_LineNum"" and t6.""U_BaseRef"" ='CP' and  t4.""U_ItemCode""=t6.""U_ItemCode""
left outer join ""@DORBEFEN_PRE1"" t7 on t7.""U_BaseEntry""=t0.""DocEntry"" and t7.""U_BaseLineNo"" =t5.""U_LineNum"" and t7.""U_BaseRef"" ='SC' and t5.""U_ItemCode""=t7.""U_ItemCode""
where t0.""U_Status""<>'FI' and (t4.""U_IssueType""='M' or t5.""U_IssueType""='M' )   and t0.""DocEntry"" in ({0})
group by t1.""DocNum"",t0.""DocEntry"",t0.""U_LineNum"", t0.""U_OprCode"",t2.""U_OprName"",t0.""U_Status"",t0.""U_OprSequence""  ";

            // HANA has no isnull, so every occurrence is replaced with ifnull before the text is
            // formatted.
            if (Connection.ConnectionHolder.DbType == DatabaseType.HANADB)
            {
                query = query.Replace("isnull", "ifnull");
            }
            DataSelectorForm.FormUid = itemevent.FormUID;

            // string.Format fills the placeholders. The query text must contain no other braces,
            // or formatting fails.
            DataSelectorForm.DataTable = string.Format(query
                                                     , SqlQueryManager.GenerateSqlInStatment(docentrys)
                                                     , Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusST")
                                                     , Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusNS")
                                                     , Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusHO")
                                                     , Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusFI")
                                                     , Translation.GetTranslatedMessage("DORBEFEN_MOR_OprIssStatNP")
                                                     , Translation.GetTranslatedMessage("DORBEFEN_MOR_OprIssStatP")
                                                     , Translation.GetTranslatedMessage("DORBEFEN_MOR_OprIssStatC"));
            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_PORSEL_OperationsTitle");
            DataSelectorForm.InfoMessage = string.Empty;
            DataSelectorForm.GridCaptions = new string[] {
                Translation.GetTranslatedMessage("DORBEFEN_PORSEL_DocNum"),
                "DocEntry",
                "U_LineNum",
                Translation.GetTranslatedMessage("DORBEFEN_PORSEL_OprCode"),
                Translation.GetTranslatedMessage("DORBEFEN_PORSEL_OprName"),
                Translation.GetTranslatedMessage("DORBEFEN_PORSEL_Status"),
                Translation.GetTranslatedMessage("DORBEFEN_PORSEL_Squence"),
                Translation.GetTranslatedMessage("DORBEFEN_PORSEL_OprStatus")
                 };

            // Eight flags line up with eight captions. DocEntry and U_LineNum are hidden but still
            // returned, and CopyFromOperation reads them.
            DataSelectorForm.GridVisibles = new bool[] { true, false, false, true, true, true, true, true };
            DataSelectorForm.AutoCallWhenOneResult = false;
            DataSelectorForm.MultipleSelection = true;
            DataSelectorForm.OpenForm("MOR_OPR", itemevent);
        }

        /// <summary>
        /// Has no body, so the call at the end of OnItemPressedAfter has no effect.
        /// </summary>
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// The handler serves only forms whose type is DORBEFEN_PickReceipt.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_PickReceipt";
        }

        /// <summary>
        /// Does nothing for the events passed to it.
        /// </summary>
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Fills the form's Sub data table with one row per substitute, after clearing old rows,
        /// and opens it in a multi-select data selector under the given CFL id. The SubCode,
        /// SubRevCode and ReqQty columns are read back in OnDataSelectionAfter. The in-stock
        /// caption shows the warehouse code.
        /// </summary>
        private void OpenDataSelectorForm(Form form, List<SubstituteTools.Substitute> substitutes, string whsCode, string cflId, PItemEvent itemEvent)
        {
            SAPbouiCOM.DataTable table = form.DataSources.DataTables.Item("Sub");

            DataRows rows = table.Rows;
            rows.Clear();

            foreach (SubstituteTools.Substitute sub in substitutes)
            {
                rows.Add();
                int index = rows.Count - 1;
                table.SetValue("SubCode", index, sub.ItemCode);
                table.SetValue("SubRevCode", index, sub.RevisionCode);
                table.SetValue("Type", index, sub.Type);
                table.SetValue("Ratio", index, sub.Ratio);
                table.SetValue("InStock", index, sub.InStock);
                table.SetValue("ReqQty", index, sub.RequiredQuantity);
            }

            DataSelectorForm.DataTable = table;
            DataSelectorForm.MultipleSelection = true;
            DataSelectorForm.InfoMessage = "";
            DataSelectorForm.FormUid = form.UniqueID;
            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_Title");
            DataSelectorForm.GridCaptions = new string[] {
                Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteCode"),
                Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteRevCode"),
                Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteType"),
                Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteRatio"),
                Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteInStock", whsCode),
                Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteReqQty")};
            DataSelectorForm.OpenForm(cflId, itemEvent);
        }

        /// <summary>
        /// Asks about each inventory limit warning with Yes, Yes to all and No. Yes continues to
        /// the next warning, and Yes to all continues without asking again. No returns false with
        /// that warning's text in message. Each answer is echoed to the status bar. With three
        /// warnings answered Yes and then Yes to all, the third is not shown, and the method
        /// returns true.
        /// </summary>
        internal static bool ValidateInventoryLimits(IPickReceipt udo, out string message)
        {
            message = "";

            var warnings = (udo as API.Documents.PickReceipt.PickReceipt).ValidateInventoryLimit().GetWarnings();

            var yesToAll = false;

            foreach (Error warning in warnings)
            {
                if (!yesToAll)
                {
                    string clickButton = "";

                    var yes = Translation.GetTranslatedMessage("Yes");
                    var yesToAllText = Translation.GetTranslatedMessage("YesToAll");
                    var no = Translation.GetTranslatedMessage("No");
                    var text = string.Format("{0} {1}", warning.Message, Translation.GetTranslatedMessage("PickQtyLimitWarningContinue"));

                    int res = Connection.ConnectionHolder.Application.MessageBox(text, 1, yes, yesToAllText, no);

                    var cancel = false;
                    // Here cancel is true for the two answers that continue. Any other result,
                    // including 3, leaves it false and stops the same way as No.
                    switch (res)
                    {
                        case 1:
                            clickButton = yes;
                            cancel = true;
                            break;

                        case 2:
                            yesToAll = true;
                            clickButton = yesToAllText;
                            cancel = true;
                            break;

                        case 3:
                            cancel = false;
                            clickButton = no;
                            break;
                    }

                    Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0} = {1}", text, clickButton), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);

                    if (!cancel)
                    {
                        message = warning.Message;

                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Maps form UID to the 0-based required line chosen for substitution. The shown code adds
        /// and overwrites entries but never removes one.
        /// </summary>
        private static Dictionary<string, int> SubstituteRowNo = new Dictionary<string, int>(1);
    }
}
