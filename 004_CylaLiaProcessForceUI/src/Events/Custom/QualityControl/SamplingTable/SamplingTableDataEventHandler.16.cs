/*
 * Handles the SAP Business One data events of the sampling table form by building a sampling table
 * document from the form for each add, update, delete and load. Before add, update and delete, it
 * copies the form into a new document and cancels the event with a translated message when the
 * document's check fails or throws. The update handlers share the tempForm and tempUdo fields. The
 * before handler fills them, and the after handler writes the document back to tempForm and
 * releases it, so the two must run in that order on the same instance.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.SamplingTable;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.SamplingTable
{
    [EnableEvent("DORBEFEN_SamplingTbl")]
    class SamplingTableDataEventHandler : ApplicationDataEvent
    {
        #region Add
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;

            try
            {
                form = businessObjectInfo.CurrentForm;

                try
                {
                    // Freezing stops the form from redrawing while the document reads and writes
                    // it. The finally block unfreezes the form and releases the COM reference even
                    // when the check throws.
                    form.Freeze(true);
                    ISamplingTable SamplingTable = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OSC);
                    
                    (SamplingTable as UIUDOBean).LoadFromForm(form);

                    // LoadToFormBeforeAdd returning false cancels the add, and the document's
                    // ErrorDescription is shown inside the translated add error.
                    if (!((UIUDOBean)SamplingTable).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", SamplingTable.ErrorDescription));
                    }
                }
                catch (System.Exception ex)
                {
                    // An exception also cancels the add, so a failed check never lets the record
                    // through, and the error is logged through ExceptionHandler.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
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
        #endregion

        #region Update

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // The form and document are kept in fields rather than locals because
                    // OnFormDataUpdateAfter reuses them, so the form is not released here.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OSC) as ISamplingTable;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                    // A false result cancels the update and shows the document's ErrorDescription.
                    if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    }
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Writes the document kept by the before handler back to the form, then unfreezes
                // the form. The catch block also unfreezes it, so the form does not stay frozen
                // after an error.
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (System.Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Releases the form reference taken in OnFormDataUpdateBefore, which ends the
                    // state shared for this update.
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
        #endregion

        #region Delete

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    ISamplingTable SamplingTable = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OSC);
                    (SamplingTable as UIUDOBean).LoadFromForm(form);

                    // When CanDelete returns false, the delete is cancelled with a fixed message
                    // instead of the document's error text.
                    if (!SamplingTable.CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                }
                catch (System.Exception ex)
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
            catch (System.Exception)
            {
                throw;
            }
        }
        #endregion

        #region Load
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    ISamplingTable SamplingTable = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OSC);
                    (SamplingTable as UIUDOBean).LoadFromForm(form, true);
                    (SamplingTable as UIUDOBean).LoadToFormAfterLoad(form);

                    // Setting OK mode after LoadToFormAfterLoad marks the freshly loaded record as
                    // unchanged, while a form in view mode keeps that mode.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (System.Exception ex)
                {
                    // Load is an after event with nothing to cancel, so errors are only shown on
                    // the status bar and logged.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
        #endregion
        /// <summary>
        /// Uses the same form type string as the EnableEvent attribute. A form whose FormTypeEx is
        /// any other value gets false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_SamplingTbl";
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
