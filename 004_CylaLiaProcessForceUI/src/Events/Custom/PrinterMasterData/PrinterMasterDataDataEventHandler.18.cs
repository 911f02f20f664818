/*
 * Handles the SAP Business One data events of a single form type, which HandleEvent picks out by
 * its FormTypeEx. Each handler builds a fresh printer master data bean through UdoFactoryClass and
 * fills it from the form's current values. The bean then runs a check before add, update or
 * delete, or writes itself back to the form after load and update. A failed check or a thrown
 * error shows a status bar message, and in the before events also calls SetBubbleEvent(false).
 * OnFormDataUpdateBefore and OnFormDataUpdateAfter share tempForm and tempUdo, so the after step
 * uses the bean built by the most recent before step.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PrinterMasterData;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrinterMasterData
{
    [Log]
    partial class PrinterMasterDataDataEventHandler : ApplicationDataEvent
    {
        public PrinterMasterDataDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before an add. The inner catch turns any failure into a message plus
        /// SetBubbleEvent(false). The outer catch only sees errors from reading CurrentForm, and it
        /// rethrows them.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form redrawing while the bean reads and may write fields.
                    // The finally block unfreezes it even when loading throws, so the form is
                    // never left frozen.
                    tempForm.Freeze(true);

                    IPrinterMasterData tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as IPrinterMasterData;
                    
                    ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                    // A false result means the bean rejected the add, and its ErrorDescription
                    // holds the reason shown to the user.
                    if (((UIUDOBean)tempUdo).LoadToFormBeforeAdd(tempForm) == false)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// No work is done after an add. The try block is empty, so the catch never runs.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike the add and delete handlers, this one does not freeze the form. It has no outer
        /// rethrow, so every error becomes a message and SetBubbleEvent(false).
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are class members rather than locals. That lets OnFormDataUpdateAfter
                // write this same bean back to this same form once the update completes.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as IPrinterMasterData;

                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);

                if (((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm) == false)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Writes the bean kept by OnFormDataUpdateBefore back to the form. Errors are only shown,
        /// because the update has already happened and nothing is left to stop.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);

                    IPrinterMasterData tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as IPrinterMasterData;
                    ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                    // CanDelete decides alone whether the delete may go ahead. When it returns
                    // false, ErrorDescription explains why.
                    if (tempUdo.CanDelete() == false)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, the values are round-tripped through the bean so that LoadToForm
        /// can fill or adjust fields. Errors are only displayed here.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);

                    IPrinterMasterData tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as IPrinterMasterData;
                    ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                    ((UIUDOBean)tempUdo).LoadToForm(tempForm);

                    // Setting OK mode marks the form as unchanged, so fields written by LoadToForm
                    // do not count as pending edits.
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Returns true only for this exact form type, so the handlers above run only for
                // that form.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintMstData";
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }


}
