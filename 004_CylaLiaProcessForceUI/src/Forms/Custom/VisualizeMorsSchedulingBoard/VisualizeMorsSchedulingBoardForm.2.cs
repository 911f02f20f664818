/*
 * Shows manufacturing-order relations in an ActiveX chart. InitializeForm sets the chart item's
 * ActiveX class ID. InitializeRelations later casts the object created from that class to its host
 * type, so the form must be initialized first. InitializeRelations gathers every order referenced
 * by the relations and fetches them in one bulk call. It builds one MORRelationData per order,
 * with successor and predecessor links. Then it serializes the set to XML and passes it to the
 * host on a background task. GetMor resolves each order from the bulk result and loads it by key
 * when the bulk list lacks it.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Enums;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.ManufacturingRelations;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Forms.ManufacturingCenter;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.ProcessForce.UI.Forms.Base;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Forms.Custom.VisualizeMorsSchedulingBoard
{
    [LoadForm("UI/Forms/Custom/VisualizeMorRelations/DORBEFEN_VisualizeMorRelationsForm.xml", new string[] { "DORBEFEN_VisSchBrd" }, RequiredLicenceType.DocumentManagement, RequiredLicenceType.ProcessForce)]
    internal class VisualizeMorsSchedulingBoardForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public VisualizeMorsSchedulingBoardForm(Application application)
          : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
                // Visible is set again in finally, so the form is shown even when setting the
                // ActiveX class fails.
                form.Visible = true;
                var ax = form.Items.Item("PertChrt").Specific as ActiveX;

                ax.ClassID = "CylaLia.ProcessForce.Gantt.View.VisualizeMorsSchedulingBoardMapx64";
            }
            catch (Exception ex)
            {
                // A failure is both shown on the status bar and registered with the exception
                // handler.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[]
                {
          ex.Message
                });
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }
        // Builds one entry per distinct order. A relation links a child order to its parent. The
        // child gets the parent in Successors, and the parent gets the child with the relation
        // quantity in Predacessords. For example, relations (child 5, parent 9) and (child 7,
        // parent 9) yield entry 5 with successor "9", entry 7 with successor "9", and entry 9 with
        // predecessors "5" and "7". Any order may appear in many relations, but it gets only one
        // entry.
        internal static void InitializeRelations(SAPbouiCOM.Form pertForm, List<IManufacturingRelations> allRelatedRelations)
        {
            // Collects each referenced doc entry once, so the bulk fetch asks for no order twice.
            List<int> morDocEntries = new List<int>();
            foreach (IManufacturingRelations relation in allRelatedRelations)
            {

                if (!morDocEntries.Contains(relation.U_ChildDocEntry))
                {
                    morDocEntries.Add(relation.U_ChildDocEntry);
                }
                if (!morDocEntries.Contains(relation.U_ParentDocEntry))
                {
                    morDocEntries.Add(relation.U_ParentDocEntry);
                }
            }
            var morsBulk = BulkUdoConverter.GetBulkObjects<int, IManufacturingOrder>(String.Empty, ObjectTypes.ManufacturingOrder, morDocEntries);

            var morDatas = new List<Gantt.Controls.Pert.Model.MORRelationData>();

            foreach (IManufacturingRelations relation in allRelatedRelations)
            {
                // The header fields are copied only when the order first appears, so repeated
                // relations do not create duplicate entries.
                if (!morDatas.Any(p => p.MorDocEntry == relation.U_ChildDocEntry))
                {
                    var mor = GetMor(morsBulk, relation.U_ChildDocEntry);
                    var morData = new Gantt.Controls.Pert.Model.MORRelationData();
                    morData.MorDocEntry = relation.U_ChildDocEntry;
                    morData.MorDocNum = mor.DocNum;
                    morData.MorHeaderItemCode = mor.U_ItemCode;
                    morData.MorHeaderRevision = mor.U_Revision;
                    morData.MorHeaderQuantity = mor.U_Quantity;
                    morData.MorHeaderStatus = mor.U_Status;
                    morData.MorHeaderReqDate = mor.U_RequiredDate;
                    morDatas.Add(morData);
                }
                // First cannot fail here because the block above has just guaranteed an entry for
                // this child. The Contains check keeps each successor listed once.
                if (!morDatas.Where(p => p.MorDocEntry == relation.U_ChildDocEntry).First().Successors.Contains(relation.U_ParentDocEntry.ToString()))
                {
                    morDatas.Where(p => p.MorDocEntry == relation.U_ChildDocEntry).First().Successors.Add(relation.U_ParentDocEntry.ToString());
                }
                if (!morDatas.Any(p => p.MorDocEntry == relation.U_ParentDocEntry))
                {
                    var mor = GetMor(morsBulk, relation.U_ParentDocEntry);
                    var morData = new Gantt.Controls.Pert.Model.MORRelationData();
                    morData.MorDocEntry = relation.U_ParentDocEntry;
                    morData.MorDocNum = mor.DocNum;
                    morData.MorHeaderItemCode = mor.U_ItemCode;
                    morData.MorHeaderRevision = mor.U_Revision;
                    morData.MorHeaderQuantity = mor.U_Quantity;
                    morData.MorHeaderStatus = mor.U_Status;
                    morData.MorHeaderReqDate = mor.U_RequiredDate;
                    morDatas.Add(morData);
                }
                // A predecessor is matched by the child's doc entry as a string. Only the first
                // relation for a given child and parent pair supplies the quantity.
                if (!(morDatas.Where(p => p.MorDocEntry == relation.U_ParentDocEntry).First().Predacessords.Where(p => p.DocEntry == relation.U_ChildDocEntry.ToString()).Any()))
                {
                    morDatas.Where(p => p.MorDocEntry == relation.U_ParentDocEntry).First().Predacessords.Add(new Gantt.Controls.Pert.Model.Predacessor(relation.U_ChildDocEntry.ToString(), relation.U_Quantity.ToString()));
                }

            }


            Gantt.Controls.Pert.Model.PertMorRelationDataCollection data = new Gantt.Controls.Pert.Model.PertMorRelationDataCollection();
            data.Data = new Gantt.Controls.Pert.Model.MORRelationData[morDatas.Count];
            data.Data = morDatas.ToArray();
            // The collection is marked with the "MOR" source before it is serialized for the host.
            data.Source = "MOR";
            var xml = Gantt.Controls.Pert.Model.PertMorRelationDataCollection.Serialize(data);
            // The folder is the directory holding the running assembly, and the host receives it
            // together with the XML.
            var folder = new System.IO.DirectoryInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).Parent.FullName;
            ActiveX activeX = (ActiveX)pertForm.Items.Item("PertChrt").Specific;

            // activeX.Object is the control created from the class ID set in InitializeForm.
            var host = (Gantt.Controls.Pert.VisualizeMorsSchedulingBoardHost)activeX.Object;
            host.SetLanguage(ConnectionHolder.Application.Language.ToString());
            // Authentication and loading run on a background task, so the form stays responsive;
            // errors inside the task are registered there.
            var task = new System.Threading.Tasks.Task(() =>
        {
            try
            {
                host.Authenticate(ConnectionHolder.EventServer.ServerName, ConnectionHolder.EventServer.ServerPassword);
                host.SetData(folder, xml);
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        });
            // The task is started but not awaited, so InitializeRelations returns before the chart
            // has its data.
            task.Start();
        }

        // Uses the bulk-loaded order when its DocEntry is present. Otherwise it creates an empty
        // order document and fills it with GetByKey on the doc entry.
        private static IManufacturingOrder GetMor(List<IManufacturingOrder> morsBulk, int morDocEntry)
        {
            if (morsBulk.Any(p => p.DocEntry == morDocEntry))
            {
                return morsBulk.Where(p => p.DocEntry == morDocEntry).First();
            }
            else
            {
                var mor = (IManufacturingOrder)Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingOrder);
                mor.GetByKey(morDocEntry.ToString());
                return mor;
            }
        }

        // Controls and DataSources hold only empty constructors.
        internal class Controls
        {
            public Controls()
            {
            }
        }

        internal class DataSources
        {
            public DataSources()
            {
            }

            internal class UserDataSources
            {
                public UserDataSources()
                {
                }
            }
        }
    }
}
