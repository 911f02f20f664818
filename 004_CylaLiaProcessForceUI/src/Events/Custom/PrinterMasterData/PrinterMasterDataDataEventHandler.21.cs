/*
 * Validates printer master data form operations by building a fresh printer master data UDO from
 * the factory and copying the form into it before each check. Add, update and delete checks cancel
 * the client operation through SetBubbleEvent(false) and show a status bar error whenever
 * validation fails or throws. The update pair shares the tempForm and tempUdo fields, so
 * OnFormDataUpdateBefore must run before OnFormDataUpdateAfter for the same update. HandleEvent
 * limits all of this to forms whose FormTypeEx matches FormType.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Core.Logging;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PrinterMasterData;
using SAPbouiCOM;
using form = CylaLia.Core.UI.CoreForm;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrinterMasterData
{
    partial class PrinterMasterDataDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Runs before the record is added; a false validation result or any exception cancels the
        /// add, so nothing is written.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops repainting while data moves between form and UDO; the finally
                // block unfreezes it even when an exception occurs.
                form.Freeze(true);
                IPrinterMasterData printerMasterData = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_PrinterMasterDataUDO) as IPrinterMasterData;
                (printerMasterData as UIUDOBean).LoadFromForm(form);
                // A false result means the UDO rejected the data, and its ErrorDescription
                // explains why in the status bar.
                if (!(printerMasterData as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                   StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError",printerMasterData.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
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
                // Kept in fields rather than locals because OnFormDataUpdateAfter needs the same
                // form and UDO once the update completes.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_PrinterMasterDataUDO) as IPrinterMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                   StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                SetBubbleEvent(false);
            }
        }
        /// <summary>
        /// Uses the form and UDO stored by OnFormDataUpdateBefore to write the UDO's state back to
        /// the form; errors are only displayed because the update has already happened.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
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
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IPrinterMasterData printerMasterData = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_PrinterMasterDataUDO) as IPrinterMasterData;
                (printerMasterData as UIUDOBean).LoadFromForm(form);
                // The UDO decides whether the loaded record may be removed; if not, the delete is
                // cancelled with its ErrorDescription.
                if (!printerMasterData.CanDelete())
                {
                  StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", printerMasterData.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }

        }
        /// <summary>
        /// After a record loads, the form data is copied into a new UDO and written back through
        /// LoadToForm.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IPrinterMasterData printerMasterData = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_PrinterMasterDataUDO) as IPrinterMasterData;
                (printerMasterData as UIUDOBean).LoadFromForm(form);
                (printerMasterData as UIUDOBean).LoadToForm(form);
                // Setting OK mode marks the freshly loaded form as unchanged after LoadToForm has
                // written to it.
                form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }

         }
        private const string FormType = "DORBEFEN_PrintMstData";
        /// <summary>
        /// Only events whose FormTypeEx exactly equals FormType, case included, reach the handlers
        /// above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == FormType;
        }
    }

}
