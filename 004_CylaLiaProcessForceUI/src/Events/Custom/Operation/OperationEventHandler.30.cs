using CylaLia.ProcessForce.API.Tools;

using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;



namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    /// <summary>
    /// Binds this handler to forms of type DORBEFEN_Operation.
    /// </summary>
    [EnableEvent("DORBEFEN_Operation")]
    [PostSharp.Patterns.Diagnostics.Log("extreeme")]
    public class OperationEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// Based on DataSource PropCode  displays PropName
        /// </summary>
        /// <param name="frm"></param>
        public static void FillResPropname(SAPbouiCOM.Form frm)
        {
            // Reads codes from column U_PrpCode of the "PerRes" data table and fills column
            // PrpName with the name looked up for each code.
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_PrpCode", "PrpName", GetResourcePropertyName);
        }

        /// <summary>
        /// Returns the resource property name for the given property code
        /// </summary>
        /// <param name="propertiesCode"></param>
        public static string GetResourcePropertyName(string propertiesCode)
        {
            // The first argument is passed as an empty string; only the property code varies.
            return ItemUtils.Technology.GetResourcePropertyName("",propertiesCode);
        }
        /// <summary>
        /// Based on DataSource WordCode  displays WordName
        /// </summary>
        /// <param name="frm"></param>
        public static void FillResWordName(SAPbouiCOM.Form frm)
        {
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_WordCode", "U_WordName", GetResourceWordName);

        }

        /// <summary>
        /// Returns the word name for the given word code
        /// </summary>
        /// <param name="wordCode"></param>
        public static string GetResourceWordName(string wordCode)
        {
            return ItemUtils.Technology.GetWordName("", wordCode);
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // When the restore/adjust helper reports events after resize as disabled, the handler
            // returns before touching the form, so neither the helper nor the resizer runs.
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;
            Form form = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
            // The layout is resized only for a visible form; a hidden form still passes through
            // the restore/adjust helper above.
            if (form.Visible)
                formresizer.Resize(ref form);
        }


    }
}
