/*
 * Intercepts SAP Business One data events for forms of type DORBEFEN_TestPrpGrp and passes each
 * through an ITestPropertyGroup document made by UdoFactoryClass. For add, update, delete and
 * load, the handler fills a new document from the form with LoadFromForm and then lets the
 * document check or rewrite the form. A false result or an exception cancels the event through
 * SetBubbleEvent with a translated message. Update spans two events: the before-handler stores the
 * form and document in tempForm and tempUdo, and the after-handler reuses them, so
 * OnFormDataUpdateAfter depends on OnFormDataUpdateBefore running first.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CT = CylaLia.Core.Translations.Translation;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestPropertyGroup;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestPropertyGroup
{
    [EnableEvent("DORBEFEN_TestPrpGrp")]
    partial class TestPropertyGroupDataEventHandler : ApplicationDataEvent
    {
        #region ApplicationEvent Handling
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while LoadToFormBeforeAdd writes its
                // fields.
                form.Freeze(true);
                ITestPropertyGroup tempUdo = (ITestPropertyGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
                ((UIUDOBean)tempUdo).LoadFromForm(form, true);

                if (!((UIUDOBean)tempUdo).LoadToFormBeforeAdd(form))
                {
                    // Cancelling the bubble stops the add, and the document's own ErrorDescription
                    // is put into the translated message.
                    SetBubbleEvent(false, CT.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, CT.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                // The failure is both shown to the user through the cancelled event and logged.
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Unfreezing is in finally, so the form is never left frozen after a failure, and
                // it runs before the COM reference is released.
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
                // Stored in a field so OnFormDataUpdateAfter can write the same document back to
                // the same form once the save is done.
                tempForm = businessObjectInfo.CurrentForm; // Current Form
                tempUdo = (ITestPropertyGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, CT.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, CT.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// Errors only reach the status bar here, because the update has already been saved and
        /// there is no event left to cancel.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestPropertyGroup tmp = (ITestPropertyGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
                ((UIUDOBean)tmp).LoadFromForm(form, true);
                // If the document reports that the group cannot be deleted, the delete is
                // cancelled with a fixed message instead of an error text.
                if (!tmp.CanDelete())
                {
                    SetBubbleEvent(false, CT.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, CT.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // LoadToFormAfterLoad lets the document adjust the form after a record is shown,
                // while redraw is suspended.
                form.Freeze(true);
                ITestPropertyGroup tmp = (ITestPropertyGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
                ((UIUDOBean)tmp).LoadFromForm(form, true);
                ((UIUDOBean)tmp).LoadToFormAfterLoad(form);

                // Resets the mode to OK so the record that has just loaded is not treated as
                // changed, while a form opened in view mode stays read-only.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only an exact match on FormTypeEx lets these handlers run, so data events from any
            // other form are skipped.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrpGrp";
        }
        #endregion ApplicationEvent Handling
    }
}
