/*
 * Fills the name columns of the form's "PerRes" data table from the code column of each row, using
 * Technology lookups for resource property names and word names. It also handles the resize-after
 * item event for the form type named in the EnableEvent attribute, passing the event first to the
 * restore helper and then to the layout resizer.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Custom.Handlers.FormResizer;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Core.ExtensionMethods;
using CylaLia.ProcessForce.UI.Controller;
using CylaLia.ProcessForce.UI.Controller.Interfaces;
using CylaLia.ProcessForce.UI.MatrixRows.PerRes;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    [EnableEvent("DORBEFEN_Operation")]
    public class OperationEventHandler : ApplicationItemEvent
    {
        [Log()]
        public static void FillResPropname(Form frm)
        {
            // Gives the shared helper the "U_PrpCode" source column, the "PrpName" target column
            // and GetResourcePropertyName as the delegate that turns a code into a name.
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_PrpCode", "PrpName", GetResourcePropertyName);
        }

        public static string GetResourcePropertyName(string propertiesCode)
        {
            return ItemUtils.Technology.GetResourcePropertyName("", propertiesCode);
        }

        [Log()]
        public static void FillResWordName(Form frm)
        {
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_WordCode", "U_WordName", GetResourceWordName);
        }

        public static string GetResourceWordName(string wordCode)
        {
            return ItemUtils.Technology.GetWordName("", wordCode);
        }

        [Log(ExceptionMessage = "Error on form resize after", MessageType = LogManager.DefaultExceptionCustomMessageType)]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Returns early when the helper's flag is set, so neither the restore handling nor the
            // resize runs for this event.
            if (formRestoreAdjHelper.DisableEventAfterResize) return;
            var frm = itemEvent.CurrentForm;

            formRestoreAdjHelper.OnFormResize(frm, ref itemEvent);

            // The restore helper has already run above, whether or not the form is visible; only
            // the layout resize depends on visibility.
            if (frm.Visible)
                formresizer.Resize(ref frm);
        }


    }
}
