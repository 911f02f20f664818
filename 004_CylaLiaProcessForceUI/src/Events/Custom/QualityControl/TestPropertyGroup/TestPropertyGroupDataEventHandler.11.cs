/*
 * Handles data events for test property group forms whose FormTypeEx is "DORBEFEN_TestPrpGrp".
 * Before an add, update or delete, it builds a new test property group object from the form's
 * contents and lets that object check or prepare the form. If that fails or throws, the operation
 * is cancelled with a translated message. Update is split over two events: the before handler
 * stores the form and the object in tempForm and tempUdo, and the after handler writes that same
 * object back to the form, so the before handler must run first. After a record loads, the object
 * refreshes the form and the mode is reset.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Args.ItemEventArgTypes;
using CylaLia.Core.UI.Events.Args.MenuEventArgTypes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestPropertyGroup;
using CylaLia.ProcessForce.API.Models;
using CylaLia.Core.DI.Database;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Extensibility;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.ObjectsModels.QualityControl;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestPropertyGroup
{
        [EnableEvent("DORBEFEN_TestPrpGrp")]
    internal partial class TestPropertyGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// The form is frozen while it is read and rewritten, so it repaints once. A false result
        /// from LoadToFormBeforeAdd, or any exception, calls SetBubbleEvent(false, ...), which
        /// stops the add and shows the object's ErrorDescription or the exception text.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // A new object is built on each call, so nothing from an earlier event carries
                // into this check; LoadFromForm fills it from the form's current values.
                ITestPropertyGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", (tempUdo as IUDOBean).ErrorDescription));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // This runs on both success and failure, so the form is never left frozen; the COM
                // reference is released only after unfreezing, because Freeze needs it.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// The object goes into tempUdo instead of a local because OnFormDataUpdateAfter reuses it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", (tempUdo as IUDOBean).ErrorDescription));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// This depends on tempForm and tempUdo being set by OnFormDataUpdateBefore. Any exception
        /// is only shown on the status bar; this handler cancels nothing.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestPropertyGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);

                // A false result from CanDelete cancels with a fixed message that gives no detail,
                // while an exception cancels with the delete error and its text.
                if (!((IUDOBean)tempUdo).CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestPropertyGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);

                // The freshly loaded record is put in OK mode, except that a form in view mode
                // keeps view mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // Load errors are only reported and do not change the form's mode.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of this exact type are handled, matching the value in the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrpGrp";
        }
    }
}
