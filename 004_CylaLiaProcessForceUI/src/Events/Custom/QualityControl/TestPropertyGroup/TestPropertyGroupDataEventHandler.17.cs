/*
 * Handles the data events of the test property group form: before add, update and delete, and
 * after load. Each handler builds a new test property group object from the factory and fills it
 * from the current form. It then runs a check or a write-back. A failed check or a caught
 * exception passes false and a translated message to SetBubbleEvent. The update handlers share two
 * fields, so the before-update handler must run before the after-update one.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestPropertyGroup;
using CylaLia.ProcessForce.UI;
using CylaLia.ProcessForce.UI.Events.Custom;
using CylaLia.Core.Common.Data;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Documents;
using CylaLia.Core.DI.PostSharp.Logging;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestPropertyGroup
{
    /// <summary>
    /// Only forms whose FormTypeEx equals this same string pass the check in HandleEvent at the end
    /// of the class.
    /// </summary>
    [EnableEvent("DORBEFEN_TestPrpGrp")]
    class TestPropertyGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// The add is allowed only when LoadToFormBeforeAdd returns true. On false, the object's
        /// ErrorDescription goes into the translated add-error message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {            
            SAPbouiCOM.Form frm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing keeps the form from redrawing while values move between form and
                // object. The finally block unfreezes it even after the early return or an
                // exception.
                frm.Freeze(true);
                ITestPropertyGroup tempUDO = UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
                (tempUDO as UIUDOBean).LoadFromForm(frm, true);
                if (!(tempUDO as UIUDOBean).LoadToFormBeforeAdd(frm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUDO.ErrorDescription));
                    return;
                }
            }
            catch (Exception ex)
            {
                // An exception also vetoes the add. It is logged through ExceptionHandler as well
                // as being shown in the message.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The form reference is released here, after unfreezing, because it is no longer
                // used.
                frm.Freeze(false);
                Memory.ReleaseComObject(frm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// These two fields carry the object and form from OnFormDataUpdateBefore to
        /// OnFormDataUpdateAfter. They stay null until the first before-update call runs.
        /// </summary>
        ITestPropertyGroup tempUdo;
        SAPbouiCOM.Form tempForm;
        /// <summary>
        /// Unlike the add and delete handlers, this one does not freeze the form. It keeps the
        /// filled object in the fields even when LoadToFormBeforeUpdate returns false.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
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
        /// This reuses the object saved before the update. If no before-update call has set
        /// tempUdo, the cast gives null, the call throws, and the catch shows the error on the
        /// status bar.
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
        /// <summary>
        /// Deletion is vetoed with a fixed message when the object filled from the form reports
        /// that it cannot be deleted.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);
                ITestPropertyGroup tempUDO = UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
                (tempUDO as UIUDOBean).LoadFromForm(frm, true);
                // This path sends no ErrorDescription; the message key alone explains the refusal.
                if (!tempUDO.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// After a record loads, the form's values go through the object and back into the form.
        /// Errors here are only shown on the status bar.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);
                ITestPropertyGroup tempUDO = UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
                (tempUDO as UIUDOBean).LoadFromForm(frm, true);
                (tempUDO as UIUDOBean).LoadToFormAfterLoad(frm);
                // Any mode other than view is reset to OK mode, so a freshly loaded record is not
                // shown as changed.
                if (frm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    frm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        #region HandleEvent

        /// <summary>
        /// This comparison decides which forms this handler answers; any other form type returns
        /// false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrpGrp";
        }

        #endregion
    }
}
