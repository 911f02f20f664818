/*
 * Validates and handles presses and clicks on the bill-of-materials technology form before the
 * client acts on them. When the item with UID "1" is pressed in update mode, the form is loaded
 * into a bill-of-materials document and its filled routing input/output rows are grouped per
 * component line and routing. Each group's ratios must sum to about 1 and its quantities to about
 * the component's full quantity, or the press is cancelled. Link items open related forms. Tab
 * presses in archive or view mode enable that tab's combo boxes, and clicks block the default-flag
 * columns on the last routing row and swap button pictures.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using SAPbouiCOM;
using System;
using System.IO;
using System.Linq;
using ApiUI = CylaLia.ProcessForce.API.UI;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
    public class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs before the pressed item's default action. SetBubbleEvent(false) cancels that
        /// action, which is how a failed check stops the save.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                // Item code and revision are read on every press, though only the link branches
                // use them.
                string itemCode = (form.Items.Item("7").Specific as EditText).Value.Trim();
                string revision = (form.Items.Item("13").Specific as ComboBox).Value.Trim();

                // Item "1" is the form's main button, so the checks run only when saving changes
                // to an existing record.
                if (itemEvent.ItemUID.Equals("1") && form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    // The same tolerance bounds both checks. With a tolerance of 0.001, the ratio
                    // sum must lie in [0.999, 1.001].
                    var minQuantityValue = ItemUtils.GetMinQuantityValue();
                    decimal lowerBound = 1 - minQuantityValue;
                    decimal upperBound = 1 + minQuantityValue;

                    // An empty document is filled from the form, so the checks see edits that are
                    // not yet saved.
                    IBillOfMaterial bom = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials);
                    (bom as UIUDOBean).LoadFromForm(form);

                    // Rows sharing item type, base line and routing code form one group. This is
                    // the set of operations a single component line is split across within one
                    // routing, keyed by a string such as type%%3%%R1.
                    var technologies = bom.RoutingsOperationInputOutput.Where(q => (q as BillOfMaterialRoutingOperationInputOutput).IsRowFilled())
                        .GroupBy(x => $"{x.U_ItemType}%%{x.U_BaseLine}%%{x.U_RtgCode}").ToList();

                    for (var i = 0; i < technologies.Count; i++)
                    {
                        var technology = technologies[i];
                        // The first row supplies the identity shared by the group, plus the item
                        // code and operation code used in the message and report.
                        var mainI0 = technology.FirstOrDefault();
                        if (mainI0 != null)
                        {
                            // Target quantity for this component line, against which the group's
                            // split quantities are compared.
                            var allTechQuantity = (decimal)bom.GetFullQuantityOfMOComponent(mainI0.U_ItemType.ToString(), mainI0.U_BaseLine);
                            var sumRatio = technology.Sum(x => (decimal)x.U_Ratio);

                            // Example: ratios 0.5, 0.3 and 0.2 sum to 1.0 and pass, while 0.5 and
                            // 0.4 sum to 0.9 and fail.
                            if (sumRatio < lowerBound || sumRatio > upperBound)
                            {
                                ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage(
                                    "DORBEFEN_OperationBindAllOperationForComponent_SumIsNotEqual2",
                                    mainI0.U_ItemCode, mainI0.U_ItemType, mainI0.U_BaseLine), BoMessageTime.bmt_Medium, true);

                                // Shows all operations bound to this component so the user can see
                                // which split does not add up.
                                OpenAllOperationsForComponentReport(itemEvent.CurrentForm.UniqueID, allTechQuantity, null, -1, bom, mainI0.U_IOOprCode, mainI0.U_BaseLine, mainI0.U_ItemType,
                                    mainI0.U_RtgCode);
                                // The save is cancelled and the loop stops, so only the first
                                // failing group is reported per press.
                                SetBubbleEvent(false);
                                break;
                            }

                            var sumQty = technology.Sum(x => (decimal)x.U_Quantity);

                            var quantityPrecision = ItemUtils.GetQuantity_Precision();
                            // Bounds are rounded to quantity precision, which can collapse the
                            // tolerance. With a full quantity of 10, tolerance 0.001 and precision
                            // 2, both bounds become 10.00, so the quantities must sum to exactly
                            // 10.00.
                            var qtyLowerBound = Math.Round(allTechQuantity - minQuantityValue, quantityPrecision);
                            var qtyUpperBoud = Math.Round(allTechQuantity + minQuantityValue, quantityPrecision);

                            // Checked only after the ratios pass, so one group never produces both
                            // messages.
                            if (sumQty < qtyLowerBound || sumQty > qtyUpperBoud)
                            {
                                ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage(
                                    "DORBEFEN_OperationBindAllOperationForComponent_QtyIsNotEqual2",
                                    mainI0.U_ItemCode, mainI0.U_ItemType, mainI0.U_BaseLine), BoMessageTime.bmt_Medium, true);
                                OpenAllOperationsForComponentReport(itemEvent.CurrentForm.UniqueID, allTechQuantity, null, -1, bom, mainI0.U_IOOprCode, mainI0.U_BaseLine, mainI0.U_ItemType,
                                    mainI0.U_RtgCode);
                                SetBubbleEvent(false);
                                break;
                            }
                        }
                    }
                }
                else if (itemEvent.ItemUID.Equals("lnkButton"))
                {
                    // An empty code means no bill of materials exists for this item and revision,
                    // and nothing is opened.
                    if (!string.IsNullOrEmpty(GetBomCode(itemCode, revision)))
                    {
                        ApiUI.FormOpener.OpenBillOfMaterials(itemCode, revision, false);
                        SetBubbleEvent(false);
                    }
                    // Runs whether or not a form was opened, so this link never performs its
                    // default action.
                    SetBubbleEvent(false);

                }
                else if (itemEvent.ItemUID.Equals("lnkBOM"))
                {
                    // This link does not cancel bubbling, so the default action still runs after
                    // the form opens.
                    ApiUI.FormOpener.OpenItemDetails(itemCode);
                }


                // In archive and view modes, pressing a tab enables its combo boxes. The same
                // pattern repeats for the tabs below.
                if (form.Mode == BoFormMode.fm_ARCHIVE_MODE ||
                    form.Mode == BoFormMode.fm_VIEW_MODE)
                {
                    if (itemEvent.ItemUID == "RtTab2")
                    {
                        // Freezing suppresses redraws while several items change. The finally
                        // block unfreezes and releases the COM references even if enabling throws.
                        form.Freeze(true);
                        Items items = form.Items;
                        Item rtgOPCbx = form.Items.Item("rtgOPCbx");
                        Item operOPCbx = form.Items.Item("operOPCbx");
                        try
                        {

                            rtgOPCbx.Enabled = true;
                            operOPCbx.Enabled = true;
                        }
                        finally
                        {
                            Memory.ReleaseComObject(operOPCbx, rtgOPCbx, items);
                            form.Freeze(false);
                        }
                    }
                }


                // Same pattern for the third routing tab, with three combo boxes.
                if (form.Mode == BoFormMode.fm_ARCHIVE_MODE ||
                    form.Mode == BoFormMode.fm_VIEW_MODE)
                {
                    if (itemEvent.ItemUID == "RtTab3")
                    {
                        form.Freeze(true);
                        Items items = form.Items;
                        Item rtgRPCbx = form.Items.Item("rtgRPCbx");
                        Item operRPCbx = form.Items.Item("operRPCbx");
                        Item resRPCbx = form.Items.Item("resRPCbx");
                        try
                        {

                            rtgRPCbx.Enabled = true;
                            operRPCbx.Enabled = true;
                            resRPCbx.Enabled = true;
                        }
                        finally
                        {
                            Memory.ReleaseComObject(resRPCbx, operRPCbx, rtgRPCbx, items);
                            form.Freeze(false);
                        }
                    }
                }
                // Same pattern for the fourth routing tab, with a single combo box.
                if (form.Mode == BoFormMode.fm_ARCHIVE_MODE ||
                    form.Mode == BoFormMode.fm_VIEW_MODE)
                {
                    if (itemEvent.ItemUID == "RtTab4")
                    {
                        form.Freeze(true);
                        Items items = form.Items;
                        Item rtgInCbx = form.Items.Item("rtgInCbx");
                        try
                        {
                            rtgInCbx.Enabled = true;
                        }
                        finally
                        {
                            Memory.ReleaseComObject(rtgInCbx, items);
                            form.Freeze(false);
                        }
                    }
                }

                // Same pattern for the first tab in the OB group.
                if (form.Mode == BoFormMode.fm_ARCHIVE_MODE ||
                    form.Mode == BoFormMode.fm_VIEW_MODE)
                {
                    if (itemEvent.ItemUID == "OBTab1")
                    {
                        form.Freeze(true);
                        Items items = form.Items;
                        Item rtgOBCbx = form.Items.Item("rtgOBCbx");
                        Item oprOBCbx = form.Items.Item("oprOBCbx");
                        try
                        {
                            rtgOBCbx.Enabled = true;
                            oprOBCbx.Enabled = true;
                        }
                        finally
                        {
                            Memory.ReleaseComObject(oprOBCbx, rtgOBCbx, items);
                            form.Freeze(false);
                        }

                    }
                }

                // Same pattern for the second tab in the OB group, with four combo boxes.
                if (form.Mode == BoFormMode.fm_ARCHIVE_MODE ||
                form.Mode == BoFormMode.fm_VIEW_MODE)
                {
                    if (itemEvent.ItemUID == "OBTab2")
                    {
                        form.Freeze(true);
                        Items items = form.Items;
                        Item rtgOBPCbx = form.Items.Item("rtgOBPCbx");
                        Item OBPoprCbx = form.Items.Item("OBPoprCbx");
                        Item OBDirCbx = form.Items.Item("OBDirCbx");
                        Item OBItmCbx = form.Items.Item("OBItmCbx");

                        try
                        {
                            rtgOBPCbx.Enabled = true;
                            OBPoprCbx.Enabled = true;
                            OBDirCbx.Enabled = true;
                            OBItmCbx.Enabled = true;
                        }
                        finally
                        {
                            Memory.ReleaseComObject(OBItmCbx, OBDirCbx, OBPoprCbx, rtgOBPCbx, items);
                            form.Freeze(false);
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The first argument is passed as an empty string. The caller treats a null or empty
        /// result as no bill of materials.
        /// </summary>
        private string GetBomCode(string Itemcode, string Revision)
        {
            return API.Tools.ItemUtils.Technology.GetBomCode(string.Empty, Itemcode, Revision);
        }

        /// <summary>
        /// Only the item code is passed, so this asks about the item regardless of revision.
        /// </summary>
        private bool IsItemBillOfMaterials(string itemCode)
        {
            return API.Tools.ItemUtils.Technology.BillOfMaterialExists(string.Empty, itemCode);
        }

        /// <summary>
        /// Runs before a click is processed. It cancels some clicks and swaps pictures to their
        /// pressed-state images.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Matrix rows are 1-based, so a row equal to the data source's size is the last
                // row. Clicks on the default-flag column there are cancelled.
                if (itemEvent.ItemUID == "Routings" && itemEvent.ColUID == "IsDefCol" && itemEvent.Row > 0 &&
                    itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_BOM11").Size == itemEvent.Row)
                {
                    SetBubbleEvent(false);
                }
                
                // Same rule for the second default-flag column.
                if (itemEvent.ItemUID == "Routings" && itemEvent.ColUID == "IsRUDfCol" && itemEvent.Row > 0 &&
                    itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_BOM11").Size == itemEvent.Row)
                {
                    SetBubbleEvent(false);
                }
                
                // Image paths are built from the process's current directory, so that directory
                // must hold the UI\Images folder for the pictures to load.
                if (itemEvent.ItemUID == "AddInPct")
                {
                    (itemEvent.CurrentForm.Items.Item("AddInPct").Specific as PictureBox).Picture =
                        Path.Combine(Environment.CurrentDirectory, @"UI\Images\add2.bmp");
                }
                else if (itemEvent.ItemUID == "AddOutPct")
                {
                    (itemEvent.CurrentForm.Items.Item("AddOutPct").Specific as PictureBox).Picture =
                        Path.Combine(Environment.CurrentDirectory, @"UI\Images\add2.bmp");
                }
                else if (itemEvent.ItemUID == "DelInPct")
                {
                    (itemEvent.CurrentForm.Items.Item("DelInPct").Specific as PictureBox).Picture =
                        Path.Combine(Environment.CurrentDirectory, @"UI\Images\del2.bmp");
                }
                else if (itemEvent.ItemUID == "DelOutPct")
                {
                    (itemEvent.CurrentForm.Items.Item("DelOutPct").Specific as PictureBox).Picture =
                        Path.Combine(Environment.CurrentDirectory, @"UI\Images\del2.bmp");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
