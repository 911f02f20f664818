/*
 * Fills name columns in the "PerRes" data table through lookup callbacks, and handles resizing for
 * the form named in the EnableEvent attribute. On resize, the restore helper runs first and the
 * general resizer runs only while the form is visible.
 */
using CylaLia.ProcessForce.API.Tools;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    [EnableEvent("DORBEFEN_Operation")]
    public class OperationEventHandler : ApplicationItemEvent
    {
        
        public static void FillResPropname(SAPbouiCOM.Form frm)
        {
            // GetResourcePropertyName is passed as the lookup for turning U_PrpCode values into
            // the PrpName column.
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_PrpCode", "PrpName", GetResourcePropertyName);
        }

        public static string GetResourcePropertyName(string propertiesCode)
        {
            // The first argument is always an empty string; only the property code varies.
            return ItemUtils.Technology.GetResourcePropertyName("", propertiesCode);
        }

        public static void FillResWordName(SAPbouiCOM.Form frm)
        {
            // This works like FillResPropname, but maps U_WordCode to U_WordName.
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_WordCode", "U_WordName", GetResourceWordName);
        }

        public static string GetResourceWordName(string wordCode)
        {
            return ItemUtils.Technology.GetWordName("", wordCode);
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // When the restore helper sets this flag, all resize handling is skipped.
            if (formRestoreAdjHelper.DisableEventAfterResize) return;

            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
            // Hidden forms are not passed to formresizer.
            if (form.Visible)
                formresizer.Resize(ref form);

        }
    }
}
