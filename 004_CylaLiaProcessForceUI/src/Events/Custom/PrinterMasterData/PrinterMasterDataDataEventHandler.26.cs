/*
 * Validates and refreshes printer master data records on their form. Before add, update and
 * delete, a printer master data object is built from the form's current values and checked; if the
 * check fails or throws, an error is shown in the status bar and the event is cancelled. After a
 * load, the values are passed through the object and written back, and the form is returned to OK
 * mode. Update spans two calls: the before-update handler stores the form and object in tempForm
 * and tempUdo, and the after-update handler reuses them, so it depends on the before handler
 * having run.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PrinterMasterData
{
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.PrinterMasterData;
    using SAPbouiCOM;
    using PostSharp.Patterns.Diagnostics;

    [Log]
    internal class PrinterMasterDataDataEventHandler : ApplicationDataEvent
    {
        public PrinterMasterDataDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the object reads and validates it;
                // the finally block unfreezes it even when an exception is thrown.
                form.Freeze(true);
                IPrinterMasterData udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Ctrl_PrintMstData) as IPrinterMasterData;
                (udo as UIUDOBean).LoadFromForm(form);

                // A false result means the object rejected the data, and its ErrorDescription then
                // holds the reason shown to the user.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)udo).ErrorDescription);
                    // Passing false stops the add from going through.
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                // An exception blocks the add just as a failed check does.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                SetBubbleEvent(false);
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
                // These are kept in fields rather than locals because OnFormDataUpdateAfter reads
                // them once the update completes.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Ctrl_PrintMstData) as IPrinterMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription);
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
            // If no before-update call has set tempUdo, the cast yields null and the call throws,
            // which lands in the catch below.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (System.Exception ex)
            {
                // The update has already happened by this point, so failures are only reported and
                // the event is not cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IPrinterMasterData udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Ctrl_PrintMstData) as IPrinterMasterData;
                (udo as UIUDOBean).LoadFromForm(form);

                // Delete needs only the CanDelete check, with no write-back to the form.
                if (!((IUDOBean)udo).CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ((IUDOBean)udo).ErrorDescription);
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
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                // The loaded values are read into the object and written straight back, so its
                // LoadToForm logic applies to the record just shown.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Ctrl_PrintMstData) as IPrinterMasterData;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);

                // Writing the values back can take the form out of OK mode, so this resets it to
                // show the record as unchanged.
                form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The exact, case-sensitive match limits these handlers to the printer master data
            // form.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintMstData";
        }
    }
}
