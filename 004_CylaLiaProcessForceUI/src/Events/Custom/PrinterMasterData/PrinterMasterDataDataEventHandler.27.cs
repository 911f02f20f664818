/*
 * Validates and refreshes Printer Master Data forms around the SAP Business One data events: add,
 * update, delete and load. Each handler creates an IPrinterMasterData document from
 * UdoFactoryClass, calls LoadFromForm on the current form, then runs a check or a write back to
 * the form. A failed check or an exception shows a status-bar error, and the before-handlers also
 * pass false to SetBubbleEvent. The update pair shares state: OnFormDataUpdateBefore stores the
 * form and document in tempForm and tempUdo, and OnFormDataUpdateAfter reuses them. HandleEvent
 * limits all of this to one form type.
 */
using CylaLia.Core.UI.Bases;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PrinterMasterData;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrinterMasterData
{
    /// <summary>
    /// PostSharp's Log aspect adds logging around the methods of this class.
    /// </summary>
    [Log]
    class PrinterMasterDataDataEventHandler : ApplicationDataEvent
    {
        public PrinterMasterDataDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Builds a fresh document with an empty key, fills it from the form, and lets
        /// LoadToFormBeforeAdd decide whether the add may go on; a false result uses the document's
        /// ErrorDescription as the message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;

            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while the document reads from it and
                    // writes to it.
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as IPrinterMasterData;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        // Passing false cancels the add, so a record that failed the check is not
                        // saved.
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ee)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ee.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    // Unfreezing in finally keeps the form from staying frozen when the check
                    // throws.
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        /// <summary>
        /// Unlike the add and delete handlers, this one does not freeze the form. It keeps the form
        /// and document in tempForm and tempUdo for the after-update handler.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as IPrinterMasterData;
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);
                // A false result from LoadToFormBeforeUpdate blocks the update and shows the
                // document's ErrorDescription.
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }

            }
            catch (Exception ee)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ee.Message);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Depends on OnFormDataUpdateBefore having set tempUdo and tempForm. If tempUdo is null,
        /// the call throws a NullReferenceException, which lands in the catch below.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
            }
            catch (Exception ee)
            {
                // Errors here are only displayed; nothing is passed to SetBubbleEvent in this
                // handler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ee.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;

            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as IPrinterMasterData;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    // CanDelete decides whether the record may go; a false result cancels the
                    // delete with the document's ErrorDescription.
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ee)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ee.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs after a record is loaded: it fills the document from the form and writes it back
        /// with LoadToForm.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;

            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as IPrinterMasterData;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    // Writing values into the form can change its mode, so the mode is set back to
                    // OK and the loaded record shows as unchanged.
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (Exception ee)
                {
                    // Load errors are only shown; no event is cancelled here.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ee.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Only forms whose FormTypeEx equals "DORBEFEN_PrintMstData" reach the handlers above;
        /// every other form returns false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintMstData";
        }

    }
}
