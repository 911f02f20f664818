/*
 * Reacts to data events on the printer master data form. Before an add, update or delete, it
 * creates a printer master data document from the factory and fills it from the form. The document
 * then validates or adjusts the form, and a failure cancels the event with a status bar error.
 * After a load, it refills the form from a fresh document and puts the form in OK mode. The update
 * pair shares tempForm and tempUdo, so OnFormDataUpdateBefore must run before
 * OnFormDataUpdateAfter for the same form.
 */
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PrinterMasterData;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using CylaLia.Core.Extensions;
using CylaLia.ProcessForce.API.Core.ValueObjects;
using CylaLia.ProcessForce.Extensions;
using CylaLia.ProcessForce.ValueObjects.ValueObjects;
using CTCore = CylaLia.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrinterMasterData
{
    partial class PrinterMasterDataDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public PrinterMasterDataDataEventHandler() : base()
        {

        }

        /// <summary>
        /// Runs before an add is committed. LoadToFormBeforeAdd returning false and any exception
        /// take the same path: the add error message is shown and bubbling is switched off, so the
        /// add is cancelled.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form redrawing while the document reads and writes its
                    // fields. The finally block unfreezes it even when validation throws.
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_PrintMstData) as IPrinterMasterData;
                    (udo as UIUDOBean).LoadFromForm(form);
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        // The message key selects the add error text, and the document's
                        // ErrorDescription supplies the specific reason.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        (this as CTCore.UI.Events.IApplicationDataEvent).SetBubbleEvent(false);
                    }
                }
                catch (Exception Ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", Ex.Message);
                    (this as CTCore.UI.Events.IApplicationDataEvent).SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike add and delete, this path does not freeze the form. Both the form and the
        /// document are kept for the matching after-update handler.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are stored in fields rather than locals because OnFormDataUpdateAfter
                // writes back through this same document instance once the update has gone
                // through.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_PrintMstData) as IPrinterMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // A false result cancels the update in the same way as a thrown exception does.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    ((CTCore.UI.Events.IApplicationDataEvent)this).SetBubbleEvent(false);
                }
            }
            catch (Exception Ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex.Message);
                ((CTCore.UI.Events.IApplicationDataEvent)this).SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Relies on tempUdo and tempForm having been set by OnFormDataUpdateBefore. An exception
        /// here is only reported, and the event is not cancelled.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (Exception Ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_PrintMstData) as IPrinterMasterData;
                    (udo as UIUDOBean).LoadFromForm(form);
                    // CanDelete decides whether the record may be removed. When it returns false,
                    // its ErrorDescription explains why and the delete is cancelled.
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        ((CTCore.UI.Events.IApplicationDataEvent)this).SetBubbleEvent(false);
                    }
                }
                catch (Exception Ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", Ex.Message);
                    ((CTCore.UI.Events.IApplicationDataEvent)this).SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
            
        }

        /// <summary>
        /// After a record is loaded, the document reads the form and writes its own values straight
        /// back into it.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_PrintMstData) as IPrinterMasterData;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);
                    // OK mode is set after LoadToForm, so the form is not left in a changed mode
                    // by the values just written.
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception Ex)
                {
                    // Load errors are only shown. Bubbling stays on, so the load itself stands and
                    // the finally block still unfreezes the form.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", Ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only printer master data forms (form type DORBEFEN_PrintMstData) are handled by this
            // class; every other form is left to other handlers.
            var res = businessObjectInfo.FormTypeEx == "DORBEFEN_PrintMstData";
            return res;
        }

    }
}
