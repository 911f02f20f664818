/*
 * Checks and refreshes Defect Group forms around SAP Business One form data events: add, update,
 * delete and load. Each handler gets a Defect Group bean from the UDO factory and fills it from
 * the current form. The add, update and delete handlers then run a check and, on failure or
 * exception, cancel the event through SetBubbleEvent(false, ...) with a translated message. The
 * load handlers write values back to the form. Update is split across two events that share the
 * tempForm and tempUdo fields, so OnFormDataUpdateBefore must run on the same instance before
 * OnFormDataUpdateAfter.
 */
using SAPbouiCOM;


using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Settings;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.QualityControl.DefectGroup;
using CylaLia.ProcessForce.UI.Events.Framework.Helper;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Loggers;
using CylaLia.Core.Translations;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.DefectGroup
{
    /// <summary>
    /// Handles only data events of the form type DORBEFEN_DefectGrp, which HandleEvent checks again.
    /// </summary>
    [EnableEvent("DORBEFEN_DefectGrp")]
    class DefectGroupDataEventHandler : ApplicationDataEvent
    {
        public DefectGroupDataEventHandler()
        {
        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form reference is released in the finally block, so it must not be kept or used
            // after this method returns.
            Form mainForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the bean reads from and writes to
                // it; the finally block unfreezes the form even when an exception is thrown.
                mainForm.Freeze(true);

                // A new bean is created for each event, so no state carries over from earlier
                // events on this handler.
                IDefectGroup udo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DefectGroup);
                ((API.Core.UIUDOBean) udo).LoadFromForm(mainForm, true);

                // A false result cancels the add, and the bean's ErrorDescription is inserted into
                // the translated message shown to the user.
                if (!((API.Core.UIUDOBean)udo).LoadToFormBeforeAdd(mainForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((API.Core.IUDOBean)udo).ErrorDescription));
                }
                // Returning inside the try block still runs the finally block, so the form is
                // unfrozen and released here too.
                return;
            }
            catch (System.Exception ex)
            {
                // An exception also cancels the add and is registered with its full exception
                // object.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);

            }
            finally
            {
                mainForm.Freeze(false);
                Memory.ReleaseComObject(mainForm);
            }
        }


        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }


        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // tempForm and tempUdo are fields, not locals, so OnFormDataUpdateAfter can reuse
                // the form and the bean loaded here; the form is not frozen in this method, and
                // released only when the update is refused.
                tempForm = businessObjectInfo.CurrentForm;
                // The cast with "as" gives null if the factory returns some other type; the next
                // line's cast would then fail and be caught below.
                tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DefectGroup) as IDefectGroup;
                ((API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm, true);

                if (!((API.Core.UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((API.Core.IUDOBean)tempUdo).ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                Memory.ReleaseComObject(tempForm);
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((API.Core.UIUDOBean)tempUdo).LoadToForm(tempForm);
                // Freeze(false) is called in both branches; the form is released in the finally.
                tempForm.Freeze(false);

            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                // An after-event cannot be cancelled, so the error is shown on the status bar
                // instead of through SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(tempForm);
            }

        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form mainForm = businessObjectInfo.CurrentForm;
            try
            {
                mainForm.Freeze(true);

                IDefectGroup udo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DefectGroup);
                ((API.Core.UIUDOBean)udo).LoadFromForm(mainForm, true);

                // When CanDelete returns false, the delete is cancelled with a fixed message that
                // carries no detail from the bean.
                if (!((API.Core.IUDOBean)udo).CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);

            }
            finally
            {
                mainForm.Freeze(false);
                Memory.ReleaseComObject(mainForm);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form mainForm = businessObjectInfo.CurrentForm;
            try
            {
                mainForm.Freeze(true);
                
                // The bean is rebuilt from the freshly loaded form and then writes its values back
                // through LoadToFormAfterLoad.
                IDefectGroup udo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DefectGroup);
                ((API.Core.UIUDOBean)udo).LoadFromForm(mainForm, true);
                ((API.Core.UIUDOBean)udo).LoadToFormAfterLoad(mainForm);
                // View mode is left unchanged; any other mode is set to OK mode after the bean has
                // written to the form.
                if (mainForm.Mode != BoFormMode.fm_VIEW_MODE) mainForm.Mode = BoFormMode.fm_OK_MODE;
                

            }
            catch (System.Exception ex)
            {
                // A load failure only shows a status bar error, because the load has already taken
                // place.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);

            }
            finally
            {
                mainForm.Freeze(false);
                Memory.ReleaseComObject(mainForm);
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The match is an exact, case-sensitive comparison with the same form type given in
            // the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_DefectGrp";
        }

        
    }
}
