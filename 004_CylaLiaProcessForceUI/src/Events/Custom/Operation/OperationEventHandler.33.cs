/*
 * Fills name columns of the "PerRes" data table of the operation form from their code columns, and
 * handles the form's after-resize event. Each fill method hands a code column, a target column and
 * a lookup delegate to a shared data-table helper, which gets each name by calling that delegate.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Custom.Operation;
using CylaLia.ProcessForce.Core;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Formatters;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    [EnableEvent("DORBEFEN_Operation")]
    public class OperationEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Fills the PrpName column of "PerRes" from each row's U_PrpCode, using
        /// GetResourcePropertyName as the lookup.
        /// </summary>
        public static void FillResPropname(Form frm)
        {
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_PrpCode", "PrpName", GetResourcePropertyName);
        }

        public static string GetResourcePropertyName(string propertiesCode)
        {
            return ItemUtils.Technology.GetResourcePropertyName("", propertiesCode);
        }

        /// <summary>
        /// Fills the U_WordName column of "PerRes" from each row's U_WordCode, using
        /// GetResourceWordName as the lookup.
        /// </summary>
        public static void FillResWordName(Form frm)
        {
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_WordCode", "U_WordName", GetResourceWordName);
        }

        public static string GetResourceWordName(string wordCode)
        {
            return ItemUtils.Technology.GetWordName("", wordCode);
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // When the restore helper's flag is set, the whole handler is skipped, including the
            // restore adjustment below.
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;

            Form form = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

            // The layout resize runs only for a visible form, and only after the restore helper
            // has handled the event.
            if (form.Visible)
                formresizer.Resize(ref form);
        }
    }
}
