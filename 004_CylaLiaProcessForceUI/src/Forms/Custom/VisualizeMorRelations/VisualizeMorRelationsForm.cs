/*
 * Shows manufacturing orders and their parent/child relations as a PERT chart inside an ActiveX
 * control on a SAP Business One form. InitializeForm binds the "PertChrt" item to the chart
 * control class while the form is frozen. InitializeRelations is a separate static entry point
 * that needs that item to exist already. It gathers the doc entries from both ends of every
 * relation and bulk-loads those orders. It then builds one node per order, linked by successors
 * and predecessors, serializes the nodes and passes them to the chart host on a background task.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Main;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.ManufacturingRelations;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Gantt.Controls.Pert;
using CylaLia.ProcessForce.Gantt.Controls.Pert.Model;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Forms.Custom.VisualizeMorRelations
{
    [LoadForm(formType: "DORBEFEN_VisMorRel", filename: @"UI/Forms/Custom/VisualizeMorRelations/DORBEFEN_VisualizeMorRelationsForm.xml", menuItemUid: "DORBEFEN_VisMorRel",
    requiredLicenceTypes: RequiredLicenceType.VisualizeMorRelations, installRequielendLicenceTypes: RequiredLicenceType.Base)]
    internal class VisualizeMorRelationsForm : AbstractFormInitializer
    {
        public VisualizeMorRelationsForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freezing holds back redraws while the ActiveX class is set; the finally block
                // unfreezes and shows the form whether or not that step throws.
                form.Freeze(true);

                form.Visible = true;
                ActiveX pertChart = form.Items.Item("PertChrt").Specific;
                // Setting ClassID creates the control. InitializeRelations later casts
                // pertChart.Object to VisualizeMorRelationsHost, so this class must yield that
                // host type.
                pertChart.ClassID = "CylaLia.ProcessForce.Gantt.View.VisualizeMorRelationsMapx64";
            }
            catch (Exception ex)
            {
                // The error is shown and registered but not rethrown, so the form still opens,
                // possibly with an empty chart.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal static void InitializeRelations(SAPbouiCOM.Form pertForm, List<IManufacturingRelations> allRelatedRelations)
        {
            #region Preparing data

            // Holds each distinct doc entry from both ends of every relation. For example,
            // child→parent relations 10→20 and 30→20 give [10, 20, 30].
            List<int> docEntries = new List<int>();

            foreach (IManufacturingRelations relation in allRelatedRelations)
            {
                if (!docEntries.Contains(relation.U_ChildDocEntry))
                {
                    docEntries.Add(relation.U_ChildDocEntry);
                }
                if (!docEntries.Contains(relation.U_ParentDocEntry))
                {
                    docEntries.Add(relation.U_ParentDocEntry);
                }
            }

            // Loads every order in one bulk call; GetMor covers any entry this list lacks.
            List<IManufacturingOrder> mors = BulkUdoConverter.GetBulkObjects<int, IManufacturingOrder>("", CylaLia.ProcessForce.API.Core.ObjectTypes.MOR, docEntries);

            #endregion Preparing data

            // Holds one node per order, keyed by MorDocEntry; a node is added the first time
            // either end of a relation names that order.
            List<MORRelationData> MORRelationDatas = new List<MORRelationData>();
            foreach (IManufacturingRelations relation in allRelatedRelations)
            {
                if (!MORRelationDatas.Any(p => p.MorDocEntry == relation.U_ChildDocEntry))
                {
                    var morChild = GetMor(mors, relation.U_ChildDocEntry);
                    var child = new MORRelationData()
                    {
                        MorDocEntry = relation.U_ChildDocEntry,
                        MorDocNum = morChild.DocNum,
                        MorHeaderItemCode = morChild.U_ItemCode,
                        MorHeaderRevision = morChild.U_Revision,
                        MorHeaderQuantity = morChild.U_Quantity,
                        MorHeaderStatus = morChild.U_Status,
                        MorHeaderReqDate = morChild.U_RequiredDate
                    };

                    MORRelationDatas.Add(child);
                }

                // On the child's node, the parent is recorded as a successor using the doc entry
                // as a string; a repeated relation between the same pair adds no second edge.
                if (!MORRelationDatas.Where(p => p.MorDocEntry == relation.U_ChildDocEntry).First().Successors.Contains(relation.U_ParentDocEntry.ToString()))
                {
                    MORRelationDatas.Where(p => p.MorDocEntry == relation.U_ChildDocEntry).First().Successors.Add(relation.U_ParentDocEntry.ToString());
                }

                if (!MORRelationDatas.Any(p => p.MorDocEntry == relation.U_ParentDocEntry))
                {
                    var morParent = GetMor(mors, relation.U_ParentDocEntry);
                    var parent = new MORRelationData()
                    {
                        MorDocEntry = relation.U_ParentDocEntry,
                        MorDocNum = morParent.DocNum,
                        MorHeaderItemCode = morParent.U_ItemCode,
                        MorHeaderRevision = morParent.U_Revision,
                        MorHeaderQuantity = morParent.U_Quantity,
                        MorHeaderStatus = morParent.U_Status,
                        MorHeaderReqDate = morParent.U_RequiredDate,
                    };

                    MORRelationDatas.Add(parent);
                }

                // On the parent's node, the child and the relation quantity are recorded as a
                // predecessor. Only the first relation for a pair counts: 10→20 with quantity 5
                // and then 10→20 with quantity 7 leaves node 20 with predecessor ("10", "5").
                if (!MORRelationDatas.Where(p => p.MorDocEntry == relation.U_ParentDocEntry).First().Predacessords.Any(p => p.DocEntry == relation.U_ChildDocEntry.ToString()))
                    MORRelationDatas.Where(p => p.MorDocEntry == relation.U_ParentDocEntry).First().Predacessords.Add(new Predacessor(relation.U_ChildDocEntry.ToString(), relation.U_Quantity.ToString()));
            }

            var pertDataCollection = new PertMorRelationDataCollection();
            pertDataCollection.Data = new MORRelationData[MORRelationDatas.Count];
            pertDataCollection.Data = MORRelationDatas.ToArray();
            pertDataCollection.Source = "MOR";

            string properties = PertMorRelationDataCollection.Serialize(pertDataCollection);
            // The folder holding the executing assembly is handed to the host together with the
            // serialized data.
            var folder = new DirectoryInfo(Assembly.GetExecutingAssembly().Location).Parent.FullName;

            ActiveX pertChart = pertForm.Items.Item("PertChrt").Specific;
            var host = (VisualizeMorRelationsHost)pertChart.Object;
            // The language is set on the calling thread before the background work begins.
            host.SetLanguage(ConnectionHolder.Application.Language.ToString());

            // The task is started and never awaited, so this method returns at once.
            // Authentication and data loading run on a thread-pool thread, and their errors are
            // reported from inside the task.
            new Task(() =>
            {
                try
                {
                    host.Authenticate(ConnectionHolder.EventServer.ServerName, ConnectionHolder.EventServer.ServerPassword);
                    host.SetData(folder, properties);
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }).Start();
        }

        /// <summary>
        /// Returns the first bulk-loaded order with the matching DocEntry. Otherwise it creates a
        /// new MOR document, calls GetByKey with the entry as a string and returns that object.
        /// </summary>
        private static IManufacturingOrder GetMor(List<IManufacturingOrder> morsBulk, int morDocEntry)
        {
            if (morsBulk.Any(p => p.DocEntry == morDocEntry))
                return morsBulk.Where(p => p.DocEntry == morDocEntry).First();

            IManufacturingOrder obj = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MOR);
            obj.GetByKey(morDocEntry.ToString());
            return obj;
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
