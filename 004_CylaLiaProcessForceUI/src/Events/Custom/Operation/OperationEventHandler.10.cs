/*
 * Handles item events for a SAP Business One form: it fills name columns of the "PerRes" data
 * table from the codes stored beside them, and re-lays out the form after a resize. Both fill
 * methods hand a code-to-name lookup method to the shared data-table tool, which does the row
 * work.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

using CylaLia.Core.UI.Tools;

using SBO = SAPbouiCOM;
using CylaLia.ProcessForce.API.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    [EnableEvent("DORBEFEN_Operation")]
    public class OperationEventHandler : ApplicationItemEvent
    {
        #region events

        public static void FillResPropname(SBO.Form frm)
        {
            SBO.DataTable res2PropDataTable = frm.DataSources.DataTables.Item("PerRes");
            // The tool is given the code column U_PrpCode, the target column PrpName and
            // GetResourcePropertyName as the lookup.
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(res2PropDataTable, "U_PrpCode", "PrpName", GetResourcePropertyName);
        }

        public static string GetResourcePropertyName(string propertiesCode)
        {
            return ItemUtils.Technology.GetResourcePropertyName("", propertiesCode);
        }

        public static void FillResWordName(SBO.Form frm)
        {
            SBO.DataTable resWordDataTable = frm.DataSources.DataTables.Item("PerRes");
            // This fills the same "PerRes" table as FillResPropname, mapping U_WordCode values
            // into U_WordName.
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(resWordDataTable, "U_WordCode", "U_WordName", GetResourceWordName);
        }

        public static string GetResourceWordName(string wordCode)
        {
            return ItemUtils.Technology.GetWordName("", wordCode);
        }

        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // While the restore helper has its flag set, the handler returns before touching the
            // form.
            if (formRestoreAdjHelper.DisableEventAfterResize == true)
            {
                return;
            }
            SBO.Form frm = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(frm, ref itemEvent);
            // Hidden forms still get the restore adjustment above, but only visible forms are
            // resized.
            if (frm.Visible == true)
            {
                formresizer.Resize(ref frm);
            }
        }

        #endregion
    }
}
