/*
 * Handles UI events for the form type named in the EnableEvent attribute and supplies code-to-name
 * resolvers for the "PerRes" data table. Each Fill method hands the data table tool a code column,
 * a name column and one of the lookup methods below.
 */
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    [EnableEvent("DORBEFEN_Operation")]
    public class OperationEventHandler : ApplicationItemEvent
    {
        [Log]
        public static void FillResPropname(Form frm)
        {
            // The lookup method is passed as a delegate; this name column has no U_ prefix, unlike
            // the word-name column.
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_PrpCode", "PrpName", GetResourcePropertyName);
        }

        [Log]
        public static string GetResourcePropertyName(string propertiesCode)
        {
            return ItemUtils.Technology.GetResourcePropertyName("", propertiesCode);
        }

        [Log]
        public static void FillResWordName(Form frm)
        {
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_WordCode", "U_WordName", GetResourceWordName);
        }

        [Log]
        public static string GetResourceWordName(string wordCode)
        {
            return ItemUtils.Technology.GetWordName("", wordCode);
        }

        [Log]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // While the restore helper has this flag set, the whole resize handling is skipped.
            if (!formRestoreAdjHelper.DisableEventAfterResize)
            {
                var form = itemEvent.CurrentForm;
                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                // The restore helper always sees the event first; the layout resize then runs only
                // for a visible form.
                if (form.Visible)
                    formresizer.Resize(ref form);
            }
        }
    }
}
