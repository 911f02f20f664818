/*
 * Shows the routing operations of a manufacturing order, or of one bill of materials routing, as a
 * relation chart inside the ActiveX item PertChrt. InitializeForm freezes the form, gives that
 * item its chart class ID, and unfreezes the form in a finally block. Each
 * InitializePertChartOperations overload turns the filled routing operations into OperationData
 * entries, serializes them to XML and hands the XML to the chart host on a background task. Each
 * entry carries its predecessors as line numbers and its positions in the forward and backward
 * scheduling paths. The manufacturing order overload also adds status, planned and actual
 * date-times and quantities read from queries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.Gantt.Controls.Pert;
using CylaLia.ProcessForce.Gantt.Controls.Pert.Model;
using CylaLia.ProcessForce.Scheduling;
using CylaLia.ProcessForce.Scheduling.ScheduleManager;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.OperationRelationPert
{
    /// <summary>
    /// Binds this initializer to the form id and XML layout given here, together with the listed
    /// licence types.
    /// </summary>
    [LoadForm("DORBEFEN_ORPert", "UI/Forms/Custom/OperationRelationPert/DORBEFEN_OperationRelationPertForm.xml", new[] { "DORBEFEN_OpRlPrt" }, RequiredLicenceType.ProductionOrders, RequiredLicenceType.StandardOrders)]
    internal class OperationRelationPertForm : AbstractFormInitializer
    {
        public OperationRelationPertForm(Application application) : base(application) { }
        // Freeze(true) holds back redraws while the ActiveX class is set, and the finally block
        // makes the form visible and unfrozen even when setting it fails. A failure is shown on
        // the status bar by its message key and is also registered with the exception handler.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                form.Visible = true;
                ((ActiveX)form.Items.Item("PertChrt").Specific).ClassID = "CylaLia.ProcessForce.Gantt.View.OperationMapx64";
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Expects PertChrt to hold an OperationMapHost, since the cast further down throws
        // otherwise, so the ActiveX class must already be set as InitializeForm does.
        public static void InitializePertChartOperations(Form form, IManufacturingOrder retriever)
        {
            var sapUDS = form.DataSources.UserDataSources;

            PertOperationDataCollection data = new PertOperationDataCollection();
            // Uses the same IsRowFilled filter as the main loop, so the array is filled exactly.
            // For example, 5 routing rows with 3 filled give an array of length 3, written at
            // indexes 0 to 2.
            var count = retriever.RoutingOperations.Count(p => ((ChildBeans)p).IsRowFilled());
            data.Data = new OperationData[count];

            PathRetriver pathRetriver = new PathRetriver();

            // One container is shared by both path calls, so the forward and backward paths are
            // built against the same scheduling state.
            SchedulingContainer container = new SchedulingContainer(true);
			var forwardCalculationPath = ((IPathRetriver)pathRetriver).GetForwardCalculationPathExternal(retriever as CylaLia.ProcessForce.Scheduling.Task.IManufacturingOrderTask, container);
            var backwardCalculationPath = ((IPathRetriver)pathRetriver).GetBackwardCalculationPathExternal(retriever as CylaLia.ProcessForce.Scheduling.Task.IManufacturingOrderTask, container);

            int i = 0;
            var dateFormattingSapSettings = new DateTimeFormattingSapSettings();
            var minMaxActualDateTimesForOperationsRelations =
                new List<MinMaxActualDateTimesForOperationsRelations>();

            // Fields are read by position: column 0 is the earliest actual date-time, column 1 the
            // latest, and column 2 the operation line number that later matches U_LineNum.
            CTRecordset resultSet = Query.SchedulingQueries.GetMinAndMaxActualDateTimesForOperationsRelations("", retriever.DocEntry);

            for (var x = 0; x < resultSet.RecordCount; x++)
            {
                DateTime minActualDateTime = resultSet.Fields.Item(0).Value;
                DateTime maxActualDateTime = resultSet.Fields.Item(1).Value;
                int lineNum = resultSet.Fields.Item(2).Value;
                minMaxActualDateTimesForOperationsRelations.Add(new MinMaxActualDateTimesForOperationsRelations(
                    minActualDateTime, maxActualDateTime, lineNum));
                resultSet.MoveNext();
            }

            foreach (var item in retriever.RoutingOperations.Where(p => ((ChildBeans)p).IsRowFilled()))
            {
                // Predecessors are stored as their U_LineNum text, the same value used for op.ID,
                // so the chart links operations by line number.
                List<string> predacessords = new List<string>();

                foreach (var pred in ((CylaLia.ProcessForce.Scheduling.Task.IOperationTask)item).Predacessors)
                {
                    var uPred = (IManufacturingOrderRoutingOperations)pred;
                    predacessords.Add(uPred.U_LineNum.ToString());
                }

                // -1 marks an operation that is not in a path; otherwise the value is its
                // zero-based position, so the third operation in the forward path gets
                // ForwardOrder 2.
                int forwardSeq = -1;
                int backwardSeq = -1;

                if (forwardCalculationPath.Contains(item as CylaLia.ProcessForce.Scheduling.Task.IOperationTask))
                    forwardSeq = forwardCalculationPath.IndexOf(item as CylaLia.ProcessForce.Scheduling.Task.IOperationTask);

                if (backwardCalculationPath.Contains(item as CylaLia.ProcessForce.Scheduling.Task.IOperationTask))
                    backwardSeq = backwardCalculationPath.IndexOf(item as CylaLia.ProcessForce.Scheduling.Task.IOperationTask);

                var op = new OperationData();
                op.ID = item.U_LineNum.ToString();
                op.BackwardOder = backwardSeq;
                op.ForwardOrder = forwardSeq;
                op.OperationCode = item.U_OprCode;
                op.OperationName = CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetOperationName("", item.U_OprCode);
                op.Sequence = item.U_OprSequence;
                op.Predacessords = predacessords;
                data.Data[i] = op;

                // Turns on the extended details (status, dates, quantities) that only this
                // overload fills; the bill of materials overload sets it to false.
                op.OperationRelationMapExtendedVisibility = true;

                // A status text outside these four cases leaves Status and IsHolded at their
                // defaults.
                switch (item.U_Status.ToString())
                {
                    case "Holded":
                        op.Status = Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusHO");
                        op.IsHolded = true;
                        break;
                    case "Started":
                        op.Status = Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusST");
                        op.IsHolded = false;
                        break;
                    case "NotStarted":
                        op.Status = Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusNS");
                        op.IsHolded = false;
                        break;
                    case "Finished":
                        op.Status = Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusFI");
                        op.IsHolded = false;
                        break;
                }

                // The switch stores translated text, so this comparison only changes the status
                // when the translation of DORBEFEN_MOR_OprStatusNS is the literal "NotStarted"; a
                // status outside the four cases keeps the default value of Status.
                op.Status = op.Status == "NotStarted" ? "Not started" : op.Status;

                // The total is passed on as a count of seconds in text form, with no conversion.
                op.TotalTime = item.U_TotalSeconds.ToString();
                // Builds the format from the dateFormat setting, with each '-' replaced by the
                // first character of the date separator, plus a 24-hour or 12-hour time pattern.
                // For example, "dd-MM-yyyy" with separator "." and h24 gives "dd.MM.yyyy HH:mm".
                op.PlannedStart = DateAndTimeConversionsToolClass.MergeDateAndTimeObjectsIntoOne(item.U_OperStartDate, item.U_OperStartTime)
                    .ToString(dateFormattingSapSettings.dateFormat.Replace('-', dateFormattingSapSettings.dateSeparator.ToCharArray()[0])
                    + " " + (dateFormattingSapSettings.h24 ? "HH:mm" : "hh:mmtt"));
                op.PlannedEnd = DateAndTimeConversionsToolClass.MergeDateAndTimeObjectsIntoOne(item.U_OperEndDate, item.U_OperEndTime)
                    .ToString(dateFormattingSapSettings.dateFormat.Replace('-', dateFormattingSapSettings.dateSeparator.ToCharArray()[0])
                    + " " + (dateFormattingSapSettings.h24 ? "HH:mm" : "hh:mmtt"));

                // Only the first row for this line number is used; an operation with no
                // actual-date row shows "-" for both actual start and actual end.
                var currBatchOpActualDates =
                    minMaxActualDateTimesForOperationsRelations.Where(singleItem =>
                            singleItem.lineNum == item.U_LineNum)
                        .FirstOrDefault();
                op.ActualStart = currBatchOpActualDates != null
                    ? currBatchOpActualDates.minActualDateTime.ToString(dateFormattingSapSettings.dateFormat
                        .Replace('-', dateFormattingSapSettings.dateSeparator.ToCharArray()[0])
                        + " " + (dateFormattingSapSettings.h24 ? "HH:mm" : "hh:mmtt"))
                    : "-";
                op.ActualEnd = currBatchOpActualDates != null
                    ? currBatchOpActualDates.maxActualDateTime.ToString(dateFormattingSapSettings.dateFormat
                        .Replace('-', dateFormattingSapSettings.dateSeparator.ToCharArray()[0])
                        + " " + (dateFormattingSapSettings.h24 ? "HH:mm" : "hh:mmtt"))
                    : "-";

                // The array slot for this operation was assigned above, so advancing the index
                // here does not depend on the quantity query that follows.
                i++;

                // Runs one query per operation, keyed by the document entry and the routing
                // operation code.
                var quantitiesResultSet =  Query.SchedulingQueries.GetQuantities("", item.DocEntry, item.U_RtgOprCode);

                for (var x = 0; x < quantitiesResultSet.RecordCount; x++)
                {
                    // Column 0 labels each row and column 1 holds its value. Labels other than the
                    // four checked are ignored, a repeated label leaves the value from its last
                    // row, and a quantity with no row keeps its default.
                    if (quantitiesResultSet.Fields.Item(0).Value == "Planned")
                    {
                        op.PlannedQuantity = quantitiesResultSet.Fields.Item(1).Value.ToString();
                    }

                    if (quantitiesResultSet.Fields.Item(0).Value == "Actual")
                    {
                        op.ActualQuantity = quantitiesResultSet.Fields.Item(1).Value.ToString();
                    }
                        
                    if (quantitiesResultSet.Fields.Item(0).Value == "Scraps")
                    {
                        op.ScrapQuantity = quantitiesResultSet.Fields.Item(1).Value.ToString();
                    }
            
                    if (quantitiesResultSet.Fields.Item(0).Value == "Rework")
                    {
                        op.ReworkQuantity = quantitiesResultSet.Fields.Item(1).Value.ToString();
                    }
                    
                    quantitiesResultSet.MoveNext();
                }

            }

            // The Source tag tells the chart which kind of document the data came from; the bill
            // of materials overload uses "PROD".
            data.Source = "MOR";
            string xml = PertOperationDataCollection.Serialize(data);
            ShowInChart();

            // The chart host (a WPF view in a Windows Forms host) is reached only from here, so the operations'
            // data above is made where the host's assemblies cannot be loaded too.
            void ShowInChart()
            {
                // Location is the assembly file path, so Parent gives the folder that contains it,
                // which SetData receives along with the XML.
                DirectoryInfo info = new DirectoryInfo(Assembly.GetExecutingAssembly().Location);
                string folder = info.Parent.FullName;
                var asx = ((ActiveX)form.Items.Item("PertChrt").Specific);
                var host = (OperationMapHost)asx.Object;
                // The language is set synchronously on the calling thread, before the background
                // task authenticates and loads data.
                host.SetLanguage(ConnectionHolder.Application.Language.ToString());
                // Authentication and SetData run on a thread-pool task, so this method returns before
                // the chart has its data; an exception thrown inside the task is registered there.
                Task task = new Task(() =>
                {
                    try
                    {
                        host.Authenticate(ConnectionHolder.EventServer.ServerName, ConnectionHolder.EventServer.ServerPassword);
                        host.SetData(folder, xml);
                    }
                    catch (Exception e)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                });
                task.Start();
            }
        }

        // Shows only the operations of the routing named by rtgCode. It builds the predecessors
        // and forward and backward path positions the same way as the manufacturing order
        // overload, but adds no status, dates or quantities.
        public static void InitializePertChartOperations(Form form, BillOfMaterial retriever, string rtgCode)
        {
            var sapUDS = form.DataSources.UserDataSources;
            // The routing is set on the bill of materials before any operations are counted or
            // either path is computed from it.
            retriever.SelectedRouting = rtgCode;
            PertOperationDataCollection data = new PertOperationDataCollection();
            // Counting uses the same routing-code and IsRowFilled filter as the loop below, so
            // every array slot is filled.
            var count = retriever.RoutingOperations.Count(p => p.U_RtgCode == rtgCode && ((ChildBeans)p).IsRowFilled());
            data.Data = new OperationData[count];

            PathRetriver pathRetriver = new PathRetriver();

            SchedulingContainer container = new SchedulingContainer(true);
            var forwardCalculationPath = ((IPathRetriver)pathRetriver).GetForwardCalculationPathExternal(retriever, container);
            var backwardCalculationPath = ((IPathRetriver)pathRetriver).GetBackwardCalculationPathExternal(retriever, container);

            int i = 0;

            foreach (var item in retriever.RoutingOperations.Where(p => p.U_RtgCode == rtgCode && ((ChildBeans)p).IsRowFilled()))
            {
                List<string> predacessords = new List<string>();

                foreach (var pred in ((CylaLia.ProcessForce.Scheduling.Task.IOperationTask)item).Predacessors)
                {
                    var uPred = (IBillOfMaterialRoutingOperations)pred;
                    predacessords.Add(uPred.U_LineNum.ToString());
                }

                int forwardSeq = -1;
                int backwardSeq = -1;

                if (forwardCalculationPath.Contains(item as CylaLia.ProcessForce.Scheduling.Task.IOperationTask))
                    forwardSeq = forwardCalculationPath.IndexOf(item as CylaLia.ProcessForce.Scheduling.Task.IOperationTask);

                if (backwardCalculationPath.Contains(item as CylaLia.ProcessForce.Scheduling.Task.IOperationTask))
                    backwardSeq = backwardCalculationPath.IndexOf(item as CylaLia.ProcessForce.Scheduling.Task.IOperationTask);

                var op = new OperationData();
                op.ID = item.U_LineNum.ToString();
                op.BackwardOder = backwardSeq;
                op.ForwardOrder = forwardSeq;
                op.OperationCode = item.U_OprCode;
                op.OperationName = CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetOperationName("", item.U_OprCode);
                op.Sequence = item.U_OprSequence;
                op.Predacessords = predacessords;
                op.OperationRelationMapExtendedVisibility = false;
                data.Data[i] = op;
                
                i++;

            }

            data.Source = "PROD";
            string xml = PertOperationDataCollection.Serialize(data);
            DirectoryInfo info = new DirectoryInfo(Assembly.GetExecutingAssembly().Location);
            string folder = info.Parent.FullName;
            // The same ActiveX cast as in the other overload, so PertChrt must already host an
            // OperationMapHost.
            var asx = ((ActiveX)form.Items.Item("PertChrt").Specific);
            var host = (OperationMapHost)asx.Object;
            host.SetLanguage(ConnectionHolder.Application.Language.ToString());
            // Authentication and SetData run on a thread-pool task, so this method returns before
            // the chart has its data; an exception inside the task is registered there and not
            // rethrown.
            Task task = new Task(() =>
            {
                try
                {
                    host.Authenticate(ConnectionHolder.EventServer.ServerName, ConnectionHolder.EventServer.ServerPassword);
                    host.SetData(folder, xml);
                }
                catch (Exception e)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
            });
            task.Start();
        }

        internal class Controls
        {
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
            }
        }

        // Holds one row of the actual-date query: the earliest and latest actual date-times
        // recorded for the operation whose line number is lineNum.
        public class MinMaxActualDateTimesForOperationsRelations
        {
            public DateTime minActualDateTime;
            public DateTime maxActualDateTime;
            public int lineNum;

            public MinMaxActualDateTimesForOperationsRelations(DateTime minActualDateTime, DateTime maxActualDateTime,
                int lineNum)
            {
                this.minActualDateTime = minActualDateTime;
                this.maxActualDateTime = maxActualDateTime;
                this.lineNum = lineNum;
            }
        }
    }
}
