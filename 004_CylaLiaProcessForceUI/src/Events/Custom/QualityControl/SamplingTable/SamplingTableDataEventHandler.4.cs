/*
 * Handles data events of the sampling table form, checking adds, updates and deletes before they
 * happen and refreshing the form after updates and loads. Each handler gets a sampling table
 * document from UdoFactoryClass and fills it from the current form with LoadFromForm. It then
 * either asks the document whether the action may go ahead or has it write values back into the
 * form. A failed check in a Before event cancels the action through SetBubbleEvent(false, ...)
 * with a translated message. OnFormDataUpdateBefore stores the form and document in the tempForm
 * and tempUdo fields, and OnFormDataUpdateAfter reads those fields, so it depends on the Before
 * event having run first.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.SamplingTable;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.SamplingTable
{
    [EnableEvent("DORBEFEN_SamplingTbl")]
    partial class SamplingTableDataEventHandler : ApplicationDataEvent
    {
        public SamplingTableDataEventHandler() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while the document reads from it and
                    // writes back to it; the finally block unfreezes and releases the COM form
                    // reference on every path.
                    tempForm.Freeze(true);
                    // A new document is built for each event, so no state carries over between
                    // adds.
                    ISamplingTable tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.SamplingTable_Camel);
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                    // LoadToFormBeforeAdd returns false when the document rejects the add; passing
                    // false to SetBubbleEvent stops the add and shows the document's
                    // ErrorDescription inside the translated message.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)tempUdo).ErrorDescription));
                    }
                }
                catch (Exception ex)
                {
                    // An exception also cancels the add, and the error is registered as well as
                    // shown.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    tempForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }

            }
            catch (Exception ex)
            {
                // Errors from reading CurrentForm or from the finally block reach the caller
                // unchanged.
                throw;
            }
        }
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

                // Unlike the other handlers, the form and document go into the class fields and
                // are not released, so OnFormDataUpdateAfter can reuse the same objects.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.SamplingTable_Camel) as ISamplingTable;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                // A false result cancels the update and reports the document's ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                (tempUdo as UIUDOBean).LoadToForm(tempForm);

                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // The update has already happened at this point, so an error is shown on the
                // status bar instead of cancelling anything.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);

                    ISamplingTable tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.SamplingTable_Camel);

                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                    // When CanDelete returns false, the delete is cancelled with a fixed
                    // translated message that gives no further detail.
                    if (!tempUdo.CanDelete())
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));

                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    tempForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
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
                var tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);

                    // The loaded record is read into a new document, and LoadToFormAfterLoad then
                    // writes its values back into the form.
                    ISamplingTable tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.SamplingTable_Camel);

                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                    (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);

                    // Writing values can mark the form as changed, so non-view forms are set back
                    // to OK mode, which means no unsaved changes; view mode is left as it is, so
                    // read-only forms stay read-only.
                    if (tempForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        tempForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    // Load errors go to the status bar because an After event has nothing left to
                    // cancel.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    tempForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Only events raised for forms of type DORBEFEN_SamplingTbl reach the handlers below; any
        /// other form type is passed over.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_SamplingTbl";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
