/*
 * Handles SAP Business One data events for forms whose FormTypeEx is "DORBEFEN_PrintMstData",
 * creating a printer master data UDO bean and filling it from the form on each event. Before add
 * and update, the bean writes back to the form through LoadToFormBeforeAdd or
 * LoadToFormBeforeUpdate. Before delete, it checks CanDelete. A false result or any exception
 * shows a status bar error and cancels the event with SetBubbleEvent(false). Update is split
 * across two calls: the before handler stores the form and bean in tempForm and tempUdo, and the
 * after handler reuses them, so it depends on the before handler having run. After load, the bean
 * reads and rewrites the form, which is then set to OK mode.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.PrinterMasterData;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrinterMasterData
{
    internal class PrinterMasterDataDataEventHandler : ApplicationDataEvent
    {
        public PrinterMasterDataDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the bean reads and writes it; the
                // finally block unfreezes it on every path, including the early return.
                form.Freeze(true);
                IPrinterMasterData printerMasterData = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as IPrinterMasterData;
                (printerMasterData as UIUDOBean).LoadFromForm(form);
                // A false result means the bean rejected the add; its ErrorDescription supplies
                // the message, and cancelling the bubble stops the add.
                if (!(printerMasterData as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", printerMasterData.ErrorDescription);
                    base.SetBubbleEvent(false);
                    return;
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions cancel the add too, showing the exception message under the same
                // add-error key.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                base.SetBubbleEvent(false);
                return;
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
                // Kept in shared fields for OnFormDataUpdateAfter; unlike add, delete and load,
                // this handler does not freeze the form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as IPrinterMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    base.SetBubbleEvent(false);
                    return;
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                base.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Reuses the bean and form stored by the update-before call; if that call threw before
            // assigning tempUdo, this call fails too, and the error is only displayed because
            // nothing is cancelled here.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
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
                IPrinterMasterData printerMasterData = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as IPrinterMasterData;
                (printerMasterData as UIUDOBean).LoadFromForm(form);
                // Deletion is only checked with CanDelete; nothing is written back to the form.
                if (!printerMasterData.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", printerMasterData.ErrorDescription);
                    base.SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                base.SetBubbleEvent(false);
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
                IPrinterMasterData printerMasterData = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as IPrinterMasterData;
                (printerMasterData as UIUDOBean).LoadFromForm(form);
                (printerMasterData as UIUDOBean).LoadToForm(form);
                // Set after the bean has rewritten the form, so the loaded record is shown in OK
                // mode.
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
            // Routes events by form type: only an exact, case-sensitive match on this FormTypeEx
            // reaches the handlers above.
            bool result = businessObjectInfo.FormTypeEx == "DORBEFEN_PrintMstData";
            return result;
        }
    }
}
