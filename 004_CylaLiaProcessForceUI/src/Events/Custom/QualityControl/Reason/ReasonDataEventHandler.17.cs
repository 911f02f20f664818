/*
 * Handles the data events of the DORBEFEN_Reason form by moving values between the SAP Business
 * One form and a Reason document built by UdoFactoryClass. Before add, update and delete, the
 * document is filled from the form and asked to validate, and a refusal or exception sets the
 * bubble event to false with a translated message. Update is split across two handlers that share
 * the tempForm and tempUdo fields, so OnFormDataUpdateBefore must run before
 * OnFormDataUpdateAfter. After add and on allowed delete the four group user data sources are
 * emptied.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using System;
using SbouiCom = SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Reason
{
    [EnableEvent("DORBEFEN_Reason")]
    partial class ReasonDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Freezes the form, builds a fresh Reason document from its current values and lets
        /// LoadToFormBeforeAdd decide whether the add goes on; false cancels it with the document's
        /// ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            SbouiCom.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                // Being dynamic, the document's members are resolved at run time, so a failing
                // call surfaces only as an exception caught below.
                dynamic tempUdo = UdoFactoryClass.CreateDocument(objectType: API.Core.ObjectTypes.Reason);
                tempUdo.LoadFromForm(producingForm: tempForm);
                if (!tempUdo.LoadToFormBeforeAdd(tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                // An exception also cancels the add, and it is registered with ExceptionHandler as
                // well as shown in the message.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // The finally runs on success, refusal and exception alike, so the form is
                // unfrozen and passed to ReleaseComObject in every case.
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }
        /// <summary>
        /// Runs once the add has gone through and blanks the group code, name, remark and use user
        /// data sources, which the form holds apart from the saved record.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            SbouiCom.Form tempForm = businessObjectInfo.CurrentForm;
            SbouiCom.DataSource tempDs = tempForm.DataSources;
            SbouiCom.UserDataSources tempUserDs = tempDs.UserDataSources;
            SbouiCom.UserDataSource RnGrCod = tempUserDs.Item("RnGrCodDs");
            SbouiCom.UserDataSource RnGrNam = tempUserDs.Item("RnGrNamDs");
            SbouiCom.UserDataSource RnGrRmk = tempUserDs.Item("RnGrRmkDs");
            SbouiCom.UserDataSource RnUse = tempUserDs.Item("RnUseDs");
            try
            {
                tempForm.Freeze(true);
                RnGrCod.ValueEx = "";
                RnGrNam.ValueEx = "";
                RnGrRmk.ValueEx = "";
                RnUse.ValueEx = "";
            }
            finally
            {
                tempForm.Freeze(false);
                // Each fetched object is passed to ReleaseComObject in reverse order of retrieval,
                // ending with the form.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(RnUse);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(RnGrRmk);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(RnGrNam);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(RnGrCod);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempUserDs);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempDs);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }
        /// <summary>
        /// Unlike the add path, the form and document go into the fields tempForm and tempUdo
        /// rather than locals, so OnFormDataUpdateAfter can reuse them; no freeze or release
        /// happens here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(objectType: API.Core.ObjectTypes.Reason);
                tempUdo.LoadFromForm(producingForm: tempForm);
                // A false result cancels the update and shows the document's ErrorDescription.
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }

            }
            catch (Exception e)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);

            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Writes the document kept by OnFormDataUpdateBefore back into the same form, so
                // it depends on those fields having been set there.
                tempUdo.LoadToForm(tempForm);
                tempForm.Freeze(false);

            }
            catch (Exception e)
            {
                // The form is unfrozen on failure too; as this runs after the update, the error
                // goes to the status bar instead of SetBubbleEvent.
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SbouiCom.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                dynamic tempUdo = UdoFactoryClass.CreateDocument(objectType: API.Core.ObjectTypes.Reason);
                tempUdo.LoadFromForm(producingForm: tempForm);
                // When CanDelete returns false the delete is cancelled with a fixed message;
                // otherwise the group user data sources are emptied first.
                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    // The inner finally releases these data source objects, while the form itself
                    // is released by the outer finally.
                    SbouiCom.DataSource tempDs = tempForm.DataSources;
                    SbouiCom.UserDataSources tempUserDs = tempDs.UserDataSources;
                    SbouiCom.UserDataSource RnGrCod = tempUserDs.Item("RnGrCodDs");
                    SbouiCom.UserDataSource RnGrNam = tempUserDs.Item("RnGrNamDs");
                    SbouiCom.UserDataSource RnGrRmk = tempUserDs.Item("RnGrRmkDs");
                    SbouiCom.UserDataSource RnUse = tempUserDs.Item("RnUseDs");
                    try
                    {
                        RnGrCod.ValueEx = "";
                        RnGrNam.ValueEx = "";
                        RnGrRmk.ValueEx = "";
                        RnUse.ValueEx = "";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(RnUse);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(RnGrRmk);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(RnGrNam);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(RnGrCod);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempUserDs);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempDs);
                    }
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SbouiCom.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                dynamic tempUdo = UdoFactoryClass.CreateDocument(objectType: API.Core.ObjectTypes.Reason);
                tempUdo.LoadFromForm(producingForm: tempForm);
                // After a record loads, LoadToFormAfterLoad fills the form from the document
                // rebuilt from that same form.
                tempUdo.LoadToFormAfterLoad(tempForm);
                // Marks the freshly loaded values as unchanged by switching to OK mode, except
                // that a form in view mode keeps it; for example find mode becomes OK mode, view
                // mode stays view.
                if (tempForm.Mode != SbouiCom.BoFormMode.fm_VIEW_MODE)
                {
                    tempForm.Mode = SbouiCom.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                // No bubble event is set here; the error is shown on the status bar and
                // registered.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }

        }
        /// <summary>
        /// Only forms of type DORBEFEN_Reason are handled; data events from every other form type are
        /// ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Reason";
        }
    }
}
