/*
 * Checks and refreshes the records of one user-defined form type as the client adds, updates,
 * deletes and loads them. Before add, update and delete, each handler builds a document object
 * from the form's current values and uses SetBubbleEvent(false, ...) to cancel the operation when
 * a check fails or an exception is thrown. After load, the same object writes values back into the
 * form. Update is split over two calls that share the tempForm and tempUdo fields: the before
 * handler fills them and the after handler uses and releases them. The add, delete and load
 * handlers freeze the form while working, and in finally they unfreeze it and release its COM
 * reference.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

using System;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.DefectGroup;

using SAPbouiCOM;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Application;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.DefectGroup
{
    /// <summary>
    /// HandleEvent compares against this same form type string, so the two must be kept in step.
    /// </summary>
    [EnableEvent("DORBEFEN_DefectGrp")]
    class DefectGroupDataEventHandler : ApplicationDataEvent
    {
        public DefectGroupDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                // The form's values are copied into a fresh object. LoadToFormBeforeAdd then
                // decides whether the add may go on.
                IDefectGroup oUDO = UdoFactoryClass.CreateDocument("", ObjectTypes.ovQualityControlRequest);
                ((UIUDOBean)oUDO).LoadFromForm(oForm, true);
                if (!((UIUDOBean)oUDO).LoadToFormBeforeAdd(oForm))
                {
                    // Cancels the pending add and shows the translated message, with the object's
                    // ErrorDescription filled in.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", oUDO.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                // An exception also cancels the add, so a failed check never lets the record
                // through. The error is then registered as well.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                oForm.Freeze(false);
                // The form reference is released on every path, so it must not be used after this
                // method returns.
                Memory.ReleaseComObject(oForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// These fields carry state from OnFormDataUpdateBefore to OnFormDataUpdateAfter. Each
        /// before call overwrites them, so every after call works on whatever the latest before
        /// call stored.
        /// </summary>
        SAPbouiCOM.Form tempForm;
        IDefectGroup tempUdo;

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                // With the `as` cast, a result that is not an IDefectGroup leaves tempUdo null.
                // The next line then throws, and the catch below cancels the update.
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ovQualityControlRequest) as IDefectGroup;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    // The form is released only on failure paths. On success, tempForm is kept for
                    // OnFormDataUpdateAfter, which releases it.
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                // Here errors go to the status bar instead of through SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                IDefectGroup oUDO = UdoFactoryClass.CreateDocument("", ObjectTypes.ovQualityControlRequest);
                ((UIUDOBean)oUDO).LoadFromForm(oForm, true);
                // A false result from CanDelete cancels the delete with a message that has no
                // extra argument.
                if (!oUDO.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                oForm.Freeze(false);
                Memory.ReleaseComObject(oForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                IDefectGroup oUDO = UdoFactoryClass.CreateDocument("", ObjectTypes.ovQualityControlRequest);
                ((UIUDOBean)oUDO).LoadFromForm(oForm, true);
                ((UIUDOBean)oUDO).LoadToFormAfterLoad(oForm);
                // A form in view mode keeps its mode. Any other mode is reset to OK, so the values
                // just written by LoadToFormAfterLoad do not leave the form looking changed.
                if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                    oForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                oForm.Freeze(false);
                Memory.ReleaseComObject(oForm);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_DefectGrp form type are handled here. Events from other
            // forms are passed over.
            var ret = businessObjectInfo.FormTypeEx == "DORBEFEN_DefectGrp";
            return ret;
        }
    }
}
