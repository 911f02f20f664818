/*
 * Runs data-event logic for SAP Business One forms whose type is "DORBEFEN_TestPrclGrp", using a
 * test protocol group document rebuilt from the form's current contents. Before add, update and
 * delete, the document checks the data, and a failed check or an exception passes false to
 * SetBubbleEvent with a translated message. After a load, the document writes its results back to
 * the form. The update-before and update-after handlers share the tempForm and tempUdo fields, so
 * the after step uses whatever the last before step stored.
 */
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolGroup;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolGroup
{
    [EnableEvent("DORBEFEN_TestPrclGrp")]
    partial class TestProtocolGroupDataEventHandler : ApplicationDataEvent
    {
        public TestProtocolGroupDataEventHandler()
        {
        }
        /// <summary>
        /// The form stays frozen while the document is read and checked, and the finally block
        /// always unfreezes it, even when an exception is thrown.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = null;
            oForm = businessObjectInfo.CurrentForm;
            ITestProtocolGroup udo;
            try
            {
                oForm.Freeze(true);
                // Each event builds a new document, so nothing carries over between adds.
                // LoadFromForm copies the form's current values into it.
                udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolGroup) as ITestProtocolGroup;
                (udo as UIUDOBean).LoadFromForm(oForm, true);
                // LoadToFormBeforeAdd does the check and returns false on failure. The document's
                // ErrorDescription then becomes the detail in the add error message.
                if ((udo as UIUDOBean).LoadToFormBeforeAdd(oForm) == false)
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
            }
            catch (Exception ex)
            {
                // An exception is shown to the user through the bubble message and also logged
                // through the shared exception handler.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            { oForm.Freeze(false); }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document go into fields instead of locals because
                // OnFormDataUpdateAfter reuses them.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolGroup) as ITestProtocolGroup;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if ((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm) == false)
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));

            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Writes the document kept from the update-before step back into the stored form. If
            // no before step has run, tempUdo and tempForm are whatever the fields held earlier.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Freeze(false) is called on both the success path and the error path.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        /// <summary>
        /// Deletion is refused with a fixed message, with no detail, when the document loaded from
        /// the form reports that it cannot be deleted.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = null;
            oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolGroup) as ITestProtocolGroup;
                (udo as UIUDOBean).LoadFromForm(oForm, true);
                if (udo.CanDelete() == false)
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }
        /// <summary>
        /// Load errors only go to the status bar and the log, because this runs after the load has
        /// already happened.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = null;
            oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolGroup) as ITestProtocolGroup;
                (udo as UIUDOBean).LoadFromForm(oForm, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(oForm);
                // After the document writes into the form, any mode other than view mode is set
                // back to OK mode. View mode stays as it is.
                if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                    oForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }


        /// <summary>
        /// Only forms whose FormTypeEx exactly matches this string, case included, are accepted by
        /// this handler.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrclGrp";
        }
    }
}
