/*
 * Sets up a form whose ActiveX item "PertChrt" hosts a scheduling-board chart, then fills that
 * chart with manufacturing-order relations. InitializeForm sets the chart's class ID while the
 * form is frozen. InitializeRelations reads that same item's object as the chart host, so it
 * relies on the class ID having been set first. It gathers every parent and child document entry
 * from the relations, loads those orders in one bulk read, and builds one node per order with its
 * successors and predecessors. The nodes are serialized to XML and passed to the host with the
 * assembly folder, after the UI language has been set.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.VisualizeMorsSchedulingBoard
{
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;

    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
    using CylaLia.ProcessForce.API.Documents.ManufacturingRelations;
    using CylaLia.ProcessForce.API.Tools;
    using CylaLia.ProcessForce.Gantt.Controls;
    using CylaLia.ProcessForce.Gantt.Controls.Pert;
    using CylaLia.ProcessForce.Gantt.Controls.Pert.Model;

    [LoadForm(
        "DORBEFEN_VisMorSch",
        "UI/Forms/Custom/VisualizeMorRelations/DORBEFEN_VisualizeMorRelationsForm.xml",
        new[] { "DORBEFEN_VisSchBrd" },
        RequiredLicenceType.Scheduling,
        RequiredLicenceType.ProcessForce)]
    class VisualizeMorsSchedulingBoardForm : AbstractFormInitializer
    {
        public VisualizeMorsSchedulingBoardForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freezing holds back redraws while the chart's class ID is set. The finally block
                // unfreezes the form even if that step throws.
                form.Freeze(true);
                form.Visible = true;
                ((SAPbouiCOM.ActiveX)form.Items.Item("PertChrt").Specific).ClassID = "CylaLia.ProcessForce.Gantt.View.VisualizeMorsSchedulingBoardMapx64";
            }
            catch (System.Exception ex)
            {
                // The exception text goes to the status bar as the message argument and is then
                // registered with the exception handler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { ex.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Visibility is set again here so the form is shown even when the try block fails
                // before its own assignment.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal static void InitializeRelations(SAPbouiCOM.Form pertForm, System.Collections.Generic.List<IManufacturingRelations> allRelatedRelations)
        {
            // Each document entry is kept once, so the bulk read asks for distinct keys. For
            // example, relations (child 5, parent 9) and (child 7, parent 9) give [5, 9, 7].
            var idColl = new System.Collections.Generic.List<int>();
            foreach (var relation in allRelatedRelations)
            {
                if (!idColl.Contains(relation.U_ChildDocEntry))
                {
                    idColl.Add(relation.U_ChildDocEntry);
                }

                if (!idColl.Contains(relation.U_ParentDocEntry))
                {
                    idColl.Add(relation.U_ParentDocEntry);
                }
            }

            // A single bulk read covers every collected entry. Any order missing from the result
            // is read on its own by GetMor.
            var morsBulk = BulkUdoConverter.GetBulkObjects<int, IManufacturingOrder>(
                string.Empty,
                CylaLia.ProcessForce.API.Core.ObjectTypes.MO,
                idColl);
            var morRelationCollection = new System.Collections.Generic.List<MORRelationData>();
            // Each relation means the child feeds the parent. Nodes are created on first sight, so
            // each entry appears once. For example, relations 5→9 with quantity 2 and 7→9 with
            // quantity 3 give nodes 5 {successor "9"}, 9 {predecessors (5,"2"), (7,"3")} and 7
            // {successor "9"}, in that order.
            foreach (var relation in allRelatedRelations)
            {
                if (!morRelationCollection.Any(p => p.MorDocEntry == relation.U_ChildDocEntry))
                {
                    var mor = GetMor(morsBulk, relation.U_ChildDocEntry);
                    var morRelationData = new CylaLia.ProcessForce.Gantt.Controls.Pert.Model.MORRelationData
                    {
                        MorDocEntry = relation.U_ChildDocEntry,
                        MorDocNum = mor.DocNum,
                        MorHeaderItemCode = mor.U_ItemCode,
                        MorHeaderRevision = mor.U_Revision,
                        MorHeaderQuantity = mor.U_Quantity,
                        MorHeaderStatus = mor.U_Status,
                        MorHeaderReqDate = mor.U_RequiredDate
                    };

                    morRelationCollection.Add(morRelationData);
                }

                // Repeated relations for the same pair do not add a duplicate successor string.
                if (!morRelationCollection.Where(p => p.MorDocEntry == relation.U_ChildDocEntry).First().Successors.Contains(relation.U_ParentDocEntry.ToString()))
                {
                    morRelationCollection.Where(p => p.MorDocEntry == relation.U_ChildDocEntry).First().Successors.Add(relation.U_ParentDocEntry.ToString());
                }

                if (!morRelationCollection.Any(p => p.MorDocEntry == relation.U_ParentDocEntry))
                {
                    var mor = GetMor(morsBulk, relation.U_ParentDocEntry);
                    var morRelationData = new CylaLia.ProcessForce.Gantt.Controls.Pert.Model.MORRelationData
                    {
                        MorDocEntry = relation.U_ParentDocEntry,
                        MorDocNum = mor.DocNum,
                        MorHeaderItemCode = mor.U_ItemCode,
                        MorHeaderRevision = mor.U_Revision,
                        MorHeaderQuantity = mor.U_Quantity,
                        MorHeaderStatus = mor.U_Status,
                        MorHeaderReqDate = mor.U_RequiredDate
                    };

                    morRelationCollection.Add(morRelationData);
                }

                // Predecessors are matched by entry only, so when a pair repeats, the quantity of
                // its first relation is the one kept.
                if (!morRelationCollection.Where(p => p.MorDocEntry == relation.U_ParentDocEntry).First().Predacessords.Any(p => p.DocEntry == relation.U_ChildDocEntry.ToString()))
                {
                    morRelationCollection.Where(p => p.MorDocEntry == relation.U_ParentDocEntry).First().Predacessords.Add(new Predacessor(relation.U_ChildDocEntry.ToString(), relation.U_Quantity.ToString()));
                }
            }

            var rowCollection = new CylaLia.ProcessForce.Gantt.Controls.Pert.Model.PertMorRelationDataCollection();
            rowCollection.Data = new CylaLia.ProcessForce.Gantt.Controls.Pert.Model.MORRelationData[morRelationCollection.Count];
            rowCollection.Data = morRelationCollection.ToArray();
            rowCollection.Source = "MOR";
            var xml = CylaLia.ProcessForce.Gantt.Controls.Pert.Model.PertMorRelationDataCollection.Serialize(rowCollection);
            // The location is the assembly file's path, so Parent yields the folder that contains
            // it.
            var folder = new DirectoryInfo(Assembly.GetExecutingAssembly().Location).Parent.FullName;
            // The cast on the next line succeeds only if the item was given the host's class ID,
            // as InitializeForm does.
            var box = ((SAPbouiCOM.ActiveX)pertForm.Items.Item("PertChrt").Specific).Object;

            var host = (VisualizeMorsSchedulingBoardHost)box;
            // The language enum is sent as its name string.
            host.SetLanguage(CylaLia.Core.Connection.ConnectionHolder.Application.Language.ToString());
            // The control is signed in to the event server before the data is passed, and both
            // steps run on a background task, so this method returns before the chart is filled.
            // An exception thrown inside the task is reported and registered there.
            Task task = new Task(() =>
            {
                try
                {
                    host.Authenticate(
                        CylaLia.Core.Connection.ConnectionHolder.EventServer.ServerName,
                        CylaLia.Core.Connection.ConnectionHolder.EventServer.ServerPassword);
                    host.SetData(folder, xml);
                }
                catch (System.Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            });
            // The task is started but not awaited or stored.
            task.Start();
        }

        // Returns the first bulk-loaded order with the given entry. Otherwise it creates an empty
        // order document and loads it by key, so orders outside the bulk result still yield a
        // node.
        private static CylaLia.ProcessForce.API.Documents.ManufacturingOrder.IManufacturingOrder GetMor(
            System.Collections.Generic.List<CylaLia.ProcessForce.API.Documents.ManufacturingOrder.IManufacturingOrder> morsBulk,
            int morDocEntry)
        {
            if (morsBulk.Any(p => p.DocEntry == morDocEntry))
            {
                return morsBulk.Where(p => p.DocEntry == morDocEntry).First();
            }
            else
            {
                IManufacturingOrder mor = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.MO);
                mor.GetByKey(morDocEntry.ToString());
                return mor;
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
    }
}
