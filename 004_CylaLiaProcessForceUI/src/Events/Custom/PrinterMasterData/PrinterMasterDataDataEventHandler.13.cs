/*
 * Handles data events for forms whose FormTypeEx is DORBEFEN_PrintMstData by running a printer
 * master data document object against the form's contents. Each before-event gets a new document
 * from the factory, fills it from the form, and asks it to check or adjust the form. A failed
 * check or any exception shows a status-bar error and calls SetBubbleEvent(false) to stop the add,
 * update or delete. Only the update pair shares state: the before-event stores the form and
 * document in tempForm and tempUdo, and the after-event reuses them, so it relies on the
 * before-event having run first.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PrinterMasterData;
using IPrinterMasterData = CylaLia.ProcessForce.API.Documents.PrinterMasterData.IPrinterMasterData;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrinterMasterData
{
    using global::CylaLia.Core.UI.Events;
    using global::CylaLia.Core.UI.Tools;

    using global::PostSharp.Patterns.Diagnostics;

    [ExtremeLogging]
    internal partial class PrinterMasterDataDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing suspends form redraw while the document reads and writes items; the
                // finally block unfreezes even when an exception is thrown.
                form.Freeze(true);
                var UDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as IPrinterMasterData;
                (UDO as UIUDOBean).LoadFromForm(form);
                // A false result means the document rejected the add, and its ErrorDescription
                // carries the reason shown to the user.
                if (!(UDO as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", UDO.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are fields rather than locals because OnFormDataUpdateAfter writes this
                // same document back to this same form. Unlike add and delete, the form is not
                // frozen here.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as IPrinterMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                this.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Errors are only reported here; SetBubbleEvent is not called in this after-event.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var UDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as IPrinterMasterData;
                (UDO as UIUDOBean).LoadFromForm(form);
                // Only the delete check runs; unlike add and update, nothing is written back to
                // the form before the delete goes ahead.
                if (!UDO.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", UDO.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// The document is filled from the freshly loaded form and then written back, so any values
        /// it derives appear on screen.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var UDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as IPrinterMasterData;
                (UDO as UIUDOBean).LoadFromForm(form);
                (UDO as UIUDOBean).LoadToForm(form);
                // Setting OK mode after LoadToForm presents the loaded record as unmodified.
                form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // A load failure is shown but the event is not cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// The comparison is exact and case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_PrintMstData are routed to this handler.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintMstData";
        }
    }
}
