/*
 * Handles the SAP Business One form data events (add, update, delete, load) for forms of type
 * DORBEFEN_DefectGrp. Each handler builds a fresh defect group document through UdoFactoryClass,
 * fills it from the form with LoadFromForm, then runs a document-side step that checks or rewrites
 * the form. In the "before" events, a refused step or an exception cancels the action through
 * SetBubbleEvent with a translated message. An update spans two calls that share the fields
 * tempForm and tempUdo: OnFormDataUpdateBefore creates and checks them, and OnFormDataUpdateAfter
 * writes the document back to the form and releases the form.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using System;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Interfaces;
using CylaLia.ProcessForce.API.Documents.QualityControl.DefectGroup;
using CylaLia.Core.DI.Database.UDO;
using CylaLia.Core.DI.Database;
using BubbleEvent = System.Boolean;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.DefectGroup
{
    [EnableEvent("DORBEFEN_DefectGrp")]
    partial class DefectGroupDataEventHandler : ApplicationDataEvent
    {
        public DefectGroupDataEventHandler()
        { }

        /// <summary>
        /// The form's values are copied into a new defect group document, and LoadToFormBeforeAdd
        /// returns whether the add may go on; a false result cancels the add and puts the
        /// document's ErrorDescription into the translated message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while values are read and written,
                    // and the finally block unfreezes it on every path, including the early
                    // return.
                    form.Freeze(true);
                    IDefectGroup udoDefectGroup = UdoFactoryClass.CreateDocument("", ObjectTypes.DefectGroup);
                    (udoDefectGroup as UIUDOBean).LoadFromForm(form, true);
                    BubbleEvent isOK = (udoDefectGroup as UIUDOBean).LoadToFormBeforeAdd(form);
                    if (!isOK)
                    {
                        this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udoDefectGroup.ErrorDescription));
                        return;
                    }
                }
                catch (Exception e)
                {
                    // An exception also cancels the add, with the exception text in the message,
                    // and is registered with ExceptionHandler.
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    // The form is released as a COM object once it is unfrozen, whether the add
                    // was allowed, refused or failed.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }

            }
            catch (Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// No work is done after an add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

            }
            catch (Exception ex)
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
                    // The form and the document are kept in fields rather than locals because
                    // OnFormDataUpdateAfter reuses them, so that handler depends on this one
                    // having run first for the same update.
                    tempForm = businessObjectInfo.CurrentForm;

                    tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DefectGroup) as IDefectGroup;

                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                    // LoadToFormBeforeUpdate returns whether the update may go on; false cancels
                    // it and puts the document's ErrorDescription into the message.
                    BubbleEvent isOK = (tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm);
                    if (!isOK)
                    {
                        this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                        // The form is released here only when the update is refused; when the
                        // update is allowed, the reference is kept for OnFormDataUpdateAfter,
                        // which releases it in its finally block.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    }
                }
                catch (Exception e)
                {
                    // An exception cancels the update in the same way, is registered, and also
                    // releases the shared form reference.
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);

                    // After the update, the document built in the before event writes its values
                    // back into the same form through LoadToForm, and the form is then unfrozen.
                    tempForm.Freeze(false);
                }
                catch (Exception e)
                {
                    tempForm.Freeze(false);
                    // Errors here are shown on the status bar instead of going through
                    // SetBubbleEvent, and the form is unfrozen before the message appears.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    // The shared form reference is released on every path, ending its use by the
                    // update pair.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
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
                    IDefectGroup udoDefectGroup = UdoFactoryClass.CreateDocument("", ObjectTypes.DefectGroup);
                    (udoDefectGroup as UIUDOBean).LoadFromForm(form, true);
                    // CanDelete is asked of a document filled from the form; false cancels the
                    // delete with a fixed message that carries no error details.
                    bool canBeDeleted = udoDefectGroup.CanDelete();
                    if (!canBeDeleted)
                    {
                        this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                        return;
                    }
                }
                catch (Exception e)
                {
                    // An exception cancels the delete as well and is registered with
                    // ExceptionHandler.
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }

            }
            catch (Exception ex)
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
                    // A document is filled from the loaded record and LoadToFormAfterLoad writes
                    // its values back into the form.
                    IDefectGroup udoDefectGroup = UdoFactoryClass.CreateDocument("", ObjectTypes.DefectGroup);
                    (udoDefectGroup as UIUDOBean).LoadFromForm(form, true);
                    (udoDefectGroup as UIUDOBean).LoadToFormAfterLoad(form);

                    // After those writes an editable form is set to OK mode, while a form in view
                    // mode keeps view mode.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception e)
                {
                    // Load errors only go to the status bar and ExceptionHandler; the load itself
                    // is not cancelled.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }

            }
            catch (Exception ex)
            {
                throw;

            }

        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                bool result = false;
                // Only events from forms of type DORBEFEN_DefectGrp are handled; every other form
                // type returns false.
                result = businessObjectInfo.FormTypeEx == "DORBEFEN_DefectGrp";
                return result;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
