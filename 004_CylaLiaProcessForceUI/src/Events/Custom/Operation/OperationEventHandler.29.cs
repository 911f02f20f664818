/*
 * Handles events for forms bound through the EnableEvent attribute. It supplies static helpers
 * that fill name columns of the form's "PerRes" data table from their code columns, using
 * Technology lookups. It also reacts after a form resize: restore adjustment runs first, then
 * layout resizing, unless a shared flag suppresses both.
 */
using System;
using CylaLia.Core.Extensions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Utils;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.License;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Operation")]
    public class OperationEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        #region Fill DataTables
        public static void FillResPropname(SAPbouiCOM.Form frm)
        {
            // Passes GetResourcePropertyName as the lookup that turns a U_PrpCode value into the
            // PrpName value.
            CylaLia.Core.UI.Tools.DataTableDbDataSourceTools.FillDynamicValuesForDataTable(
                frm.DataSources.DataTables.Item("PerRes"), "U_PrpCode", "PrpName", GetResourcePropertyName);
        }

        public static string GetResourcePropertyName(string propertiesCode)
        {
            return ProcessForce.API.Tools.ItemUtils.Technology.GetResourcePropertyName("", propertiesCode);
        }

        public static void FillResWordName(SAPbouiCOM.Form frm)
        {
            // Same pattern as FillResPropname, but maps U_WordCode to U_WordName through
            // GetResourceWordName.
            CylaLia.Core.UI.Tools.DataTableDbDataSourceTools.FillDynamicValuesForDataTable(
                frm.DataSources.DataTables.Item("PerRes"), "U_WordCode", "U_WordName", GetResourceWordName);
        }

        public static string GetResourceWordName(string wordCode)
        {
            return ProcessForce.API.Tools.ItemUtils.Technology.GetWordName("", wordCode);
        }
        #endregion

        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
           
            try
            {
                
                 // When this shared flag is set, the method returns before either helper runs.
                 if (UI.Tools.formRestoreAdjHelper.DisableEventAfterResize)
                    return;
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
              UI.Tools.formRestoreAdjHelper.OnFormResize(oForm, ref itemEvent);

                 // Layout resizing runs only for a visible form, after the restore helper has
                 // processed the event.
                 if (oForm.Visible)
                    CylaLia.ProcessForce.UI.Tools.formresizer.Resize(ref oForm);

            }
            catch (Exception)
            {
                
                // Rethrows the same exception with its original stack trace.
                throw;
            }
        }
    }
}
