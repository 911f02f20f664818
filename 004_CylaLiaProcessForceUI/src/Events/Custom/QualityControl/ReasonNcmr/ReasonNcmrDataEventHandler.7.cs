/*
 * Validates and refreshes records of the DORBEFEN_ReasonNcmr form in SAP Business One as its data
 * events fire. Before add, update and delete it builds an IReasonNcmr document from the form's
 * contents, and a refusal or exception cancels the action through SetBubbleEvent with a translated
 * message. After add, and before an allowed delete, it clears four user data sources. Update spans
 * two events: OnFormDataUpdateBefore stores the form and document in the tempForm and tempUdo
 * fields, and OnFormDataUpdateAfter writes that document back and releases the form, so the two
 * must run in that order on the same instance.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ReasonNcmr;
using System;
using SAPbouiCOM;
using BaseLayer = CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonNcmr
{
    [EnableEvent("DORBEFEN_ReasonNcmr")]
    internal partial class ReasonNcmrDataEventHandler : ApplicationDataEvent
    {
        public ReasonNcmrDataEventHandler()
            : base()
        {
        }

        /// <summary>
        /// Fills a new document from the form and lets LoadToFormBeforeAdd decide whether the add
        /// may go ahead; a false result cancels the add and shows the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The form stays frozen while the document reads from and writes to it; the
                // finally block unfreezes it whether the add passes, is refused or throws.
                form.Freeze(true);
                IReasonNcmr reasonNcmr = (IReasonNcmr)UdoFactoryClass.CreateDocument("", BaseLayer.ObjectTypes.DORBEFEN_ReasonNcmr);
                (reasonNcmr as BaseLayer.UIUDOBean).LoadFromForm(form, true);
                if (!(reasonNcmr as BaseLayer.UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((BaseLayer.IUDOBean)reasonNcmr).ErrorDescription));
            }
            catch (Exception exception)
            {
                // Any exception also cancels the add, besides being logged through
                // ExceptionHandler.
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", exception.Message));
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                form.Freeze(false);
                // Releases the COM reference taken from businessObjectInfo.CurrentForm; the form
                // is not used after this point.
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            DataSource data = form.DataSources;
            UserDataSources userData = data.UserDataSources;
            // The four user data sources are fetched before the try so that the finally block can
            // release each of them.
            UserDataSource RnGrCodDs = userData.Item("RnGrCodDs");
            UserDataSource RnGrNamDs = userData.Item("RnGrNamDs");
            UserDataSource RnGrRmkDs = userData.Item("RnGrRmkDs");
            UserDataSource RnUseDs = userData.Item("RnUseDs");
            try
            {
                form.Freeze(true);
                // After a successful add these four values are reset, so the form does not carry
                // them into the next entry.
                RnGrCodDs.ValueEx = "";
                RnGrNamDs.ValueEx = "";
                RnGrRmkDs.ValueEx = "";
                RnUseDs.ValueEx = "";
            }
            finally
            {
                form.Freeze(false);
                // Releases go child-first: the data sources, then the UserDataSources collection,
                // the DataSources object and finally the form.
                Memory.ReleaseComObject(RnUseDs);
                Memory.ReleaseComObject(RnGrRmkDs);
                Memory.ReleaseComObject(RnGrNamDs);
                Memory.ReleaseComObject(RnGrCodDs);
                Memory.ReleaseComObject(userData);
                Memory.ReleaseComObject(data);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in fields rather than locals so OnFormDataUpdateAfter can write the same
                // object back into the form; for that reason this form is released here only when
                // the update is refused.
                tempForm = businessObjectInfo.CurrentForm;
                // The document is created here and kept in tempUdo until OnFormDataUpdateAfter
                // writes it back into the form.
                tempUdo = (IReasonNcmr)UdoFactoryClass.CreateDocument("", BaseLayer.ObjectTypes.DORBEFEN_ReasonNcmr);
                (tempUdo as BaseLayer.UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as BaseLayer.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    // A refused update is cancelled and the stored form is released at once,
                    // because OnFormDataUpdateAfter does not follow a cancelled event.
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((BaseLayer.IUDOBean)tempUdo).ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception exception)
            {
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message));
                ExceptionHandler.RegisterError(exception.Message, true, exception);
                // tempForm can still be null here if reading CurrentForm was what failed.
                if (tempForm != null)
                    Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Runs after the save, relying on the tempUdo and tempForm that OnFormDataUpdateBefore
        /// stored, and pushes the document's values back into the form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as BaseLayer.UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception exception)
            {
                // On failure the form is unfrozen and the error goes to the status bar and the
                // log; the save has already happened, so nothing is cancelled.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                // Clears the field after releasing it, so no later event can reach a released COM
                // object.
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This local shadows the tempForm field; the delete path leaves the fields set by the
            // update events untouched.
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IReasonNcmr udo = (IReasonNcmr)UdoFactoryClass.CreateDocument("", BaseLayer.ObjectTypes.DORBEFEN_ReasonNcmr);
                (udo as BaseLayer.UIUDOBean).LoadFromForm(tempForm, true);
                // CanDelete on the document decides; when it refuses, the delete is cancelled with
                // a message that carries no error details.
                if (!(udo as BaseLayer.IUDOBean).CanDelete())
                {
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    // Only an allowed delete clears the four user data sources, and it does so
                    // before the record goes. The inner finally releases them, while the outer
                    // finally unfreezes and releases the form.
                    DataSource data = tempForm.DataSources;
                    UserDataSources userData = data.UserDataSources;
                    UserDataSource RnGrCodDs = userData.Item("RnGrCodDs");
                    UserDataSource RnGrNamDs = userData.Item("RnGrNamDs");
                    UserDataSource RnGrRmkDs = userData.Item("RnGrRmkDs");
                    UserDataSource RnUseDs = userData.Item("RnUseDs");
                    try
                    {
                        RnGrCodDs.ValueEx = "";
                        RnGrNamDs.ValueEx = "";
                        RnGrRmkDs.ValueEx = "";
                        RnUseDs.ValueEx = "";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(RnUseDs);
                        Memory.ReleaseComObject(RnGrRmkDs);
                        Memory.ReleaseComObject(RnGrNamDs);
                        Memory.ReleaseComObject(RnGrCodDs);
                        Memory.ReleaseComObject(userData);
                        Memory.ReleaseComObject(data);
                    }
                }
            }
            catch (Exception exception)
            {
                // An exception from any step, including the clearing, cancels the delete.
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", exception.Message));
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                // The document is read from the freshly loaded form and then LoadToFormAfterLoad
                // writes back into it.
                IReasonNcmr reasonNcmr = (IReasonNcmr)UdoFactoryClass.CreateDocument("", BaseLayer.ObjectTypes.DORBEFEN_ReasonNcmr);
                (reasonNcmr as BaseLayer.UIUDOBean).LoadFromForm(form, true);
                (reasonNcmr as BaseLayer.UIUDOBean).LoadToFormAfterLoad(form);
                // Any mode other than view mode is set to OK mode after the load.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception exception)
            {
                // Load errors are only reported and logged; the load has already finished, so no
                // event is cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Restricts this handler to the DORBEFEN_ReasonNcmr form type; events from any other form
            // are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ReasonNcmr";
        }
    }
}
