/*
 * Handles data events for test property group forms (FormTypeEx "DORBEFEN_TestPrpGrp"). On add,
 * update, delete and load, each handler gets a new document from UdoFactoryClass, fills it from
 * the current form, and has it check the data or write values back to the form. In a Before event,
 * a failed check or an exception calls SetBubbleEvent(false, ...) with a translated message to
 * stop the operation, while After events only show errors on the status bar. Update is split
 * across two events: OnFormDataUpdateBefore stores the form and document in tempForm and tempUdo,
 * and OnFormDataUpdateAfter reuses them, so the Before event must run first.
 */
using System;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestPropertyGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestPropertyGroup
{
    [EnableEvent("DORBEFEN_TestPrpGrp")]
    partial class TestPropertyGroupDataEventHandler : ApplicationDataEvent
    {
        public TestPropertyGroupDataEventHandler()
        {
        }

        /// <summary>
        /// Freezes the form while the document is read from it, so screen updates are held back.
        /// The finally block unfreezes the form and releases its COM reference whether the check
        /// passed, failed or threw.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestPropertyGroup udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_TestPrpGrp);
                (udo as API.Core.UIUDOBean).LoadFromForm(form, true);

                // LoadToFormBeforeAdd returns false when its checks fail. The document's
                // ErrorDescription is then put into the translated add-error message.
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false,
                        Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }

            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);

            }

        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {


        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                // The form and document go into fields rather than locals because
                // OnFormDataUpdateAfter reads the same pair. This path does not freeze the form.
                tempForm = businessObjectInfo.CurrentForm;



                tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_TestPrpGrp);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm, true);



                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false,
                        Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

        }

        /// <summary>
        /// Uses the tempUdo and tempForm stored by the Before handler to write the document back to
        /// the form. An error here cannot cancel the update, so it is only shown on the status bar.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);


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
                ITestPropertyGroup udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_TestPrpGrp);
                (udo as API.Core.UIUDOBean).LoadFromForm(form, true);


                // CanDelete decides whether the group may be removed. A false result cancels the
                // delete with a message that carries no further detail.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false,
                        Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }

              
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);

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
                ITestPropertyGroup udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_TestPrpGrp);
                (udo as API.Core.UIUDOBean).LoadFromForm(form, true);

                (udo as API.Core.UIUDOBean).LoadToFormAfterLoad(form);

                // After the document writes its values into the loaded form, any mode other than
                // view is reset to OK mode, so those written values do not count as unsaved edits.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }


            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Limits these handlers to forms whose FormTypeEx matches exactly. Every other form type
        /// returns false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrpGrp";
        }
    }
}
