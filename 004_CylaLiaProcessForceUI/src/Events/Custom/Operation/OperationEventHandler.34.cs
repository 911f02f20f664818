/*
 * Fills display-name columns of the form's "PerRes" data table from code columns through lookup
 * callbacks, and on resize hands the form to a restore helper and then a resizer.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Operation")]
    public class OperationEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public static void FillResPropname(SAPbouiCOM.Form frm)
        {
            // Passes GetResourcePropertyName as the lookup that maps U_PrpCode values to PrpName.
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_PrpCode", "PrpName", GetResourcePropertyName);
        }

        public static string GetResourcePropertyName(string propertiesCode)
        {
            return ItemUtils.Technology.GetResourcePropertyName("", propertiesCode);
        }

        public static void FillResWordName(SAPbouiCOM.Form frm)
        {
            // Same pattern, mapping U_WordCode to U_WordName through GetResourceWordName.
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_WordCode", "U_WordName", GetResourceWordName);
        }

        public static string GetResourceWordName(string wordCode)
        {
            return ItemUtils.Technology.GetWordName("", wordCode);
        }

        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // While this flag is set, neither the helper nor the resizer runs.
            if (formRestoreAdjHelper.DisableEventAfterResize == true)
                return;

            var form = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
            // Layout is recalculated only for visible forms, after the helper has handled the
            // event.
            if (form.Visible)
                formresizer.Resize(ref form);
        }
    }
}
