/*
 * Handles the resize-after event for its form and provides static helpers that fill name columns
 * of the form's "PerRes" data table from code columns, passing a lookup method that maps each code
 * to its name.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Custom.Attributes;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    /// <summary>
    /// Binds this handler to the form type "DORBEFEN_Operation", so its events fire only for that
    /// form.
    /// </summary>
    [EnableEvent("DORBEFEN_Operation")]
    public class OperationEventHandler : ApplicationItemEvent
    {
        public static void FillResPropname(Form frm)
        {
            // Passes the code column, the target name column and GetResourcePropertyName as the
            // per-code lookup.
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_PrpCode", "PrpName", GetResourcePropertyName);
        }

        public static String GetResourcePropertyName(String propertiesCode)
        {
            return ItemUtils.Technology.GetResourcePropertyName("", propertiesCode);
        }

        public static void FillResWordName(Form frm)
        {
            // Same pattern as FillResPropname, but maps word codes into U_WordName through
            // GetResourceWordName.
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_WordCode", "U_WordName", GetResourceWordName);
        }

        public static String GetResourceWordName(String wordCode)
        {
            return ItemUtils.Technology.GetWordName("", wordCode);
        }


        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // While the restore helper's flag is set, returns early so neither step below
                // runs.
                if (formRestoreAdjHelper.DisableEventAfterResize) return; 

                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                formRestoreAdjHelper.OnFormResize(form,ref itemEvent);
                // Layout is resized only for visible forms, but the restore helper is told of
                // every resize that gets past the flag check.
                if (form.Visible)
                    formresizer.Resize(ref form);
            }
            catch
            {

                throw;
            }
        }

    }
}
