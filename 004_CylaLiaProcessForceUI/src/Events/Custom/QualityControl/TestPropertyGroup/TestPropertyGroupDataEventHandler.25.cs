/*
 * Handles add, update, delete and load data events on the test property group form. Each handler
 * builds a group object with UdoFactoryClass, loads it from the form, then lets it check or refill
 * the form. In Before handlers, a failed check or an exception calls SetBubbleEvent(false, ...)
 * with a translated message to refuse the action. OnFormDataUpdateBefore keeps its object and form
 * in fields that OnFormDataUpdateAfter reuses.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.SystemErrors;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestPropertyGroup;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestPropertyGroup
{
    [EnableEvent("DORBEFEN_TestPrpGrp")]
    partial class TestPropertyGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Checks a new group before it is saved. Freeze(false) in finally unfreezes the form even
        /// when an exception is thrown.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);

                ITestPropertyGroup group = UdoFactoryClass.CreateDocument(SystemUDO.TestPrpGrp, ObjectTypes.TestPropertyGroup);
                ((UIUDOBean)group).LoadFromForm(oForm, true);

                // LoadToFormBeforeAdd returns false when the group rejects the data, and its
                // ErrorDescription then fills the translated add error.
                if (!((UIUDOBean)group).LoadToFormBeforeAdd(oForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", group.ErrorDescription));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                // Besides refusing the add, the exception is also passed to ExceptionHandler.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
                // The form reference is released only after Freeze(false), which still needs it.
                Memory.ReleaseComObject(oForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
           
        }

        /// <summary>
        /// Set by OnFormDataUpdateBefore and read by OnFormDataUpdateAfter. Each update replaces
        /// both, so they hold the latest update's object and form.
        /// </summary>
        ITestPropertyGroup tempUdo = null;
        Form tempForm = null;

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = UdoFactoryClass.CreateDocument(SystemUDO.TestPrpGrp, ObjectTypes.TestPropertyGroup);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);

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
        /// Writes the object prepared in OnFormDataUpdateBefore back into that same form. An error
        /// here is only shown on the status bar.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);

                ITestPropertyGroup group = UdoFactoryClass.CreateDocument(SystemUDO.TestPrpGrp, ObjectTypes.TestPropertyGroup);
                ((UIUDOBean)group).LoadFromForm(oForm, true);

                // A false result from CanDelete refuses the delete with a fixed message that takes
                // no parameter.
                if (!group.CanDelete())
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);

                ITestPropertyGroup group = UdoFactoryClass.CreateDocument(SystemUDO.TestPrpGrp, ObjectTypes.TestPropertyGroup);
                ((UIUDOBean)group).LoadFromForm(oForm, true);
                ((UIUDOBean)group).LoadToFormAfterLoad(oForm);

                // After LoadToFormAfterLoad writes to the form, any mode other than view mode is
                // set to OK mode. View mode is left unchanged.
                if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                    oForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// Lets through only events whose FormTypeEx matches the form type in the EnableEvent
        /// attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrpGrp";
        }
    }
}
