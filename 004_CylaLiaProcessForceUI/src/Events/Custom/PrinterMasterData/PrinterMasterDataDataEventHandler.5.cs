/*
 * Validates and refreshes the printer master data form around its data events. Each handler asks
 * the factory for a new printer master data object, fills it from the current form and lets it
 * check or rewrite the form. A failed check shows a status bar error and calls
 * SetBubbleEvent(false), which stops the add, update or delete. The update pair must run in order:
 * the before handler stores the form and object in the tempForm and tempUdo fields, and the after
 * handler reads them back.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PrinterMasterData;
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
        /// Copies the form into a new object, then lets LoadToFormBeforeAdd check it and write
        /// values back before the add. A false result or any exception blocks the add.
        /// </summary>
        [Log]
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = null;
            IPrinterMasterData udo;
            oForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while values are loaded. The finally block
                // unfreezes it even when an exception is thrown.
                oForm.Freeze(true);

                udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_RSTNPrintDef) as IPrinterMasterData;
                (udo as API.Core.UIUDOBean).LoadFromForm(oForm);

                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(oForm))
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
                oForm.Freeze(false);
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Unlike add, this keeps the form and object in fields so OnFormDataUpdateAfter can write
        /// the same object back once the update is done. The form is not frozen here.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_RSTNPrintDef) as IPrinterMasterData;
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

        /// <summary>
        /// Depends on OnFormDataUpdateBefore having set tempUdo and tempForm. Errors are only
        /// reported, because the update has already happened and cannot be stopped.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }
        }

        /// <summary>
        /// The object is filled from the form so CanDelete can judge the record shown. A false
        /// result or any exception blocks the delete.
        /// </summary>
        [Log]
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = null;
            IPrinterMasterData udo;
            oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);

                udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_RSTNPrintDef) as IPrinterMasterData;
                (udo as API.Core.UIUDOBean).LoadFromForm(oForm);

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
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// Runs each time a record is loaded. It reads the form into the object and writes it
        /// straight back, so values the object works out are shown.
        /// </summary>
        [Log]
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm;
            oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                IPrinterMasterData udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_RSTNPrintDef) as IPrinterMasterData;

                (udo as API.Core.UIUDOBean).LoadFromForm(oForm);
                (udo as API.Core.UIUDOBean).LoadToForm(oForm);

                // Sets OK mode after writing back, so the form shows no unsaved changes. An
                // exception is only reported and does not stop the load.
                oForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// Handles an event only when the form type string matches exactly (case-sensitive), so
        /// other forms never reach these handlers.
        /// </summary>
        [Log]
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintMstData";
        }
    }
}
