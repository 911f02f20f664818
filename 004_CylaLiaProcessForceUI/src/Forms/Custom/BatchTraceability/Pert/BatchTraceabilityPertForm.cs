/*
 * Sets up a form hosting an ActiveX PERT chart and feeds that chart either batch traceability data
 * or manufacturing-order routing operations. InitializeForm sets the class ID of the "PertChrt"
 * item, which decides which control the item holds. The two static methods gather data, serialize
 * it to XML, and pass it to that control on a background task, together with the folder of the
 * executing assembly. Both cast the chart item's object to BatchTraceabilityHost, so they rely on
 * the class ID that InitializeForm has already set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events.Args;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.Gantt.Controls.Pert;
using CylaLia.ProcessForce.Gantt.Controls.Pert.Model;
using CylaLia.ProcessForce.Scheduling;
using CylaLia.ProcessForce.Scheduling.ScheduleManager;
using CylaLia.ProcessForce.Scheduling.Task;
using CylaLia.ProcessForce.Tools.BatchTraceability;
using SAPbouiCOM;
using RequiredLicenceType = global::RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.BatchTraceability.Pert
{
    [LoadForm(
            uid: "DORBEFEN_BTPert",
            xmlName: @"UI/Forms/Custom/BatchTraceability/Pert/DORBEFEN_BatchTraceabilityPertForm.xml",
            singleton: new[] { "DORBEFEN_BTPt" },
            typeOfLicense: RequiredLicenceType.BatchTracking,
            item: RequiredLicenceType.BatchTrackingPert
            )]
    class BatchTraceabilityPertForm : AbstractFormInitializer
    {
        public BatchTraceabilityPertForm(Application application) : base(application)
        {
        }
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing the form holds back redraws while the chart item is reconfigured.
                form.Freeze(true);
                form.Visible = true;
                // This class ID selects which ActiveX control the item creates. The
                // BatchTraceabilityHost casts in the static methods depend on it.
                form.Items.Item("PertChrt").Specific.ClassID = "CylaLia.ProcessForce.Gantt.View.BatchTraceability_13_x64";
            }
            catch (Exception ex)
            {
                // The error is shown on the status bar and also registered, and the method returns
                // normally.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The finally block runs on success and on failure, so the form is always shown
                // and unfrozen even if setting the class ID throws.
                form.Visible = true;
                form.Freeze(false);
            }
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
        // Fills the chart with the collection from retriever.GetData. The data is serialized on
        // the calling thread, and only the control calls run later on a task.
        public static void InitializePertChart(Form form,BatchTraceabilityDataRetriever retriever)
        {
            SAPbouiCOM.UserDataSources userDataSource = form.DataSources.UserDataSources;
            // The parent directory of the executing assembly's location, which is handed to
            // SetData along with the XML.
            string folder = new DirectoryInfo(Assembly.GetExecutingAssembly().Location).Parent.FullName;
            string itemCode = userDataSource.Item("ItemCode").ValueEx;
            string intr = userDataSource.Item("SysNumber").ValueEx;

            PertDataCollection pcl = new PertDataCollection();
            pcl.Data = retriever.GetData();
            string xml = PertDataCollection.Serialize(pcl);

            ActiveX axctr = form.Items.Item("PertChrt").Specific;
            // The cast throws if the item's ActiveX object is not a BatchTraceabilityHost.
            BatchTraceabilityHost host = (BatchTraceabilityHost)axctr.Object;

            // Authentication and data loading run on a background task, so this method returns
            // before the chart has data. An exception thrown inside the task is caught there and
            // registered as an error.
            Task tsk = new Task(() =>
            {
                try
                {
                    host.Authenticate(ConnectionHolder.EventServer.ServerName, ConnectionHolder.EventServer.ServerPassword);
                    host.SetData(folder, xml);
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            });
            // The method returns right after starting the task, so the chart may still be empty
            // when control goes back to the caller.
            tsk.Start();
           
        }

        // Builds one OperationData per filled routing row, linking rows through predecessor line
        // numbers and their positions in the scheduling paths.
        public static void InitializePertChartOperations(Form form, IManufacturingOrder retriever)
        {
            SAPbouiCOM.UserDataSources userDataSource = form.DataSources.UserDataSources;

            PertOperationDataCollection pcl = new PertOperationDataCollection();
           
            // Counting the filled rows sizes the array. The loop below uses the same filter, so
            // cntt stays within that count.
            int cnt = retriever.RoutingOperations.Where(p => (p as ChildBeans).IsRowFilled()).Count();
            pcl.Data = new OperationData[cnt];

            IPathRetriver pathRetriver = new PathRetriver();
            var container = new SchedulingContainer(true);
            // Forward and backward calculation paths for the order. An operation's index in each
            // list becomes its order value.
            var list = pathRetriver.GetForwardCalculationPathExternal(retriever as IManufacturingOrderTask, container, true);
            var listReverse = pathRetriver.GetBackwardCalculationPathExternal(retriever as IManufacturingOrderTask, container, true);

            int cntt = 0;
            foreach (var item in retriever.RoutingOperations.Where(p => (p as ChildBeans).IsRowFilled()))
            {
                List<string> lstPred = new List<string>();
                // Predecessors are recorded by U_LineNum, the same value used as each operation's
                // ID, so the chart can match edges to nodes.
                foreach (IOperationTask pred in (item as IOperationTask).Predacessors)
                {
                    IManufacturingOrderRoutingOperations pre = (IManufacturingOrderRoutingOperations)pred;                   
                    lstPred.Add(pre.U_LineNum.ToString());

                }
                // The value stays -1 when the operation is not in a path. For example, an
                // operation third in the forward list gets ForwardOrder 2.
                int fwOrder = -1;
                int bwOrder = -1;
                if (list.Contains(item as IOperationTask))
                {
                    fwOrder = list.IndexOf(item as IOperationTask);
                }
                if (listReverse.Contains(item as IOperationTask))
                {
                    bwOrder = listReverse.IndexOf(item as IOperationTask);
                }

                OperationData op = new OperationData()
                {
                    ID = item.U_LineNum.ToString(),
                    BackwardOder = bwOrder,
                    ForwardOrder = fwOrder,
                    OperationCode = item.U_OprCode,
                    OperationName = item.OperationName,
                    Sequence = item.U_OprSequence,
                    Predacessords = lstPred                    
                };
                pcl.Data[cntt] = op;
                cntt++;
            }

            string xml = PertOperationDataCollection.Serialize(pcl);
            string folder = new DirectoryInfo(Assembly.GetExecutingAssembly().Location).Parent.FullName; 
            ActiveX axctr = form.Items.Item("PertChrt").Specific;
            BatchTraceabilityHost host = (BatchTraceabilityHost)axctr.Object;

            // Follows the same background pattern as InitializePertChart, but there is no catch
            // inside this task, so an exception stays on the Task object, which is not awaited
            // here.
            Task tsk = new Task(() =>
            {
                host.Authenticate(ConnectionHolder.EventServer.ServerName, ConnectionHolder.EventServer.ServerPassword);
                host.SetData(folder, xml);
            });
            tsk.Start();

        }
    }
}
