/*
 * Handles data events for the inspector group form by building an inspector group document from
 * the form's contents, then letting it validate, check deletion or write values back into the
 * form. Every handler creates the document through the factory and fills it with LoadFromForm
 * before any other call on it. A failed check or an exception in a before handler cancels the
 * event through SetBubbleEvent with a translated message, and exceptions are also registered. The
 * form and document built before an update are kept in class members so that the after-update
 * handler can reuse them.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorGroup;
using SAPbouiCOM;
using System;
using System.Runtime.CompilerServices;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorGroup
{
    [EnableEvent("DORBEFEN_InspectorGrp")]
    partial class InspectorGroupDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public InspectorGroupDataEventHandler() : base()
        {
        }

        /// <summary>
        /// When LoadToFormBeforeAdd returns false, the add is cancelled and the document's
        /// ErrorDescription is shown in the message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // The form stays frozen while the document reads it and writes to it, and the
                // finally block unfreezes and releases it on every path, including after an
                // exception.
                tempForm.Freeze(true);
                IInspectorGroup tempUdo = (IInspectorGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.QCInspectorGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                if(!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
                
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }


        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the add handler, this one stores the form and document in class members
                // rather than locals and does not release them, because OnFormDataUpdateAfter
                // reads both once the update has gone through.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (IInspectorGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.QCInspectorGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if(!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Writes the document kept from OnFormDataUpdateBefore back into the form, so it depends
        /// on that handler having run for the same update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                // The form is unfrozen on the error path as well, and the error is shown on the
                // status bar rather than through SetBubbleEvent.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IInspectorGroup tempUdo = (IInspectorGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.QCInspectorGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // A false result from CanDelete cancels the delete with a fixed message that does
                // not include the document's error text.
                if(!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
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
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IInspectorGroup tempUdo = (IInspectorGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.QCInspectorGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);
                // A form that is not in view mode is set to OK mode, so the loaded record counts
                // as unchanged even though LoadToFormAfterLoad wrote to it.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // Load errors only produce a status bar message, and the load itself is not
                // stopped.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }
        

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Events are processed only for this form type, and every other form returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InspectorGrp";
        }
    }
}
