/*
 * Handles data events for inspection level forms by building a temporary inspection level document
 * from the form's contents and letting that document check or refresh the form. Before an add or a
 * delete, the document decides whether the action may go on, and a negative answer cancels it
 * through SetBubbleEvent with a translated message. An update spans two calls:
 * OnFormDataUpdateBefore stores the form and document in the tempForm and tempUdo fields, and
 * OnFormDataUpdateAfter reads them back, so the before handler must run first. After a load, the
 * document refreshes the form and the form mode is reset.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectionLevel;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
    [EnableEvent("DORBEFEN_InspectionLvl")]
    internal partial class InspectionLevelDataEventHandler : ApplicationDataEvent
    {
        public InspectionLevelDataEventHandler() : base()
        {

        }

        [EnableLogging]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the document reads and writes its
                // items, and the finally block unfreezes it even when an exception is thrown.
                form.Freeze(true);

                // A new document is created for each event, so no state carries over between add
                // attempts.
                IInspectionLevel tempDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel);
                (tempDocument as UIUDOBean).LoadFromForm(form, true);
                // When LoadToFormBeforeAdd returns false, the add is cancelled and the document's
                // ErrorDescription supplies the text of the message.
                if (!(tempDocument as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)tempDocument).ErrorDescription));
                }
            }
            catch (Exception e)
            {
                // An exception also cancels the add, so a failure while loading the document stops
                // the form data from being added.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                // The form is released here because nothing after this handler uses it.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        [EnableLogging]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [EnableLogging()]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
           
            try
            {
                // These are stored in fields rather than locals because OnFormDataUpdateAfter
                // needs the same form and document after the update is saved.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel) as IInspectionLevel;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription));
                    // The form is released here only on failure. On success it stays held in
                    // tempForm until the finally block of OnFormDataUpdateAfter releases it.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        [EnableLogging()]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                // By this point the update has already taken place, so the error is only shown on
                // the status bar instead of cancelling the event.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        [EnableLogging()]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IInspectionLevel tempDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel);
                (tempDocument as UIUDOBean).LoadFromForm(form, true);
                // When CanDelete returns false, the delete is cancelled with a fixed message. The
                // return still passes through the finally block that unfreezes and releases the
                // form.
                if (!(tempDocument as IUDOBean).CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        [EnableLogging()]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IInspectionLevel tempDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel);

                (tempDocument as UIUDOBean).LoadFromForm(form, true);
                (tempDocument as UIUDOBean).LoadToFormAfterLoad(form);

                // A form in view mode keeps that mode, and any other mode becomes OK mode, which
                // shows the freshly loaded data as having no pending changes.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                // A load that has already happened cannot be cancelled, so errors here go to the
                // status bar instead of SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        [EnableLogging]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type DORBEFEN_InspectionLvl reach the handlers in this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InspectionLvl";
        }
    }
}
