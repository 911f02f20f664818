/*
 * Builds the context menu for the NCMR transaction form and handles its two entries: creating a
 * new activity and opening the activity report for related activities. Both handlers read the
 * header record of the "@DORBEFEN_ONTR" data source on the current form, pass its document keys on
 * under the "DORBEFEN_NcmrTrans" document type, then release the COM objects they obtained.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Events.SAP.Activity;
using CylaLia.ProcessForce.UI.Forms.Custom.ActivityReport;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction
{
    internal class NcmrTransactionHelper
    {
        internal static ContextMenuManager InitializeContextMenu()
        {
            var CTM = new ContextMenuManager(true);

            // Both items get an enable delegate built from fm_OK_MODE, tying their availability to
            // the form's OK mode.
            CTM.Add(new ContextMenuItem("DORBEFEN_NcmrTransCreateActivity", "DORBEFEN_NewActivity", ContextMenuType.String, ContextMenuItemType.Static, ContextMenuItem.CreateEnabledOnModeDel(true, BoFormMode.fm_OK_MODE)), 1);
            CTM.Add(new ContextMenuItem("DORBEFEN_NcmrTransRelatedActivities", "DORBEFEN_RelatedActivities", ContextMenuType.String, ContextMenuItemType.Static, ContextMenuItem.CreateEnabledOnModeDel(true, BoFormMode.fm_OK_MODE)), 2);
            
            return CTM;
        }

        internal static void HandleNewActivity(PMenuEvent menuEvent)
        {
            var sap = menuEvent.CurrentForm.DataSources;
            var bu = sap.DBDataSources;
            var dbd = bu.Item("@DORBEFEN_ONTR");
            // Row 0 of the data source is the header record, so DocNum and DocEntry identify the
            // open document.
            var doc = dbd.GetValue("DocNum", 0);
            var entr = dbd.GetValue("DocEntry", 0);

            AcctivityAssigner.AssignActivity("DORBEFEN_NcmrTrans", doc, entr, "", "");

            // The COM wrappers are released in reverse order of acquisition: data source,
            // collection, then the DataSources object.
            Memory.ReleaseComObject(new object[] { dbd, bu, sap });
        }

        internal static void HandleRelatedActivity(PMenuEvent menuEvent)
        {
            // The report's static DocType and DocEntry are set before LoadForm so they are already
            // in place when the report form loads.
            ActivityReportForm.DocType = "DORBEFEN_NcmrTrans";
            var sap = menuEvent.CurrentForm.DataSources;
            var bu = sap.DBDataSources;
            var dbd = bu.Item("@DORBEFEN_ONTR");
            ActivityReportForm.DocEntry = dbd.GetValue("DocEntry", 0);

            FormDispatcher.Dispatch("DORBEFEN_ActivRpt").LoadForm(null);

            Memory.ReleaseComObject(new object[] { dbd, bu, sap });
        }
    }
}
