/*
 * Handles item events for the operation form. Two fill methods populate name columns of the form's
 * "PerRes" data table, passing each code to a lookup method that returns the matching resource
 * property or word name. On resize, the restore helper adjusts the form first, and the resizer
 * then runs if the form is visible.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Tools;
using SAPbouiCOM;
using CylaLia.Core;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.UI.Controls;
using CylaLia.Core.UI;
using PostSharp.Patterns.Diagnostics;
using Diag = PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.SBO;
using CylaLia.ProcessForce.UI.Reports.WorkStationResource;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    [EnableEvent("DORBEFEN_Operation")]
    public class OperationEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        [Log()]
        public static void FillResPropname(Form frm)
        {
            // The code column U_PrpCode is paired with the PrpName column, and
            // GetResourcePropertyName is passed as the lookup for each code.
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_PrpCode", "PrpName", GetResourcePropertyName);
        }
        [Log()]
        public static string GetResourcePropertyName(string propertiesCode)
        {
            return ItemUtils.Technology.GetResourcePropertyName("", propertiesCode);
        }
        [Log()]
        public static void FillResWordName(Form frm)
        {
            // Follows the same pattern as FillResPropname, pairing U_WordCode with U_WordName
            // through GetResourceWordName.
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_WordCode", "U_WordName", GetResourceWordName);
        }
        [Log()]
        public static string GetResourceWordName(string wordCode)
        {
            return ItemUtils.Technology.GetWordName("", wordCode);
        }
        [Log()]
        public override void OnFormResizeAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            // While the restore helper has post-resize handling switched off, the whole event is
            // skipped, so neither the helper nor the resizer runs.
            if(formRestoreAdjHelper.DisableEventAfterResize)
            return;
            var form = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
            // A hidden form still goes through the restore helper but is not resized.
            if (form.Visible)
                formresizer.Resize(ref form);
        }
    }
}
