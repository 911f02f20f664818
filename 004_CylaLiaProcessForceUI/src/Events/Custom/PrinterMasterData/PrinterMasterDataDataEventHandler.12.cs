/*
 * Guards add, update and delete on the printer master data form and refreshes the form after loads
 * and updates. Each handler builds a fresh printer master data object through the factory, reads
 * the form into it, then lets the object check the data or write values back to the form. A failed
 * check or any exception shows a status bar error and sets the bubble flag to false. The update
 * pair shares state: the before handler stores the form and the object in the tempForm and tempUdo
 * fields, and the after handler reuses them, so the after call depends on the before call of the
 * same update. HandleEvent limits all of this to one form type.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PrinterMasterData;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrinterMasterData
{
    internal partial class PrinterMasterDataDataEventHandler : ApplicationDataEvent
    {
        public PrinterMasterDataDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before an add is saved. The form is frozen so redrawing waits while the object
        /// reads and writes it, and the finally unfreezes it on every path, including the early
        /// return and any exception.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    IPrinterMasterData document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as IPrinterMasterData;
                    (document as UIUDOBean).LoadFromForm(form);
                    // LoadToFormBeforeAdd returns false when the object rejects the add, and its
                    // ErrorDescription then becomes the message shown.
                    if (!(document as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", document.ErrorDescription);
                        // In SAP Business One, a false bubble flag on a before event cancels the
                        // action, so the record is not added.
                        SetBubbleEvent(false);

                        return;
                    }
                }
                catch (Exception exception)
                {
                    // An exception while reading or checking also cancels the add rather than
                    // letting it go through, and its message is shown.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exception.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception exception)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // The form and object are stored in fields rather than locals so that
                    // OnFormDataUpdateAfter can write back with the same object once the update is
                    // saved. Unlike add and delete, the form is not frozen here.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as IPrinterMasterData;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception exception)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Writes the object kept by OnFormDataUpdateBefore back to the form it came from.
                // Errors are only reported, because the update has already happened and there is
                // nothing left to cancel.
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                }
                catch (Exception exception)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message);
                }
            }
            catch (System.Exception exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    IPrinterMasterData document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as IPrinterMasterData;
                    (document as UIUDOBean).LoadFromForm(form);

                    // CanDelete decides on the values just read from the form. When it returns
                    // false, the delete is cancelled and the object's ErrorDescription is shown.
                    if (!document.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", document.ErrorDescription);
                        SetBubbleEvent(false);

                        return;
                    }
                }
                catch (Exception exception)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", exception.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    // After a record loads, the form values pass through a new object and are
                    // written back, so the form shows what LoadToForm produces from the loaded
                    // data.
                    IPrinterMasterData document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as IPrinterMasterData;
                    (document as UIUDOBean).LoadFromForm(form);
                    (document as UIUDOBean).LoadToForm(form);

                    // Writing item values can switch a form into update mode, so forcing OK mode
                    // afterwards keeps the write-back from looking like a pending edit.
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception exception)
                {
                    // Load errors are only shown. No bubble flag is set, since the load has
                    // already finished.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exception.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The comparison is exact and case-sensitive, and any other form type returns
                // false.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintMstData";
            }
            catch (System.Exception exception)
            {
                throw;
            }
        }
    }
}
