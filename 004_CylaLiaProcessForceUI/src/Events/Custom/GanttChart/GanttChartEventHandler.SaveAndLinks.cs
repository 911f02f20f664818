/*
 * Writes the results of a Gantt scheduling session back into manufacturing orders and resource
 * calendars, and opens business forms for items clicked on the chart. SaveManufacturingOrders goes
 * through each manufacturing order in the package. For each one it gets a cached or freshly loaded
 * document and passes it, with that order's uncreated normalization rows and a BOM list shared by
 * all orders, to FillManufacturingOrderFromGantData. It then calls UpdateCalendars to rewrite each
 * resource calendar's working-hour exceptions from the package. AddNormalizationsObject creates
 * planning normalization documents, and OpenForm, helped by GetCodeFor, maps a chart column type
 * and key to the matching form.
 */
using CylaLia.Core.Attributes;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Functional;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.PlanningNormalization;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources;
using CylaLia.ProcessForce.Gantt.NEW.GanttChartApp.Data;
using CylaLia.Core.Exceptions;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;

namespace CylaLia.ProcessForce.UI.Events.Custom.GanttChart
{
    partial class GanttChartEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Saves every manufacturing order in the package and then the calendars, showing a
        /// progress bar and a success message on the status bar; errors are reported and never
        /// rethrown, and the progress bar is disposed in the finally block on every path.
        /// </summary>
        private void SaveManufacturingOrders(SchedulingDataPackage package, string FormUID)
        {
            // The bar's maximum is the order count plus one, so an empty package still gives a
            // maximum of 1.
            ProgressBarManager progress =
                new ProgressBarManager(ConnectionHolder.Application, Translation.GetTranslatedMessage("DORBEFEN_SavigMorDataGant"),
                package.ManufacturingOrders.Count + 1);
            try
            {
                // Created once and passed to each fill call, so bills of materials loaded for one
                // order can be reused by later orders in the same save.
                List<IBillOfMaterial> bomCache = new List<IBillOfMaterial>();
                // Only normalization rows not yet created are kept; this list is filtered again
                // per order by BaseEntry.
                var normalizations = package.NormalizationData.Where(p => p.Created == false).ToList();
                // Starts at -1 so the increment at the top of the loop gives 0 for the first
                // order; this zero-based position is shown in the error message.
                int index = -1;
                foreach (var item in package.ManufacturingOrders)
                {
                    // A fresh dictionary for each order, so entries from one order never reach the
                    // next.
                    var dict = new Dictionary<string, int>();
                    index++;
                    var thisMorNormalization = normalizations.Where(p => p.BaseEntry == item.DocEntry).ToList();
                    try
                    {
                        // First looks for a copy of the document held for this form, keyed by the
                        // trimmed DocEntry text.
                        IManufacturingOrder mo = (IManufacturingOrder)FormDataHolder.GetResource(FormUID, item.DocEntry.ToString().Trim());
                        if (mo == null)
                        {
                            // Not held for the form, so a new document object is created and
                            // loaded from the database by DocEntry.
                            mo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                            mo.GetByKey(item.DocEntry.ToString());
                        }
                        else
                        {
                            // A held copy that UDOLogManager reports as overwritten is replaced by
                            // a fresh load, so the Gantt data is applied to the current stored
                            // version.
                            if (UDOLogManager.IsOverwrited(mo as UDOBean))
                            {
                                mo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                                mo.GetByKey(item.DocEntry.ToString());
                            }
                        }
                        FillManufacturingOrderFromGantData(item, dict, thisMorNormalization, mo, bomCache);
                    }
                    catch (Exception ex)
                    {
                        // A failure on one order is shown with its position and item code, and the
                        // loop moves on, so the remaining orders are still saved.
                        ExceptionHandler.RegisterErrorAndDisplay(Translation.GetTranslatedMessage("DORBEFEN_MORSAVINGERROR", index, item.ItemCode, ex.Message), true, ex);
                        continue;
                    }
                }
                // Runs after the order loop even when some orders failed, because per-order errors
                // are caught inside the loop.
                UpdateCalendars(package);
                progress.Stop();
                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_GanttMorSaved"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Success);
            }
            catch (Exception ex) { ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex); }
            finally { progress?.Dispose(); }
        }

        /// <summary>
        /// For each calendar model, loads the resource's calendar, removes the exceptions the
        /// package will write again, appends the package's exceptions and saves the calendar once.
        /// </summary>
        private static void UpdateCalendars(SchedulingDataPackage package)
        {
            foreach (CalendarModel calendar in package.Callendars)
            {
                IResourceCalendar cal = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ResourceCalendar);
                cal.GetByResourceCode(calendar.Resource);
                // Walks backwards so deleting a row never shifts the rows still to be checked.
                for (int n = cal.WorkingHoursExceptions.Count - 1; n >= 0; n--)
                {
                    cal.WorkingHoursExceptions.SetCurrentLine(n);
                    // A stored row matches when its date equals a package exception date and some
                    // interval of that exception has the same start and end time of day. For
                    // example, a stored 08:00–12:00 row whose date and times are in the package is
                    // deleted here and written again below.
                    var dateWithTimeInterval = calendar.Exceptions.Any(a => a.dateTime == cal.WorkingHoursExceptions.U_Date && a.calendarTimeIntervals.Any(b => b.StartDate.TimeOfDay == cal.WorkingHoursExceptions.U_FromTime.TimeOfDay && b.EndDate.TimeOfDay == cal.WorkingHoursExceptions.U_ToTime.TimeOfDay));
                    if (dateWithTimeInterval)
                        cal.WorkingHoursExceptions.DelRowAtPos(n);
                }
                // Moves to the last line. Add is called only when that line holds a real date, not
                // MinValue or MaxValue, so the writes below go to a fresh line and not over an
                // existing exception.
                cal.WorkingHoursExceptions.SetCurrentLine(cal.WorkingHoursExceptions.Count - 1);
                if (cal.WorkingHoursExceptions.U_Date != DateTime.MinValue && cal.WorkingHoursExceptions.U_Date != DateTime.MaxValue)
                    cal.WorkingHoursExceptions.Add();
                // One row is written for each time interval of each exception date, carrying the
                // interval's description as the remark.
                foreach (DateTimeWithCalendarTimeIntervals exceptions in calendar.Exceptions)
                {
                    foreach (var calendarTimeInterval in exceptions.calendarTimeIntervals)
                    {
                        // Skips an interval when a row with the same date and the same from and to
                        // times of day is already present.
                        var exists = cal.WorkingHoursExceptions.Any(a => a.U_Date == exceptions.dateTime && a.U_FromTime.TimeOfDay == calendarTimeInterval.StartDate.TimeOfDay && a.U_ToTime.TimeOfDay == calendarTimeInterval.EndDate.TimeOfDay);
                        if (!exists)
                        {
                            cal.WorkingHoursExceptions.U_Date = exceptions.dateTime;
                            cal.WorkingHoursExceptions.U_FromTime = calendarTimeInterval.StartDate;
                            cal.WorkingHoursExceptions.U_ToTime = calendarTimeInterval.EndDate;
                            cal.WorkingHoursExceptions.U_Remarks = calendarTimeInterval.Description;
                            cal.WorkingHoursExceptions.Add();
                        }
                    }
                }
                // Saves all row changes for this calendar in a single update.
                cal.Update();
            }
        }

        /// <summary>
        /// Creates and adds one planning normalization document for each entry in the list; an
        /// empty list creates nothing.
        /// </summary>
        private void AddNormalizationsObject(List<PlanningNormalizatiionData> thisMorNormalization)
        {
            foreach (var normalization in thisMorNormalization)
            {
                // Each DateTime from the data is written to both the Date field and the Time field
                // of its phase, so one value fills both.
                PlanningNormalization norm = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PlanningNormalization);
                norm.U_BaseEntry = normalization.BaseEntry;
                norm.U_BaseLine = normalization.BaseLine;
                norm.U_QueueEndDate = normalization.QueueEnd;
                norm.U_QueueEndTime = normalization.QueueEnd;
                norm.U_QueueStartDate = normalization.QueueStart;
                norm.U_QueueStartTime = normalization.QueueStart;
                norm.U_RunEndDate = normalization.RunEnd;
                norm.U_RunEndTime = normalization.RunEnd;
                norm.U_RunStartDate = normalization.RunStart;
                norm.U_RunStartTime = normalization.RunStart;
                norm.U_SetupEndDate = normalization.SetupEnd;
                norm.U_SetupEndTime = normalization.SetupEnd;
                norm.U_SetupStartDate = normalization.SetupStart;
                norm.U_SetupStartTime = normalization.SetupStart;
                norm.U_StockEndDate = normalization.StockEnd;
                norm.U_StockEndTime = normalization.StockEnd;
                norm.U_StockStartDate = normalization.StockStart;
                norm.U_StockStartTime = normalization.StockStart;
                norm.U_ToQueueEndDate = normalization.ToQueueEnd;
                norm.U_ToQueueEndTime = normalization.ToQueueEnd;
                norm.U_ToQueueStartDate = normalization.ToQueueStart;
                norm.U_ToQueueStartTime = normalization.ToQueueStart;
                norm.U_ToRunEndDate = normalization.ToRunEnd;
                norm.U_ToRunEndTime = normalization.ToRunEnd;
                norm.U_ToRunStartDate = normalization.ToRunStart;
                norm.U_ToRunStartTime = normalization.ToRunStart;
                norm.U_ToSetupEndDate = normalization.ToSetupEnd;
                norm.U_ToSetupEndTime = normalization.ToSetupEnd;
                norm.U_ToSetupStartDate = normalization.ToSetupStart;
                norm.U_ToSetupStartTime = normalization.ToSetupStart;
                norm.U_ToStockEndDate = normalization.ToStockEnd;
                norm.U_ToStockEndTime = normalization.ToStockEnd;
                norm.U_ToStockStartDate = normalization.ToStockStart;
                norm.U_ToStockStartTime = normalization.ToStockStart;
                norm.U_ToQueueEndDate = normalization.ToQueueEnd;
                norm.Add();
            }
        }

        /// <summary>
        /// Opens the form that matches a chart column name or a numeric object type code, using
        /// DocEntry as the key; an unlisted formType opens nothing and raises no error.
        /// </summary>
        private void OpenForm(string formType, string DocEntry)
        {
            try
            {
                switch (formType)
                {
                    // For an item, gets the item's default revision and opens its bill of
                    // materials when one exists for that revision, otherwise the item master data
                    // form.
                    case "Itemcode":
                        string type = string.Empty;
                        string version = API.Tools.ItemUtils.ItemDetails.GetDefaultRevisionForItem(string.Empty, DocEntry, out type);
                        if (Technology.BillOfMaterialExists(string.Empty, DocEntry, version, false))
                        {
                            FormOpener.OpenBillOfMaterials(DocEntry, version, false);
                        }
                        else
                            ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_Items, "", DocEntry);
                        break;
                    // Both labels lead to the manufacturing order document form.
                    case "MOR":
                    case "DORBEFEN_ManufacOrd":
                        FormOpener.OpenDocumentForm("DORBEFEN_6", DocEntry, ObjectTypes.ManufacturingOrder);
                        break;
                    case "RscCode":
                        // Master data forms are opened by code, so the incoming key is first
                        // turned into a resource code by GetCodeFor.
                        FormOpener.OpenMasterDataForm("DORBEFEN_12", GetCodeFor(formType, DocEntry), ObjectTypes.Resource, false);
                        break;
                    case "OprCode":
                        FormOpener.OpenMasterDataForm("DORBEFEN_14", GetCodeFor(formType, DocEntry), ObjectTypes.Operation, false);
                        break;
                    case "SalesOrder":
                    // Numeric labels are object type codes; "17" opens the same sales order form
                    // as "SalesOrder".
                    case "17":
                        ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_Order, "", DocEntry);
                        break;
                    case "RscGrpCode":
                        FormOpener.OpenMasterDataForm("DORBEFEN_11", GetCodeFor(formType, DocEntry), ObjectTypes.ResourceGroup, false);
                        break;
                    case "Rtg":
                        FormOpener.OpenMasterDataForm("DORBEFEN_13", GetCodeFor(formType, DocEntry), ObjectTypes.Routing, false);
                        break;
                    case "1250000025":
                        // This type code is cast straight to the form enum and passed to OpenForm.
                        ConnectionHolder.Application.OpenForm((SAPbouiCOM.BoFormObjectEnum)1250000025, "", DocEntry);
                        break;
                    case "13":
                        ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_Invoice, "", DocEntry);
                        break;
                    case "18":
                        ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_PurchaseInvoice, "", DocEntry);
                        break;
                    case "1250000001":
                        ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_StockTransfersRequest, "", DocEntry);
                        break;
                    case "22":
                        ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_PurchaseOrder, "", DocEntry);
                        break;
                    case "540000006":
                        ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_PurchaseQuotation, "", DocEntry);
                        break;
                    case "1470000113":
                        ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_PurchaseRequest, "", DocEntry);
                        break;
                    case "23":
                        ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_Quotation, "", DocEntry);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception from looking up data or opening a form is shown with this fixed
                // message and logged, without rethrowing.
                ExceptionHandler.RegisterErrorAndDisplay("Open Form From Gantt Chart Failed", true, ex);
            }
        }

        /// <summary>
        /// Turns a key into the master data code for the given column type through the matching
        /// Technology lookup; any other type returns an empty string.
        /// </summary>
        private string GetCodeFor(string type, string Code)
        {
            string returnValue = string.Empty;
            switch (type)
            {
                case "OprCode":
                    // The empty string passed first is also used by the other lookups and by the
                    // BOM and revision checks in OpenForm.
                    returnValue = Technology.GetOperationCode(string.Empty, Code);
                    break;
                case "RscCode": returnValue = Technology.GetResourceCode(string.Empty, Code);
                    break;
                case "RscGrpCode":
                    returnValue = Technology.GetResourceGroupCode(string.Empty, Code);
                    break;
                case "Rtg":
                    returnValue = Technology.GetRoutingCode(string.Empty, Code);
                    break;
            }
            return returnValue;
        }
    }
}
