/*
 * Handles data events of the printer master data form. Before an add, update or delete, it builds
 * a fresh printer master data object from the form's values and lets that object validate. If
 * validation fails or throws, it shows a status bar error and cancels the event with
 * SetBubbleEvent(false). An update spans two events: the before handler stores the form and object
 * in tempForm and tempUdo, and the after handler writes that object back into the form. After a
 * load, the object refills the form and the form returns to OK mode.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;

using CylaLia.ProcessForce.API.Documents.PrinterMasterData;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrinterMasterData
{
    partial class PrinterMasterDataDataEventHandler : ApplicationDataEvent
    {
        public PrinterMasterDataDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while the object reads and rewrites
                    // its items. The finally block unfreezes it even on the early returns below.
                    form.Freeze(true);
                    IPrinterMasterData printerMasterData = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.O_PrinterMasterData) as IPrinterMasterData;
                    (printerMasterData as UIUDOBean).LoadFromForm(form);
                    // LoadToFormBeforeAdd validates and may write values back to the form. False
                    // means the add must not proceed, and the object's ErrorDescription says why.
                    if (!(printerMasterData as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", printerMasterData.ErrorDescription);
                        // Passing false stops the add from being carried out, so nothing is saved.
                        SetBubbleEvent(false);
                        return;
                    }
                }
                catch (System.Exception exception)
                {
                    // An exception while preparing the object also cancels the add, so a record
                    // that was only partly checked is not saved.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exception.Message);
                    SetBubbleEvent(false);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are kept in shared fields because OnFormDataUpdateAfter reuses this same
                // form and object instead of building new ones. The pair reflects the most recent
                // update attempt. Unlike add and delete, this path does not freeze the form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.O_PrinterMasterData) as IPrinterMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (System.Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Writes the object prepared before the update back into the form. An exception here
            // is only reported, since the update has already been carried out.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (System.Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IPrinterMasterData printerMasterData = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.O_PrinterMasterData) as IPrinterMasterData;
                    (printerMasterData as UIUDOBean).LoadFromForm(form);
                    // CanDelete decides from the values loaded from the form whether the record
                    // may be removed. False cancels the delete.
                    if (!printerMasterData.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", printerMasterData.ErrorDescription);
                        SetBubbleEvent(false);
                        return;
                    }
                }
                catch (System.Exception exception)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", exception.Message);
                    SetBubbleEvent(false);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IPrinterMasterData printerMasterData = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.O_PrinterMasterData) as IPrinterMasterData;
                    (printerMasterData as UIUDOBean).LoadFromForm(form);
                    (printerMasterData as UIUDOBean).LoadToForm(form);
                    // Setting item values marks the form as changed, so it is put back into OK
                    // mode to show the freshly loaded record as unmodified.
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (System.Exception exception)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exception.Message);
                    // A load error is reported without SetBubbleEvent(false), because this runs
                    // after the record has been read.
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Returns true only for the form type DORBEFEN_PrintMstData. The comparison is
                // exact and case-sensitive, so other forms' data events are not claimed here.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintMstData";
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
