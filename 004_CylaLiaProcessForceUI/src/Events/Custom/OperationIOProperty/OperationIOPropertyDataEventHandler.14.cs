using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    /// <summary>
    /// Provides handlers for end users UI actions connected with <see cref="OperationIOProperty"/> objects
    /// </summary>
    [global::CylaLia.ProcessForce.Aspects.LogMethodInvocation]
    [EnableEvent("DORBEFEN_OIOP_CODE")]
    class OperationIOPropertyDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Handles add action on <see cref="OperationIOProperty"/> object UI form
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // validate form

            var currentForm = businessObjectInfo.CurrentForm;
            var IODoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Menu_OperationIOCode) as IOperationInOutProperty;
            (IODoc as UIUDOBean).LoadFromForm(currentForm);
            try
            {
                // The bean's validation result decides whether the add continues; false cancels it
                // before anything is written.
                SetBubbleEvent((IODoc as UIUDOBean).LoadToFormBeforeAdd(currentForm));
            }
            catch (Exception e)
            {
                // On an exception the add is cancelled, and the translated add-error message is
                // shown.
                SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {e.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Handles add action on <see cref="OperationIOProperty"/> object UI form
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Handles update action on <see cref="OperationIOProperty"/> object UI form
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // validate form
            var currentForm = businessObjectInfo.CurrentForm;
            var IODoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Menu_OperationIOCode) as IOperationInOutProperty;
            (IODoc as UIUDOBean).LoadFromForm(currentForm);
            try
            {
                // The bean's validation result decides whether the update continues; false cancels
                // it.
                SetBubbleEvent((IODoc as UIUDOBean).LoadToFormBeforeUpdate(currentForm));
            }
            catch (Exception e)
            {
                // As with add, this cancels the update and reports the error in the status bar.
                SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {e.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Handles update action on <see cref="OperationIOProperty"/> object UI form
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Handles delete action on <see cref="OperationIOProperty"/> object UI form
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // validate form
            var currentForm = ConnectionHolder.Application.Forms.ActiveForm;

            IOperationInOutProperty IODoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Menu_OperationIOCode);
            try
            {
                // The form is frozen while the record is read so it does not repaint midway. The
                // finally block always releases it, even on return or exception.
                currentForm.Freeze(true);

                (IODoc as UIUDOBean).LoadFromForm(currentForm);

                if (!IODoc.CanDelete())
                {
                    // Passing false cancels the delete and shows the bean's own reason for
                    // refusing it.
                    SetBubbleEvent(false, IODoc.ErrorDescription);
                    return;
                }
            }
            catch (Exception e)
            {
                // An exception while checking also cancels the delete, so a record is never
                // removed unless the check completed.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        /// <summary>
        /// Handles load action on <see cref="OperationIOProperty"/> object UI form
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;

            var IODoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Menu_OperationIOCode) as IOperationInOutProperty;
            (IODoc as UIUDOBean).LoadFromForm(currentForm);

            //load tables
            (IODoc as UIUDOBean).LoadToForm(currentForm);

            // View mode leaves the form as it is, so the operation field is neither locked nor
            // unlocked there.
            if (currentForm.Mode == BoFormMode.fm_VIEW_MODE)
                return;

            // Switching to OK mode after LoadToForm presents the freshly loaded record as
            // unchanged before the lock is applied.
            currentForm.Mode = BoFormMode.fm_OK_MODE;

            if (!IODoc.CanDelete())
            {
                // A record that cannot be deleted is treated as in use, so its operation code is
                // locked against edits. The mask 1 applies this only to the mode it names.
                currentForm.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
            }
            else
            {
                // Each load sets the editable state explicitly, so a lock left over from an
                // earlier record in use does not carry over to this one.
                currentForm.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
            }
        }

        /// <summary>
        /// Checks if the event should be handled
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        /// <returns>whether the event should be handled</returns>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of this exact type are handled; every other form's data events are
            // ignored by this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
        }
    }
}
