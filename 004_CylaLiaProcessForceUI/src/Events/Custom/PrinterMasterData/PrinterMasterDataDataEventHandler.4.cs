/*
 * Handles SAP Business One data events for forms whose FormTypeEx is "DORBEFEN_PrintMstData". For
 * add, update, delete and load, each handler builds a printer master data document through
 * UdoFactoryClass and fills it from the form with LoadFromForm. It then either runs a check or
 * writes values back to the form. A failed check or an exception shows an error on the status bar,
 * and in the before handlers it also sets the bubble event to false. The update handlers share
 * state: the before handler stores the form and document in tempForm and tempUdo, and the after
 * handler reuses them, so it relies on the before handler having run for the same update.
 */
using CylaLia.Core.DI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrinterMasterData
{
    internal partial class PrinterMasterDataDataEventHandler : ApplicationDataEvent
    {
	public PrinterMasterDataDataEventHandler()
        {
        }

        /// <summary>
        /// Before an add, the document is loaded from the form and LoadToFormBeforeAdd must return
        /// true; otherwise the document's ErrorDescription is shown and the bubble event is cleared
        /// to stop the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing holds back redraws while the document reads and writes the form; the
                // finally block unfreezes it even when an exception is thrown.
                form.Freeze(true);
                // The as casts give null if the factory returns another type, so the next line
                // would throw and the catch below would report the error and cancel.
                API.Documents.PrinterMasterData.IPrinterMasterData udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PrinterMasterData) as API.Documents.PrinterMasterData.IPrinterMasterData;
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Nothing runs after an add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in fields so OnFormDataUpdateAfter can write this same document back to
                // this same form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PrinterMasterData) as API.Documents.PrinterMasterData.IPrinterMasterData;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Depends on the fields set in OnFormDataUpdateBefore; if they are null or stale, any
            // exception here is only shown on the status bar, and the update already made stays in
            // place.
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                API.Documents.PrinterMasterData.IPrinterMasterData udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PrinterMasterData) as API.Documents.PrinterMasterData.IPrinterMasterData;
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                // Delete only asks CanDelete; nothing is written back to the form.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                API.Documents.PrinterMasterData.IPrinterMasterData udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PrinterMasterData) as API.Documents.PrinterMasterData.IPrinterMasterData;
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                (udo as API.Core.UIUDOBean).LoadToForm(form);
                // Setting OK mode after LoadToForm keeps the values just written from leaving the
                // form marked as changed.
                form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                // Load errors are only reported; this handler does not touch the bubble event.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Matches only this exact form type string, compared case-sensitively.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintMstData";
        }
    }
}
