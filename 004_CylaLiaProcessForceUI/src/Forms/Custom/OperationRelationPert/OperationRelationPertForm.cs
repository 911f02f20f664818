/*
 * Builds the data for an operation relation chart on a SAP Business One form and hands it to an
 * ActiveX chart control, working from either a manufacturing order or a bill of materials routing.
 * InitializeForm freezes the form and sets the chart item's ActiveX class. The static overloads
 * then cast that item's object to OperationMapHost, so they depend on that class being set. Each
 * overload turns the filled routing operations into OperationData records holding predecessor line
 * numbers and positions in the forward and backward scheduling paths. It serializes them to XML
 * and passes it to the chart host on a background task after authenticating. Only the
 * manufacturing-order overload adds status, planned and actual dates, and quantities.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.OperationRelationPert
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
    using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
    using CylaLia.ProcessForce.API.Queries;
    using CylaLia.ProcessForce.API.Tools;
    using CylaLia.ProcessForce.Gantt.Controls.Pert;
    using CylaLia.ProcessForce.Gantt.Controls.Pert.Model;
    using CylaLia.ProcessForce.Scheduling;
    using CylaLia.ProcessForce.Scheduling.ScheduleManager;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;
    using Application = SAPbouiCOM.Application;

    [LoadForm("DORBEFEN_ORPert", "UI/Forms/Custom/OperationRelationPert/DORBEFEN_OperationRelationPertForm.xml", new[] { "DORBEFEN_OpRlPrt" }, RequiredLicenceType.ProductionOrders, RequiredLicenceType.StandardOrders)]
    internal partial class OperationRelationPertForm : AbstractFormInitializer
    {
        // Passes the SAP application object to the base initializer and adds nothing of its own.
        public OperationRelationPertForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        // Makes the form visible and assigns the chart control's class while redraw is frozen, so
        // the control is created before anything draws.
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing here is paired with the unfreeze in the finally block, so the form is
                // released even when assigning the ClassID throws.
                form.Freeze(true);
                form.Visible = true;
                (form.Items.Item(Controls.PERTCHART).Specific as dynamic).ClassID = "CylaLia.ProcessForce.Gantt.View.OperationMapx64";
            }
            catch (Exception e)
            {
                // A failure shows a translated error on the status bar and is also registered, but
                // it is not rethrown, so the form stays open without a working chart.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Fills the chart from a manufacturing order, adding status, planned and actual times, and
        // quantities for each filled routing operation.
        public static void InitializePertChartOperations(Form form, IManufacturingOrder retriever)
        {
            var userDataSources = form.DataSources.UserDataSources;
            var operationDataCollection = new PertOperationDataCollection();
            // Sizes the array from the same filter the loop below uses. If the two filters ever
            // differ, the array gets null slots or the index j overruns it.
            int numberOfOperationsToDisplay = retriever.RoutingOperations.Where(p => (p as ChildBeans).IsRowFilled()).Count();
            operationDataCollection.Data = new OperationData[numberOfOperationsToDisplay];
            IPathRetriver pathRetriever = new PathRetriver();
            // One scheduling container is shared by the forward and backward path calls, so both
            // paths are computed against the same scheduling state.
            var schedulingContainer = new SchedulingContainer(true);
            // The `as` cast passes null when the order does not implement IManufacturingOrderTask,
            // leaving the path retriever to handle it.
            List<CylaLia.ProcessForce.Scheduling.Task.IOperationTask> forwardPath = pathRetriever.GetForwardCalculationPathExternal(retriever as CylaLia.ProcessForce.Scheduling.Task.IManufacturingOrderTask, schedulingContainer, filterNonWorkingDates: true);
            List<CylaLia.ProcessForce.Scheduling.Task.IOperationTask> backwardPath = pathRetriever.GetBackwardCalculationPathExternal(retriever as CylaLia.ProcessForce.Scheduling.Task.IManufacturingOrderTask, schedulingContainer, filterNonWorkingDates: true);
            int j = 0;
            // Date formatting settings are read once from the UI connection and reused for all
            // four date strings of every operation.
            var dtFormat = DateTimeFormattingSapSettings.InitializeFromUIConnection();
            List<MinMaxActualDateTimesForOperationsRelations> dataList = new List<MinMaxActualDateTimesForOperationsRelations>();
            // Each record-set row carries the minimum actual time in field 0, the maximum actual
            // time in field 1 and the operation line number in field 2.
            var recordSet = Query.SchedulingQueries.GetMinAndMaxActualDateTimesForOperationsRelations("", retriever.DocEntry);
            for (int i = 0; i < recordSet.RecordCount; i++)
            {
                DateTime minActualDateTime = recordSet.Fields.Item(0).Value;
                DateTime maxActualDateTime = recordSet.Fields.Item(1).Value;
                int lineNum = recordSet.Fields.Item(2).Value;
                dataList.Add(new MinMaxActualDateTimesForOperationsRelations(minActualDateTime, maxActualDateTime, lineNum));
                // Without MoveNext the loop would read the first row RecordCount times.
                recordSet.MoveNext();
            }
            foreach (var item in retriever.RoutingOperations.Where(p => (p as ChildBeans).IsRowFilled()))
            {
                var prods = new List<string>();
                // Predecessors are reduced to line numbers, the same values used as each record's
                // ID, so the chart links operations by line number.
                foreach (var prod in (item as CylaLia.ProcessForce.Scheduling.Task.IOperationTask).Predacessors)
                {
                    var prodObj = (IManufacturingOrderRoutingOperations)prod;
                    prods.Add(prodObj.U_LineNum.ToString());
                }

                // Positions are zero-based indexes into the paths. If an operation is third in the
                // forward path, ForwardOrder is 2. An operation missing from a path keeps -1.
                int fpOrder = -1, bpOrder = -1;
                if (forwardPath.Contains(item as CylaLia.ProcessForce.Scheduling.Task.IOperationTask))
                {
                    fpOrder = forwardPath.IndexOf(item as CylaLia.ProcessForce.Scheduling.Task.IOperationTask);
                }
                if (backwardPath.Contains(item as CylaLia.ProcessForce.Scheduling.Task.IOperationTask))
                {
                    bpOrder = backwardPath.IndexOf(item as CylaLia.ProcessForce.Scheduling.Task.IOperationTask);
                }
                OperationData operationData = new OperationData()
                {
                    ID = item.U_LineNum.ToString(),
                    BackwardOder = bpOrder,
                    ForwardOrder = fpOrder,
                    OperationCode = item.U_OprCode,
                    OperationName = CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetOperationName("", item.U_OprCode),
                    Sequence = item.U_OprSequence,
                    Predacessords = prods
                };
                // Set to true for manufacturing orders and to false in the bill of materials
                // overload.
                operationData.OperationRelationMapExtendedVisibility = true;
                // The record is stored before its status and times are filled. This works because
                // the array holds a reference to the same object.
                operationDataCollection.Data[j] = operationData;
                // Only these four status names set Status and IsHolded. Any other value leaves
                // both as the constructor left them.
                switch (item.U_Status.ToString())
                {
                    case "Holded":
                        operationData.Status = Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusHO");
                        operationData.IsHolded = true;
                        break;
                    case "Started":
                        operationData.Status = Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusST");
                        operationData.IsHolded = false;
                        break;
                    case "NotStarted":
                        operationData.Status = Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusNS");
                        operationData.IsHolded = false;
                        break;
                    case "Finished":
                        operationData.Status = Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusFI");
                        operationData.IsHolded = false;
                        break;
                }
                // If the translation lookup hands back the literal text NotStarted, it is shown as
                // "Not started". Any other text passes through unchanged.
                operationData.Status = operationData.Status == "NotStarted" ? "Not started" : operationData.Status;
                operationData.TotalTime = item.U_TotalSeconds.ToString();
                // The format swaps each '-' in the date pattern for the first character of the
                // date separator, then appends a 24- or 12-hour time. For example, dd-MM-yyyy with
                // separator '.' and 24-hour time gives dd.MM.yyyy HH:mm.
                operationData.PlannedStart = DateAndTimeConversionsToolClass.MergeDateAndTimeObjectsIntoOne(item.U_OperStartDate, item.U_OperStartTime).ToString(string.Concat(dtFormat.dateFormat.Replace('-', dtFormat.dateSeparator.ToCharArray()[0]), " ", dtFormat.h24 ? "HH:mm" : "hh:mmtt"));
                operationData.PlannedEnd = DateAndTimeConversionsToolClass.MergeDateAndTimeObjectsIntoOne(item.U_OperEndDate, item.U_OperEndTime).ToString(string.Concat(dtFormat.dateFormat.Replace('-', dtFormat.dateSeparator.ToCharArray()[0]), " ", dtFormat.h24 ? "HH:mm" : "hh:mmtt"));
                // The first matching row wins. Operations with no row show "-" for both actual
                // start and actual end.
                var singleListItem = dataList.Where(singleItem => singleItem.lineNum == item.U_LineNum).FirstOrDefault();
                operationData.ActualStart = singleListItem != null ? singleListItem.minActualDateTime.ToString(string.Concat(dtFormat.dateFormat.Replace('-', dtFormat.dateSeparator.ToCharArray()[0]), " ", dtFormat.h24 ? "HH:mm" : "hh:mmtt")) : "-";
                operationData.ActualEnd = singleListItem != null ? singleListItem.maxActualDateTime.ToString(string.Concat(dtFormat.dateFormat.Replace('-', dtFormat.dateSeparator.ToCharArray()[0]), " ", dtFormat.h24 ? "HH:mm" : "hh:mmtt")) : "-";
                j++;

                // Each quantity row has a label in field 0 and a value in field 1. Labels other
                // than the four below are ignored, and a repeated label overwrites the earlier
                // value.
                var table = Query.SchedulingQueries.GetQuantities("", item.DocEntry, item.U_RtgOprCode);
                for (int i = 0; i < table.RecordCount; i++)
                {
                    if (table.Fields.Item(0).Value == "Planned")
                    {
                        operationData.PlannedQuantity = table.Fields.Item(1).Value.ToString();
                    }
                    if (table.Fields.Item(0).Value == "Actual")
                    {
                        operationData.ActualQuantity = table.Fields.Item(1).Value.ToString();
                    }
                    if (table.Fields.Item(0).Value == "Scraps")
                    {
                        operationData.ScrapQuantity = table.Fields.Item(1).Value.ToString();
                    }
                    if (table.Fields.Item(0).Value == "Rework")
                    {
                        operationData.ReworkQuantity = table.Fields.Item(1).Value.ToString();
                    }
                    table.MoveNext();
                }
            }

            // Marks the collection as coming from a manufacturing order. The bill of materials
            // overload uses "PROD".
            operationDataCollection.Source = "MOR";

            string xml = PertOperationDataCollection.Serialize(operationDataCollection);
            // The folder is the directory holding the executing assembly. It is passed to the
            // chart together with the XML.
            string folder = new DirectoryInfo(Assembly.GetExecutingAssembly().Location).Parent.FullName;
            ActiveX pertChart = form.Items.Item(Controls.PERTCHART).Specific;
            OperationMapHost host = (OperationMapHost)pertChart.Object;
            // The SAP client language code is cast to BoLanguages and sent to the chart as the
            // enum member's name.
            host.SetLanguage(((BoLanguages)CylaLia.Core.Connection.ConnectionHolder.Application.Language).ToString());

            // Authentication and data loading run off the UI thread so the form stays responsive;
            // authentication must finish before SetData, which the single task keeps in order.
            // Exceptions thrown inside the task are registered there.
            Task task = new Task(() =>
            {
                try
                {
                    host.Authenticate(ConnectionHolder.EventServer.ServerName, ConnectionHolder.EventServer.ServerPassword);
                    host.SetData(folder, xml);
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
            });

            // The task is started but never awaited, so this method returns before the chart has
            // its data.
            task.Start();
        }

        // Fills the chart from one routing of a bill of materials. It sends only identity,
        // predecessor and path-order data, with no status, times or quantities.
        public static void InitializePertChartOperations(Form form, BillOfMaterial retriever, string rtgCode)
        {
            string rtgCodeFilter = rtgCode;
            var userDataSources = form.DataSources.UserDataSources;
            // SelectedRouting is set on the bill of materials before the operations are counted
            // and the paths are computed.
            retriever.SelectedRouting = rtgCodeFilter;
            var operationDataCollection = new PertOperationDataCollection();
            // This filter is repeated in the loop below and must stay identical to it, because the
            // array is sized from this count.
            int numberOfOperationsToDisplay = retriever.RoutingOperations.Where(p => p.U_RtgCode == rtgCodeFilter && (p as ChildBeans).IsRowFilled()).Count();
            operationDataCollection.Data = new OperationData[numberOfOperationsToDisplay];
            IPathRetriver pathRetriever = new PathRetriver();
            var schedulingContainer = new SchedulingContainer(true);
            // Unlike the `as` cast in the other overload, this direct cast throws
            // InvalidCastException if the bill of materials does not implement
            // IManufacturingOrderTask.
            List<CylaLia.ProcessForce.Scheduling.Task.IOperationTask> forwardPath = pathRetriever.GetForwardCalculationPathExternal((CylaLia.ProcessForce.Scheduling.Task.IManufacturingOrderTask)retriever, schedulingContainer, filterNonWorkingDates: true);
            List<CylaLia.ProcessForce.Scheduling.Task.IOperationTask> backwardPath = pathRetriever.GetBackwardCalculationPathExternal((CylaLia.ProcessForce.Scheduling.Task.IManufacturingOrderTask)retriever, schedulingContainer, filterNonWorkingDates: true);
            int j = 0;
            foreach (var item in retriever.RoutingOperations.Where(p => p.U_RtgCode == rtgCodeFilter && (p as ChildBeans).IsRowFilled()))
            {
                var prods = new List<string>();
                foreach (var prod in (item as CylaLia.ProcessForce.Scheduling.Task.IOperationTask).Predacessors)
                {
                    // Predecessors here are bill of materials routing operations, and their line
                    // numbers become the link IDs.
                    var prodObj = (IBillOfMaterialRoutingOperations)prod;
                    prods.Add(prodObj.U_LineNum.ToString());
                }

                int fpOrder = -1, bpOrder = -1;
                if (forwardPath.Contains(item as CylaLia.ProcessForce.Scheduling.Task.IOperationTask))
                {
                    fpOrder = forwardPath.IndexOf(item as CylaLia.ProcessForce.Scheduling.Task.IOperationTask);
                }
                if (backwardPath.Contains(item as CylaLia.ProcessForce.Scheduling.Task.IOperationTask))
                {
                    bpOrder = backwardPath.IndexOf(item as CylaLia.ProcessForce.Scheduling.Task.IOperationTask);
                }
                OperationData operationData = new OperationData()
                {
                    ID = item.U_LineNum.ToString(),
                    BackwardOder = bpOrder,
                    ForwardOrder = fpOrder,
                    OperationCode = item.U_OprCode,
                    OperationName = CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetOperationName("", item.U_OprCode),
                    Sequence = item.U_OprSequence,
                    Predacessords = prods
                };

                // Hides the extended details that are shown for manufacturing orders.
                operationData.OperationRelationMapExtendedVisibility = false;
                operationDataCollection.Data[j] = operationData;
                j++;
            }

            operationDataCollection.Source = "PROD";

            string xml = PertOperationDataCollection.Serialize(operationDataCollection);
            string folder = new DirectoryInfo(Assembly.GetExecutingAssembly().Location).Parent.FullName;
            ActiveX pertChart = form.Items.Item(Controls.PERTCHART).Specific;
            OperationMapHost host = (OperationMapHost)pertChart.Object;
            host.SetLanguage(((BoLanguages)CylaLia.Core.Connection.ConnectionHolder.Application.Language).ToString());

            // Follows the same pattern as the manufacturing-order overload: authenticate, then set
            // the data, both on one background task with errors registered inside it.
            Task task = new Task(() =>
            {
                try
                {
                    host.Authenticate(ConnectionHolder.EventServer.ServerName, ConnectionHolder.EventServer.ServerPassword);
                    host.SetData(folder, xml);
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
            });
            // Not awaited, so the chart loads after this method has returned.
            task.Start();
        }

        internal partial class Controls
        {
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
            }
        }

        public partial class MinMaxActualDateTimesForOperationsRelations
        {
            /// <summary>
            /// Holds one row of the actual-time query: the earliest and latest actual times for the
            /// operation with the given line number.
            /// </summary>
            public MinMaxActualDateTimesForOperationsRelations(DateTime minActualDateTime, DateTime maxActualDateTime, int lineNum)
            {
                this.minActualDateTime = minActualDateTime;
                this.maxActualDateTime = maxActualDateTime;
                this.lineNum = lineNum;
            }
        }
    }
}
