/*
 * Handles item events for forms of type "DORBEFEN_OnPorReport", whose resize layout comes from an
 * XML form definition loaded at construction. Link presses in the "results" matrix are intercepted
 * for two columns. For each, the handler reads the DocNum shown in that row of the "Data" table
 * and looks up the matching DocEntry in the corresponding user table. It then releases the table's
 * COM reference, opens the document form by that DocEntry, and cancels the standard link action.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Enums;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Journal;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Journal.Actions;
using CylaLia.ProcessForce.UI.Menu;
using CylaLia.Core;
using CylaLia.Core.UI;
using System.Runtime.InteropServices;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderSelector.Batches
{
    [EnableEvent("DORBEFEN_OnPorReport")]
    class PickOrderBatchSelectorOnPorReportEventHandler : ApplicationItemEvent
    {
        public PickOrderBatchSelectorOnPorReportEventHandler()
        {
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            // The path is built from the process's current working directory at construction time,
            // so it only resolves if the application runs from its install folder.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"/UI/Forms/Custom/PickOrderSelector/Batches/DORBEFEN_PickOrderBatchSelectorOnPorReportForm.xml");
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Ordinal, case-sensitive comparison against the form type.
            return (itemEvent.FormTypeEx == "DORBEFEN_OnPorReport");
        }

        public override void OnMatrixLinkPressedBefore(String FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "results" && itemEvent.ColUID == "PODocNum")
            {
                DataTable res_PickOrder = (DataTable)itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                String strDocNum = (string)res_PickOrder.GetValue("PODocNum", itemEvent.Row);
                // The matrix shows DocNum, but the form is opened by DocEntry, so the number is
                // translated through the table.
                int iDocEnt = QueryManager.ExecuteSimpleQuery<int>("", "@DORBEFEN_OPOR", "DocEntry", "DocNum", strDocNum);
                String strDocEnt = iDocEnt.ToString();
                Marshal.ReleaseComObject(res_PickOrder);
                FormOpener.OpenDocumentForm("DORBEFEN_24", strDocEnt, ObjectTypes.ctPickOrder);
                // Setting BubbleEvent to false stops SAP Business One from running its own
                // link-press handling after this form has been opened.
                SetBubbleEvent(false);
            }

            // This is a separate check rather than an else branch, but the column IDs differ, so
            // at most one branch runs per event.
            if (itemEvent.ItemUID == "results" && itemEvent.ColUID == "MODocNum")
            {
                DataTable res_PickOrder = (DataTable)itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                String strDocNum = (string)res_PickOrder.GetValue("MODocNum", itemEvent.Row);
                int iDocEnt = QueryManager.ExecuteSimpleQuery<int>("", "@DORBEFEN_OMOR", "DocEntry", "DocNum", strDocNum);
                String strDocEnt = iDocEnt.ToString();
                Marshal.ReleaseComObject(res_PickOrder);
                FormOpener.OpenDocumentForm("DORBEFEN_6", strDocEnt, ObjectTypes.ctProdOrd);
                SetBubbleEvent(false);
            }

        }

    }
}
