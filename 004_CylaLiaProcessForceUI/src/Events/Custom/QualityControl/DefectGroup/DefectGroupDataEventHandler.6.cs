/*
 * Runs business-rule checks and form refreshes for the defect group form, whose type is
 * DORBEFEN_DefectGrp, during SAP Business One data events. The add, delete and load handlers each
 * build a fresh defect group document from the factory and fill it from the form's current values.
 * Each then runs one step: a pre-add check, a delete check, or an after-load refresh. The update
 * path is split over two events that share the tempForm and tempUdo fields: the before handler
 * fills them and the after handler reuses and releases them. A failed check passes false to
 * SetBubbleEvent with a translated message so the action does not go ahead.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Update;
using CylaLia.Core.DI.UDO;
using CylaLia.Core.DI.UserFields.Display;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Args;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menus;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Menus.Additional.ListGenerator.Wrappers;
using CylaLia.ProcessForce.UI.Menus.Additional;
using SAPbouiCOM;
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Forms.MenuEvents;
using CylaLia.Core.DI.Utils;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityTest;
using CylaLia.ProcessForce.API.Documents.QualityControl.DefectGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.DefectGroup
{
    /// <summary>
    /// The event id in the attribute is the same string that HandleEvent compares against
    /// FormTypeEx.
    /// </summary>
    [EnableEvent("DORBEFEN_DefectGrp")]
    class DefectGroupDataEventHandler : ApplicationDataEvent
    {
        public DefectGroupDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is taken before the try block so the finally block can always unfreeze and
            // release it, even when the factory call or loading throws.
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IDefectGroup udo = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DefectGrp);
                // The document must be filled from the form first, because LoadToFormBeforeAdd
                // validates and writes back based on those values.
                udo.LoadFromForm(form, true);
                if (!udo.LoadToFormBeforeAdd(form))
                {
                    // The document's own ErrorDescription is inserted into the translated
                    // add-error message.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                // The exception is both shown as the veto message and registered with the error
                // handler.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are kept in fields rather than locals because
                // OnFormDataUpdateAfter needs the same instances; on success the form is not
                // released here so the after handler can still use it.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DefectGrp) as IDefectGroup;
                tempUdo.LoadFromForm(tempForm, true);
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    // When validation fails, the form is released here because the update will not
                    // proceed to the after event.
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The stored document writes its values back to the form after the save, then the
                // form is unfrozen.
                tempUdo.LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // This release ends the ownership of the form that began in
                // OnFormDataUpdateBefore.
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IDefectGroup udo = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DefectGrp);
                udo.LoadFromForm(form, true);
                // CanDelete alone decides the veto; no document error text is used, only a fixed
                // translated message.
                if (!udo.CanDelete()) 
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IDefectGroup udo = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DefectGrp);
                udo.LoadFromForm(form, true);
                // LoadToFormAfterLoad refreshes the form from the document built from the
                // just-loaded record.
                udo.LoadToFormAfterLoad(form);
                // Writing values back can mark the form as changed, so any mode other than view is
                // reset to OK; view mode is kept so a read-only form stays read-only.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only the defect group form type is handled; events from all other forms are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_DefectGrp";
        }
    }
}
