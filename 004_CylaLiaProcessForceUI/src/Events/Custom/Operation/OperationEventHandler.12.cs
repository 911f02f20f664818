/*
 * Serves the operation form: two static helpers fill name columns in the per-resource data table
 * by handing a code-to-name lookup delegate to FillDynamicValuesForDataTable, and the resize
 * handler lays the form out again after a size change.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    using BaseForms;
    using BaseForms.Custom.Operation;
    using Common;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API;
    using CylaLia.ProcessForce.API.Constants;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Tools;
    using DoubleClick.Custom.Operation;
    using Linking;
    using PAPS;
    using PostSharp.Patterns.Diagnostics;
    using PP.BaseForms.APS;
    using PP.BaseForms.PAPS;
    using ReportGenerator.MRP.Orders;
    using SAPbouiCOM;

    /// <summary>
    /// Bound to the "DORBEFEN_Operation" form by EnableEvent; all handlers here run for that screen
    /// only.
    /// </summary>
    [EnableEvent("DORBEFEN_Operation")]
    public class OperationEventHandler : ApplicationItemEvent
    {
        public static void FillResPropname(SAPbouiCOM.Form frm)
        {
            // The per-resource table, the property code field, the property name field and
            // GetResourcePropertyName are passed together, so names are resolved from codes in
            // that table.
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item(OperationFormData.TABLES_PERRES), OperationFormData.FIELDS_PERRES_U_PROPCODE, OperationFormData.FIELDS_PERRES_U_PROPNAME, new DataTableDbDataSourceTools.ReturnValueDelegate(OperationEventHandler.GetResourcePropertyName));
        }

        public static string GetResourcePropertyName(string propertiesCode)
        {
            return ItemUtils.Technology.GetResourcePropertyName(null, propertiesCode);
        }

        //PFPP-2596
        public static void FillResWordName(SAPbouiCOM.Form frm)
        {
            // Uses the same pattern as FillResPropname, but for the word code and word name
            // columns, with GetResourceWordName as the lookup.
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item(OperationFormData.TABLES_PERRES), OperationFormData.FIELDS_PERRES_U_WORDCODE, OperationFormData.FIELDS_PERRES_U_WORDNAME, new DataTableDbDataSourceTools.ReturnValueDelegate(OperationEventHandler.GetResourceWordName));
        }

        //PFPP-2596
        public static string GetResourceWordName(string wordCode)
        {
            return ItemUtils.Technology.GetWordName(null, wordCode);
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {

            // When DisableEventAfterResize is set, the whole handler is skipped, so neither the
            // restore helper nor the frame resizer runs.
            if (DisableEventAfterResize == false)
            {

                var form = itemEvent.CurrentForm;

                // The restore helper handles the event first; the frame resizer then runs only
                // while the form is visible.
                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

                //<PFPP-2002 - dostosowanie wymiarów ramek okna do potrzeb>
                if (form.Visible) formresizer.Resize(ref form);
                //</PFPP-2002 - dostosowanie wymiarów ramek okna do potrzeb>
            }
        }
    }
}
