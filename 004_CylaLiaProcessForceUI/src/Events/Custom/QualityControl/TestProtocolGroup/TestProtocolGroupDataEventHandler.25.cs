/*
 * Handles add, update, delete and load data events on the test protocol group form. Each handler
 * creates a group object with UdoFactoryClass, loads it from the form, then lets it check or
 * refill the form. In Before handlers, a rejected check or an exception refuses the action through
 * SetBubbleEvent(false, ...). Exceptions are also registered with ExceptionHandler, including
 * those in the After handlers. The update handlers share the object and form through two fields.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolGroup;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolGroup
{
    [EnableEvent("DORBEFEN_TestPrclGrp")]
    class TestProtocolGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Checks a new group before saving. The form stays frozen while it is read and written,
        /// and finally always unfreezes it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);

                ITestProtocolGroup tpgrp = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolGroup);
                ((UIUDOBean)tpgrp).LoadFromForm(oForm, true);

                // A false result refuses the add and reports the group's ErrorDescription in the
                // translated message.
                if (!((UIUDOBean)tpgrp).LoadToFormBeforeAdd(oForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tpgrp.ErrorDescription));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Filled by OnFormDataUpdateBefore and used by OnFormDataUpdateAfter, so the After handler
        /// works on the object and form from the latest Before call.
        /// </summary>
        ITestProtocolGroup tempUdo = null;
        Form tempForm = null;

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolGroup);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);

                // A false result from LoadToFormBeforeUpdate refuses the update with the group's
                // ErrorDescription.
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Writes the prepared object back into the stored form. Freeze(false) is called on both
        /// the success and the failure path.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // The update is reported on the status bar rather than refused, because this
                // handler runs after the update.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);

                ITestProtocolGroup tpgrp = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolGroup);
                ((UIUDOBean)tpgrp).LoadFromForm(oForm, true);

                // CanDelete decides whether the group may be removed. When it returns false, the
                // delete is refused with a message that takes no parameter.
                if (!tpgrp.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// Rebuilds the group from a freshly loaded record and lets LoadToFormAfterLoad complete
        /// the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);

                ITestProtocolGroup tpgrp = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolGroup);
                ((UIUDOBean)tpgrp).LoadFromForm(oForm, true);
                ((UIUDOBean)tpgrp).LoadToFormAfterLoad(oForm);

                // Any non-view form is put back to OK mode after being filled, while view mode
                // stays as it is.
                if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                    oForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// Restricts this handler to events whose FormTypeEx matches the EnableEvent form type.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrclGrp";
        }
    }
}
