/*
 * Configures a form that hosts a PERT chart control and pushes traceability or routing-operation
 * data into it. InitializeForm points the "PertChrt" item at the chart's ClassID. The two static
 * methods rely on that item's hosted object being a BatchTraceabilityHost. Each static method
 * builds a data collection on the calling thread and serializes it to XML. It then starts a
 * background task that authenticates the host against the event server and hands it the XML
 * together with the folder holding the executing assembly.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.BatchTraceability.Pert
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;

    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
    using CylaLia.ProcessForce.Gantt.Controls.Pert;
    using CylaLia.ProcessForce.Gantt.Controls.Pert.Model;
    using CylaLia.ProcessForce.Scheduling;
    using CylaLia.ProcessForce.Scheduling.ScheduleManager;
    using CylaLia.ProcessForce.Scheduling.Task;
    using CylaLia.ProcessForce.Tools.BatchTraceability;

    using DlhSoft.ProjectData.GanttChart.WPF;

    using SAPbouiCOM;

    /// <summary>
    /// Binds the XML layout to the DORBEFEN_BTPt form type, gated by the Traceability and
    /// Administrator licence types.
    /// </summary>
    [LoadForm(
        @"UI/Forms/Custom/BatchTraceability/Pert/DORBEFEN_BatchTraceabilityPertForm.xml",
        new[] { "DORBEFEN_BTPt" },
        RequiredLicenceType.Traceability,
        RequiredLicenceType.Administrator)]
    internal class BatchTraceabilityPertForm : AbstractFormInitializer
    {
        public BatchTraceabilityPertForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // The form stays frozen while it is set up; the finally block sets it visible and
                // unfreezes it again, so the form is shown even if the ClassID assignment throws.
                form.Freeze(true);
                form.Visible = true;

                // Specific is a COM object, so it is reached through dynamic; assigning ClassID
                // chooses which control the item hosts.
                dynamic ra = form.Items.Item("PertChrt").Specific;
                ra.ClassID = "CylaLia.ProcessForce.Gantt.View.BatchTraceability_13_x64";
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Serializes the retriever's data to XML on the UI thread, then passes it to the hosted
        // chart on a background task. Errors inside the task are caught there and reported.
        public static void InitializePertChart(Form form, BatchTraceabilityDataRetriever retriever)
        {
            UserDataSources uds = form.DataSources.UserDataSources;

            // Directory that contains the executing assembly; the host receives it with the XML in
            // SetData.
            string folder = new DirectoryInfo(Assembly.GetExecutingAssembly().Location).Parent.FullName;
            string itemCode = uds.Item("ItemCode").ValueEx;
            string sysNumber = uds.Item("SysNumber").ValueEx;

            var l = new PertDataCollection();

            // GetData runs on the calling thread, before the task starts.
            l.Data = retriever.GetData();
            string xml = PertDataCollection.Serialize(l);

            dynamic ra = form.Items.Item("PertChrt").Specific;
            // This cast is outside the task's try block, so a hosted object of another type throws
            // to the caller.
            BatchTraceabilityHost host = (BatchTraceabilityHost)ra.Object;

            // The task is started but never awaited, so the method returns before Authenticate and
            // SetData finish.
            Task task = new Task(
                () =>
                {
                    try
                    {
                        // Authenticate runs before SetData, using the event server's name and
                        // password.
                        host.Authenticate(ConnectionHolder.EventServer.ServerName, ConnectionHolder.EventServer.ServerPassword);
                        host.SetData(folder, xml);
                    }
                    catch (Exception ex)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                });

            task.Start();
        }

        // Builds one OperationData per filled routing row. Each entry carries its predecessors'
        // line numbers and its position on the forward and backward calculation paths. The result
        // is sent to the chart host the same way InitializePertChart does.
        public static void InitializePertChartOperations(Form form, IManufacturingOrder retriever)
        {
            UserDataSources uds = form.DataSources.UserDataSources;

            string folder = new DirectoryInfo(Assembly.GetExecutingAssembly().Location).Parent.FullName;

            var l = new PertOperationDataCollection();

            // The array is sized from the same IsRowFilled filter that the loop below uses, so
            // every slot is written. For example, 5 routing rows with 4 filled give an array of
            // length 4 with indices 0 to 3.
            var count = retriever.RoutingOperations.Count(p => (p as CylaLia.ProcessForce.API.Core.ChildBeans).IsRowFilled());

            l.Data = new OperationData[count];

            IPathRetriver retr = new PathRetriver();
            // A single container is shared by both path calculations.
            SchedulingContainer container = new SchedulingContainer(true);
            List<IOperationTask> forward = retr.GetForwardCalculationPathExternal(
                retriever as IManufacturingOrderTask,
                container);
            List<IOperationTask> backward = retr.GetBackwardCalculationPathExternal(
                retriever as IManufacturingOrderTask,
                container);
            int i = 0;

            foreach (var operation in retriever.RoutingOperations.Where(
                p => (p as CylaLia.ProcessForce.API.Core.ChildBeans).IsRowFilled()))
            {
                var l1 = new List<string>();

                // Predecessors are recorded by U_LineNum, the same value used as each entry's ID,
                // so the chart can match links. The cast throws if a predecessor is not an
                // IManufacturingOrderRoutingOperations.
                foreach (IOperationTask predacessor in (operation as IOperationTask).Predacessors)
                {
                    var pre = (IManufacturingOrderRoutingOperations)predacessor;
                    l1.Add(pre.U_LineNum.ToString());
                }

                // -1 marks an operation that is absent from that path. For example, if the forward
                // path is [op10, op20] and this is op20, ForwardOrder becomes 1.
                int forwardOrder = -1, backwardOrder = -1;

                if (forward.Contains(operation as IOperationTask))
                {
                    forwardOrder = forward.IndexOf(operation as IOperationTask);
                }

                if (backward.Contains(operation as IOperationTask))
                {
                    backwardOrder = backward.IndexOf(operation as IOperationTask);
                }

                var opData = new OperationData
                                 {
                                     ID = operation.U_LineNum.ToString(),
                                     BackwardOder = backwardOrder,
                                     ForwardOrder = forwardOrder,
                                     OperationCode = operation.U_OprCode,
                                     OperationName = operation.OperationName,
                                     Sequence = operation.U_OprSequence,
                                     Predacessords = l1
                                 };

                l.Data[i] = opData;
                i++;
            }

            string xml = PertOperationDataCollection.Serialize(l);

            dynamic ra = form.Items.Item("PertChrt").Specific;
            BatchTraceabilityHost host = (BatchTraceabilityHost)ra.Object;

            // The task runs the same authenticate-then-set sequence as InitializePertChart, but
            // with no catch block inside it.
            Task task = new Task(
                () =>
                    {
                        host.Authenticate(ConnectionHolder.EventServer.ServerName, ConnectionHolder.EventServer.ServerPassword);
                        host.SetData(folder, xml);
                    });

            task.Start();
        }

        internal class Controls
        {
            public Controls() { }
        }

        internal class DataSources
        {
            public DataSources() { }

            internal class UserDataSources
            {
                public UserDataSources() { }
            }
        }
    }
}
