/*
 * Handles item events for the form bound to the "DORBEFEN_Operation" event. It fills the name
 * columns of the form's "PerRes" data table by looking up each row's code through the lookup
 * methods here. On resize, it first passes the event to the restore helper and then resizes the
 * form.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.CstmMng;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.PF_Ex;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Application;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Notifications;
using CylaLia.ProcessForce.API.ProductReportHelpers;
using CylaLia.ProcessForce.API.TimeManagement.TimeReportIssues;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.UI.Forms.Custom.Operation.ProductDefectOrder;
using CylaLia.ProcessForce.UI.OperationsHelpers.OperationsForm;
using ColumnText = CylaLia.Core.UI.Columns.ColumnText;
using Form = CylaLia.Core.UI.InteractionForms.Form;
using NLog;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    [EnableEvent("DORBEFEN_Operation")]
    public class OperationEventHandler : ApplicationItemEvent
    {
        [Extreme]
        public static void FillResPropname(SAPbouiCOM.Form frm)
        {
            // Passes the "PerRes" table, the source column U_PrpCode, the target column PrpName
            // and GetResourcePropertyName as the lookup that turns a code into a name.
            Core.UI.Tools.DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_PrpCode", "PrpName", GetResourcePropertyName);
        }

        [Extreme]
        public static string GetResourcePropertyName(string propertiesCode)
        {
            string retVal = API.Tools.ItemUtils.Technology.GetResourcePropertyName("", propertiesCode);
            return retVal;
        }

        [Extreme]
        public static void FillResWordName(SAPbouiCOM.Form frm)
        {
            // Follows the same pattern as FillResPropname, but maps U_WordCode to U_WordName
            // through GetResourceWordName.
            Core.UI.Tools.DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_WordCode", "U_WordName", GetResourceWordName);
        }

        [Extreme]
        public static string GetResourceWordName(string wordCode)
        {
            string retVal = API.Tools.ItemUtils.Technology.GetWordName("", wordCode);
            return retVal;
        }

        [Extreme]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // When the restore helper asks for resize handling to be skipped, the method returns
            // before either helper runs.
            if (formRestoreAdjHelper.DisableEventAfterResize)
            { return; }
            var frm = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(frm, ref itemEvent);
            // The restore helper has already run at this point, but the layout resize only happens
            // while the form is visible.
            if (frm.Visible)
                formresizer.Resize(ref frm);
        }
    }
}
