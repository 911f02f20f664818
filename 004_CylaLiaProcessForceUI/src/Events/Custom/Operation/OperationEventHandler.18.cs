/*
 * Fills display-name columns of the form's "PerRes" data table from their code columns, and
 * re-lays out the form after a resize. Each fill method passes a lookup method that turns a code
 * into a name to the shared data-table tool, rather than calling the lookup itself. The resize
 * handler first lets the restore helper react, then resizes items only while the form is visible.
 * On failure, every handler shows a status-bar error and rethrows the exception.
 */
using System;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Fields;
using CylaLia.ProcessForce.API.Tools.BatchIssueReceiptTools;
using CylaLia.ProcessForce.Logging;
using CylaLia.ProcessForce.UI.Forms.Documents.Operation.PFM;
using CylaLia.Core;
using CylaLia.Core.Attributes;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database.QueryTools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.WindowsForm;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.ServiceCalls;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.Tools.PFReportTools;
using CylaLia.ProcessForce.DI.Events.Custom;
using CylaLia.ProcessForce.DI.Tools;
using CylaLia.ProcessForce.Plannig.Gantt;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.Forms;
using SAPbobsCOM;
using SAPbouiCOM;
using DataTable = SAPbouiCOM.DataTable;
using CylaLia.ProcessForce.UI.Forms.Documents.Operation.ComplexResourceProcess;
using CylaLia.ProcessForce.API.ItemManagers;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    [EnableEvent("DORBEFEN_Operation")]
    public class OperationEventHandler : ApplicationItemEvent
    {
        #region "Fill Resource PropName/WordName Required Fields"

        public static void FillResPropname(Form frm)
        {
            try
            {
                // Reads codes from U_PrpCode and writes names into PrpName.
                // GetResourcePropertyName is passed as a method group, so the tool decides when to
                // call it.
                DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"),
                    "U_PrpCode", "PrpName",
                    GetResourcePropertyName);
            }
            catch (Exception ex)
            {
                // The status-bar message only tells the user about the error. The rethrow below
                // keeps the exception going to the caller.
                CylaLia.Core.Helpers.MessageBoxHelper.SetMessage(BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error, Errors.ERR04481,
                    Language.displayWinLanguage);
                throw;
            }
        }

        [LogException(Message = "Wystąpił błąd podczas ładowania właściwości")]
        public static string GetResourcePropertyName(string propertiesCode)
        {
            return ItemUtils.Technology.GetResourcePropertyName(String.Empty, propertiesCode);
        }

        /// <summary>
        /// Does the same as FillResPropname, but uses the U_WordCode column, fills U_WordName, and
        /// shows its own error code.
        /// </summary>
        public static void FillResWordName(Form frm)
        {
            try
            {
                // GetResourceWordName is passed as a delegate here, not called, so any lookup
                // failure surfaces inside this try block.
                DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"),
                    "U_WordCode", "U_WordName",
                    GetResourceWordName);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Helpers.MessageBoxHelper.SetMessage(BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error, Errors.ERR04482,
                    Language.displayWinLanguage);
                throw;
            }
        }

        [LogException(Message = "Wystąpił błąd podczas ładowania słowa kodowego")]
        public static string GetResourceWordName(string wordCode)
        {
           return ItemUtils.Technology.GetWordName(String.Empty,wordCode);
        }

        /// <summary>
        ///     Handles resize form after event (FormResizeAfter).
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="itemEvent"></param>

        [LogException]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // When the helper has this flag set, the handler returns at once, so neither the
                // restore helper nor the resizer runs.
                if (formRestoreAdjHelper.DisableEventAfterResize) return;
                var frm = itemEvent.CurrentForm;
                // The restore helper sees the resize even when the form is hidden. Only the item
                // resizing below depends on visibility.
                formRestoreAdjHelper.OnFormResize(frm, ref itemEvent);
                if (frm.Visible)
                {
                    // frm is passed by ref, so the resizer can replace the local form reference.
                    formresizer.Resize(ref frm);
                }
            }
            catch (Exception ex)
            {
                // The message carries ItemUIDs.Operation so it names the operation form, and the
                // exception is still rethrown.
                MessageBoxHelper.SetMessage(BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error,Errors.UI.Item.EventFormResize,Language.displayWinLanguage, ItemUIDs.Operation);
                throw;
            }
        }

        #endregion
    }
}
