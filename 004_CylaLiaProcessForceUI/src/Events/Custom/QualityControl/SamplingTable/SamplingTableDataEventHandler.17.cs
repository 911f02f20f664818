/*
 * Runs the sampling table form's data events. It covers add, update, delete and load. Each handler
 * asks UdoFactoryClass for a fresh sampling table document, fills it from the form with
 * LoadFromForm, and then either checks it or writes it back to the form. A failed check in a
 * before event cancels the action through SetBubbleEvent(false, message). Update is split across
 * two events that share tempForm and tempUdo, so OnFormDataUpdateBefore must run before
 * OnFormDataUpdateAfter.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.SamplingTable;
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.SamplingTable
{
    [EnableEvent("DORBEFEN_SamplingTbl")]
    internal partial class SamplingTableDataEventHandler : ApplicationDataEvent
    {
        [Log]
        public SamplingTableDataEventHandler() : base()
        {
        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is read before the try so that the finally block can still unfreeze and
            // release it.
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the document reads its values and
                // writes them back.
                form.Freeze(true);
                ISamplingTable udo =
                    UdoFactoryClass.CreateDocument("", ObjectTypes.udoQCPLSampingTable);
                (udo as UIUDOBean).LoadFromForm(form, true);

                // A false result cancels the add, and the document's ErrorDescription goes into
                // the translated message.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",
                            udo.ErrorDescription));
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add before the error is registered.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs on every path, cancellation included, so the form never stays frozen and
                // the COM reference is released.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }

        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are kept in fields so that OnFormDataUpdateAfter can use
                // the same instances, which is why the form is not released here.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo =
                    UdoFactoryClass.CreateDocument("", ObjectTypes.udoQCPLSampingTable) as ISamplingTable;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                // A false result cancels the update, and the document's ErrorDescription goes into
                // the message.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError",
                        tempUdo.ErrorDescription));


            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }



        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Writes the document built in OnFormDataUpdateBefore back into the same form.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
                                                              
            }
            catch (Exception ex)
            {
                // The form is unfrozen on the error path too, and the error is only shown in the
                // status bar with no bubble cancel.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
        }

        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ISamplingTable udo =
                    UdoFactoryClass.CreateDocument("", ObjectTypes.udoQCPLSampingTable);
                (udo as UIUDOBean).LoadFromForm(form, true);

                // Any result other than true, including a null one, cancels the deletion with a
                // generic message that has no details.
                if (udo.CanDelete() != true)
                    SetBubbleEvent(false, 
                        Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));


            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }

        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ISamplingTable udo =
                    UdoFactoryClass.CreateDocument("", ObjectTypes.udoQCPLSampingTable);
                (udo as UIUDOBean).LoadFromForm(form, true);

                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // Unless the form is in view mode, it is set to OK mode, so the values just loaded
                // count as unchanged.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }

            }
            catch (Exception ex)
            {
                // Load errors are only reported in the status bar and registered, and the load
                // itself is not cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }

        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits this handler to forms whose FormTypeEx matches the same type string given to
            // EnableEvent.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_SamplingTbl";               

        }
    }
}
