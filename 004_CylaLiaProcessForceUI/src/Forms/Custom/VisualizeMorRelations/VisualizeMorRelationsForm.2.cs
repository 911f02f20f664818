/*
 * Shows manufacturing order relations as a PERT chart in an ActiveX control. InitializeForm binds
 * the chart class to the form's PertChrt item. InitializeRelations, given a form set up that way,
 * turns parent–child relations into one node per manufacturing order, with successors and
 * predecessors, and serializes them to XML for the chart host. Orders come from one bulk call, and
 * GetMor loads any the bulk result lacks one by one. Authentication and data loading run on a
 * background task, so InitializeRelations returns before the chart is filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.ManufacturingRelations;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Gantt.Controls.Pert;
using CylaLia.ProcessForce.Gantt.Controls.Pert.Model;
using CylaLia.Core.Exceptions;
using SAPbouiCOM;
using Application = SAPbouiCOM.Application;

namespace CylaLia.ProcessForce.UI.Forms.Custom.VisualizeMorRelations
{
    [LoadForm(@"UI/Forms/Custom/VisualizeMorRelations/DORBEFEN_VisualizeMorRelationsForm.xml", new[]
        {
            "DORBEFEN_VisMorRel"
        },
            RequiredLicenceType.VisualizeMorRelations
    )]
    internal class VisualizeMorRelationsForm : AbstractFormInitializer
    {
        public VisualizeMorRelationsForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // Setting ClassID on PertChrt creates the chart control. If that throws, the error
                // is shown on the status bar and registered, and the finally block still shows and
                // unfreezes the form.
                form.Visible = true;
                ((ActiveX)(form.Items.Item("PertChrt").Specific)).ClassID = "CylaLia.ProcessForce.Gantt.View.VisualizeMorRelationsMapx64";
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new[] { e.Message });
                ExceptionHandler.RegisterError(e.Message, exception: e);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal static void InitializeRelations(Form pertForm, List<IManufacturingRelations> allRelatedRelations)
        {
            // Collects each distinct child and parent DocEntry once, in the order first met, as
            // the key list for the bulk load.
            List<int> morDocEntries = new List<int>();
            foreach (IManufacturingRelations relation in allRelatedRelations)
            {
                if (!morDocEntries.Contains(relation.U_ChildDocEntry)) morDocEntries.Add(relation.U_ChildDocEntry);
                if (!morDocEntries.Contains(relation.U_ParentDocEntry)) morDocEntries.Add(relation.U_ParentDocEntry);
            }

            List<IManufacturingOrder> morsBulk = BulkUdoConverter.GetBulkObjects<int, IManufacturingOrder>("",
                ObjectTypes.Udo_ManufacturingOrder, morDocEntries);

            List<MORRelationData> morRelationDataCollection = new List<MORRelationData>();
            // Example: for relations (child 5, parent 9, quantity 2) and (child 7, parent 9,
            // quantity 1), the list becomes 5, 9, 7. Nodes 5 and 7 each get successor "9", and 9
            // gets predecessors ("5","2") and ("7","1"). Repeated relations add nothing, since
            // each successor and predecessor is checked before being added.
            foreach (IManufacturingRelations relation in allRelatedRelations)
            {
                // A node is created the first time its DocEntry is seen, so the First() lookups
                // below always find it.
                if (!morRelationDataCollection.Any(p => p.MorDocEntry == relation.U_ChildDocEntry))
                {
                    IManufacturingOrder mor = GetMor(morsBulk, relation.U_ChildDocEntry);
                    MORRelationData parameter = new MORRelationData();
                    parameter.MorDocEntry = relation.U_ChildDocEntry;
                    parameter.MorDocNum = mor.DocNum;
                    parameter.MorHeaderItemCode = mor.U_ItemCode;
                    parameter.MorHeaderRevision = mor.U_Revision;
                    parameter.MorHeaderQuantity = mor.U_Quantity;
                    parameter.MorHeaderStatus = mor.U_Status;
                    parameter.MorHeaderReqDate = mor.U_RequiredDate;
                    morRelationDataCollection.Add(parameter);
                }


                if (!morRelationDataCollection.Where(p => p.MorDocEntry == relation.U_ChildDocEntry).First().Successors
                    .Contains(relation.U_ParentDocEntry.ToString()))
                {
                    morRelationDataCollection.Where(p => p.MorDocEntry == relation.U_ChildDocEntry).First().Successors
                        .Add(relation.U_ParentDocEntry.ToString());
                }

                if (!morRelationDataCollection.Any(p => p.MorDocEntry == relation.U_ParentDocEntry))
                {
                    IManufacturingOrder mor = GetMor(morsBulk, relation.U_ParentDocEntry);
                    MORRelationData parameter = new MORRelationData();
                    parameter.MorDocEntry = relation.U_ParentDocEntry;
                    parameter.MorDocNum = mor.DocNum;
                    parameter.MorHeaderItemCode = mor.U_ItemCode;
                    parameter.MorHeaderRevision = mor.U_Revision;
                    parameter.MorHeaderQuantity = mor.U_Quantity;
                    parameter.MorHeaderStatus = mor.U_Status;
                    parameter.MorHeaderReqDate = mor.U_RequiredDate;
                    morRelationDataCollection.Add(parameter);
                }

                // Predecessors are matched by DocEntry only, so a second relation with the same
                // pair but another quantity keeps the first quantity.
                if (!morRelationDataCollection.Where(p => p.MorDocEntry == relation.U_ParentDocEntry).First().Predacessords
                    .Any(p => p.DocEntry == relation.U_ChildDocEntry.ToString()))

                {
                    morRelationDataCollection.Where(p => p.MorDocEntry == relation.U_ParentDocEntry).First()
                        .Predacessords.Add(new Predacessor(relation.U_ChildDocEntry.ToString(),
                            relation.U_Quantity.ToString()));
                }
            }

            PertMorRelationDataCollection dataCollection = new PertMorRelationDataCollection();
            dataCollection.Data = new MORRelationData[morRelationDataCollection.Count];
            dataCollection.Data = morRelationDataCollection.ToArray();
            // Marks the data as coming from manufacturing orders before it is serialized into the
            // XML handed to SetData.
            dataCollection.Source = "MOR";
            string xml = PertMorRelationDataCollection.Serialize(dataCollection);

            // The directory holding the executing assembly, passed to the host together with the
            // XML.
            string folder = new System.IO.DirectoryInfo(Assembly.GetExecutingAssembly().Location).Parent.FullName;

            var ax = ((ActiveX)pertForm.Items.Item("PertChrt").Specific);
            VisualizeMorRelationsHost host = (VisualizeMorRelationsHost)ax.Object;
            host.SetLanguage(ConnectionHolder.Application.Language.ToString());
            // Authenticate must finish before SetData, so both run in order on one task. The
            // language is set beforehand on the calling thread.
            Task authTask = new Task(() =>
            {
                host.Authenticate(ConnectionHolder.EventServer.ServerName,
                    ConnectionHolder.EventServer.ServerPassword);
                host.SetData(folder, xml);
            });
            authTask.Start();
        }

        // Returns the first bulk-loaded order with this DocEntry. Otherwise it creates a new order
        // document and loads it by key, so a node still gets header values when the bulk result
        // lacks that order.
        private static IManufacturingOrder GetMor(List<IManufacturingOrder> morsBulk, int morDocEntry)
        {
            if (morsBulk.Any(p => p.DocEntry == morDocEntry))
            {
                return morsBulk.Where(p => p.DocEntry == morDocEntry).First();
            }

            IManufacturingOrder mor =
                (IManufacturingOrder)UdoFactoryClass.CreateDocument("", ObjectTypes.Udo_ManufacturingOrder);
            mor.GetByKey(morDocEntry.ToString());
            return mor;
        }

        public class Controls
        {
        }

        public class DataSources
        {
            public class UserDataSources
            {
            }
        }
    }
}
