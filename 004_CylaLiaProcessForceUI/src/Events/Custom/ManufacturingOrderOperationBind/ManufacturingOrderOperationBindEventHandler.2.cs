/*
 * Handles button presses on the form that binds manufacturing order component inputs and outputs
 * to routing operations. After a press, the add, delete and clear buttons update the selected
 * input or output items, and clicks in the time-calculation column of either grid are passed on.
 * Before button "1" is pressed in update mode, each component group must have ratios summing to
 * about 1 and quantities summing to about the component's full quantity. If a group fails, a
 * status message is shown, a report opens and the press is cancelled. If every group passes, the
 * order held for this form under "udo" takes the data table values and is loaded back into the
 * parent form.
 */
using System;
using System.IO;
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Types;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.Core;
using CylaLia.ProcessForce.API.Documents.Costing;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using SAPbouiCOM;

using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Documents.User_Defined_Objects.OperationLogEntryPropertiesForReport;
using CylaLia.ProcessForce.Data.Module.DataProviders;
using CylaLia.ProcessForce.Infrastructure.Router;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using DateTime = System.DateTime;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [EnableEvent("DORBEFEN_MOROpBind")]
    partial class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Dispatches on the pressed item's UID after SAP has handled the press; other UIDs are
        /// ignored.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form;
            string item = itemEvent.ItemUID;
            switch (item)
            {
                case "AddInBtn":
                    form = itemEvent.CurrentForm;
                    AddItemToSelectedItemsIN(form);
                    // The image path is built from the process's current directory, so it resolves
                    // only when that directory holds UI\Images.
                    var InPictbox = form.Items.Item("AddInBtn").Specific as PictureBox;
                    InPictbox.Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\add.bmp");
                    break;

                case "AddOutBtn":
                    form = itemEvent.CurrentForm;
                    AddItemToSelectedItemsOUT(form);
                    var OutPictbox = form.Items.Item("AddOutBtn").Specific as PictureBox;
                    OutPictbox.Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\add.bmp");
                    break;

                case "DelInBtn":
                    form = itemEvent.CurrentForm;
                    DelItemToSelectedItemsIN(form);
                    var InPictbox2 = form.Items.Item("DelInBtn").Specific as PictureBox;
                    InPictbox2.Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\del.bmp");
                    break;

                case "DelOutBtn":
                    form = itemEvent.CurrentForm;
                    DelItemToSelectedItemsOUT(form);
                    var OutPictbox2 = form.Items.Item("DelOutBtn").Specific as PictureBox;
                    OutPictbox2.Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\del.bmp");
                    break;

                case "ClrInBtn":
                    form = itemEvent.CurrentForm;
                    ClarSelectedInItems(form);
                    break;

                case "ClrOutBtn":
                    form = itemEvent.CurrentForm;
                    ClarSelectedOutItems(form);
                    break;

                // Both grids share one handler, which fires only for the U_InTimeCalc column and
                // skips negative row indexes.
                case "OBSelInGrd":
                case "OBSelOutGr":

                    if (itemEvent.ColUID == "U_InTimeCalc" && itemEvent.Row >= 0)
                    {
                        TimeCalculationCbChecked(FormUID, itemEvent);
                    }
                    break;
            }
        }

        /// <summary>
        /// Each tuple gives a routing code, an item type and a base line, and the matching filled
        /// rows share that component's ratio and quantity evenly.
        /// </summary>
        private void CalculateRatioAuto(IManufacturingOrder mor, List<Tuple<string, ManufacturingComponentType, int>> ratiosToCalculate)
        {
            string currentMethod = string.Empty;

            // When CanAutoCalcRatio rejects the method, no row is changed.
            if (!ItemUtils.CanAutoCalcRatio(currentMethod))
            {
                return;
            }


            foreach (Tuple<string, ManufacturingComponentType, int> ratioToCalculate in ratiosToCalculate)
            {
                // Only rows that report themselves filled and match all three tuple values take
                // part.
                List<IManufacturingOrderRoutingOperationInputOutput> elementsWithProperties =
                    mor.RoutingOperationInputOutput
                    .Where(q => (q as ManufacturingOrderRoutingOperationInputOutput).IsRowFilled()
                    && q.U_RtgCode == ratioToCalculate.Item1
                    && q.U_ItemType == ratioToCalculate.Item2
                    && q.U_BaseLine == ratioToCalculate.Item3)
                    .ToList();

                int count = elementsWithProperties.Count();

                if (count == 0)
                {
                    continue;
                }

                IManufacturingOrderRoutingOperationInputOutput element = elementsWithProperties.FirstOrDefault();

                if (element == null)
                {
                    continue;
                }

                int prec = ItemUtils.GetQuantity_Precision(currentMethod);

                decimal fullQuantity = (decimal)mor.GetFullQuantityOfMOComponent((element.U_ItemType).ToString(), element.U_BaseLine);
                // The even share is floored to the quantity precision. With 3 rows and precision
                // 2, 1/3 gives 0.33; with a full quantity of 10, each share is 3.30.
                decimal ratio_New = ItemUtils.FloorValueToPrecision((decimal)(1d / count), prec);
                decimal quantity_New = ItemUtils.FloorValueToPrecision(fullQuantity * ratio_New, prec);

                // These running remainders let the last row absorb the flooring loss. With 3 rows
                // the ratios become 0.33, 0.33, 0.34 and the quantities 3.30, 3.30, 3.40, so the
                // totals come to exactly 1 and 10.
                decimal ratioSum = 1M, qtySum = fullQuantity;
                int i = 0;

                // Rows are ordered by operation code, so the remainder always goes to the row with
                // the highest code.
                foreach (IManufacturingOrderRoutingOperationInputOutput moro in elementsWithProperties.OrderBy(x => x.U_RtgOprCode))
                {
                    i++;
                    bool isLast = i == count;

                    ratioSum -= ratio_New;
                    moro.U_Ratio = (double)(ratio_New + (isLast ? ratioSum : 0M));

                    qtySum -= quantity_New;
                    moro.U_Quantity = (double)(Math.Round(quantity_New + (isLast ? qtySum : 0M), prec));
                }
            }
        }

        /// <summary>
        /// OnOkClick runs only when validation passes. Validation itself cancels the event when it
        /// fails.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                if (ValidateIfRatioEqualsOneOrQuantityEqualsFullQuantity(itemEvent.CurrentForm))
                {
                    OnOkClick(itemEvent);
                }
            }
        }

        /// <summary>
        /// Returns true without checking unless the form is in update mode.
        /// </summary>
        private bool ValidateIfRatioEqualsOneOrQuantityEqualsFullQuantity(SAPbouiCOM.Form form)
        {

            if ((form).Mode == BoFormMode.fm_UPDATE_MODE)
            {
                // minQty sets the tolerance on both sides. For example, 0.01 accepts ratio sums
                // from 0.99 to 1.01.
                decimal minQty = ItemUtils.GetMinQuantityValue("");
                decimal qtyMinL = 1 - minQty;
                decimal qtyMinU = 1 + minQty;
                var mor = CylaLia.Core.UI.Tools.FormDataHolder.GetResource(form.UniqueID, "udo");
                // The group key joins item type, base line and routing code with "%%", so each
                // group holds one component's rows within one routing.
                var groupedProperties = ((IManufacturingOrder)mor).RoutingOperationInputOutput.GroupBy(x => $"{x.U_ItemType}%%{x.U_BaseLine}%%{x.U_RtgCode}").ToList();

                for (int i = 0; i < groupedProperties.Count; i++)
                {
                    var p = groupedProperties[i];
                    var element = p.FirstOrDefault();
                    // A group is skipped when its first row's item is phantom according to
                    // CostingTools.
                    if (element != null && !CostingTools.IsPhantom(string.Empty, element.U_ItemCode))
                    {
                        decimal fullQuantity = (decimal)((IManufacturingOrder)mor).GetFullQuantityOfMOComponent((element.U_ItemType).ToString(), element.U_BaseLine);
                        decimal ratioSum = (decimal)p.Sum(x => x.U_Ratio);
                        // The ratio check runs before the quantity check. The first failing group
                        // ends the loop, so only one problem is reported per press.
                        if (ratioSum > qtyMinU || ratioSum < qtyMinL)
                        {
                            ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_SumIsNotEqual2", element.U_ItemCode, element.U_ItemType, element.U_BaseLine), BoMessageTime.bmt_Medium, true);
                            // The report is opened with the first row of the failing group and the
                            // full quantity, so the user can see every operation for that
                            // component.
                            OpenAllOperationsForComponentReport(form.UniqueID, fullQuantity, null, -1, (IManufacturingOrder)mor, element.U_IOOprCode, element.U_BaseLine, element.U_ItemType, element.U_RtgCode);
                            // Setting bubble to false stops SAP from processing the OK press.
                            SetBubbleEvent(false);
                            return false;
                        }
                        decimal qtySum = (decimal)p.Sum(x => x.U_Quantity);
                        int qtyPrecision = ItemUtils.GetQuantity_Precision(string.Empty);

                        // The quantity band is rounded to precision. A full quantity of 10 with
                        // minQty 0.01 at precision 2 accepts sums from 9.99 to 10.01.
                        decimal qtyL = Math.Round(fullQuantity - minQty, qtyPrecision);
                        decimal qtyU = Math.Round(fullQuantity + minQty, qtyPrecision);

                        if (qtySum < qtyL || qtySum > qtyU)
                        {
                            ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_QtyIsNotEqual2", element.U_ItemCode, element.U_ItemType, element.U_BaseLine), BoMessageTime.bmt_Medium, true);
                            OpenAllOperationsForComponentReport(form.UniqueID, fullQuantity, null, -1, (IManufacturingOrder)mor, element.U_IOOprCode, element.U_BaseLine, element.U_ItemType, element.U_RtgCode);
                            SetBubbleEvent(false);
                            return false;
                        }
                    }

                }
            }
            return true;
        }

        /// <summary>
        /// Does nothing outside update mode. Otherwise it copies the grid data into the order first
        /// and only then looks up the parent form.
        /// </summary>
        private void OnOkClick(PItemEvent itemEvent)
        {
            if (itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                DataSource ds = (itemEvent.CurrentForm).DataSources;
                DataTables dts = ds.DataTables;
                UserDataSources uds = ds.UserDataSources;
                DataTable dt = dts.Item("OBPprpDT");
                // FatherUID holds the unique ID of the form that opened this one.
                string fatherUID = uds.Item("FatherUID").Value.Trim();
                SetValuesToProperties(dt, itemEvent.FormUID);
                Form form = null;
                // Forms.Item throws when no open form has that ID. The exception is swallowed,
                // form stays null and nothing is loaded back.
                try
                {
                    form = ConnectionHolder.Application.Forms.Item(fatherUID);
                }
                catch
                {
                    //do nothing
                }
                if (form != null)
                {
                    UIUDOBean mor = CylaLia.Core.UI.Tools.FormDataHolder.GetResource(itemEvent.FormUID, "udo");
                    // Operation results are recalculated only when the held resource is the
                    // concrete ManufacturingOrder type.
                    if (mor is CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder)
                    {
                        (mor as CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder)
                            .RecalculateOperationResult(false);
                    }
                    mor.LoadToForm(form);
                    // A parent in OK mode is switched to update mode, so it no longer shows as
                    // unchanged after the order is loaded into it.
                    if (form.Mode == BoFormMode.fm_OK_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
        }
    }
}
