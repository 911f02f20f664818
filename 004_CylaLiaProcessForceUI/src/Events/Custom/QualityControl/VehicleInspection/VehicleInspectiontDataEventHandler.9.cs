/*
 * Handles SAP Business One data events for vehicle inspection forms of type DORBEFEN_VehInsp by
 * building a vehicle inspection document from the form through UdoFactoryClass and letting it
 * read, check or rewrite the form data. On add, update and delete, a refusal by the document or
 * any exception cancels the event through SetBubbleEvent with a translated message. An update is
 * split in two: OnFormDataUpdateBefore stores the form and document in the shared fields tempForm
 * and tempUdo, and OnFormDataUpdateAfter reads them back, so the before handler must run first.
 * Errors are also passed to ExceptionHandler.RegisterError.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection;
using CylaLia.ProcessForce.UI.Events.BaseForms.Controls;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspection
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_VehInsp")]
    partial class VehicleInspectiontDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public VehicleInspectiontDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Freezes the form while the document reads its data and gets a chance to change it before
        /// the add. A false result or an exception cancels the add, with the document's
        /// ErrorDescription or the exception text put into the translated message.
        /// </summary>
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form sboForm = businessObjectInfo.CurrentForm;
            try
            {
                sboForm.Freeze(true);
                // A new document is created for each event, so no state carries over between adds.
                IVehicleInspection udo = UdoFactoryClass.CreateDocument("", ObjectTypes.udo_VehicleInspection);
                (udo as UIUDOBean).LoadFromForm(sboForm, true);

                if ((udo as UIUDOBean).LoadToFormBeforeAdd(sboForm) == false)
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
            }
            catch (System.Exception e)
            {
                this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Runs on success and on failure, so the form is always unfrozen, and its COM
                // reference is released after its last use in this handler.
                sboForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(sboForm);
            }
        }

        /// <summary>
        /// Unlike the other handlers, it keeps the form and document in tempForm and tempUdo
        /// instead of releasing them, because OnFormDataUpdateAfter reuses both. It neither freezes
        /// nor releases the form itself.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.udo_VehicleInspection);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                if ((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm) == false)
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
            }
            catch (System.Exception e)
            {
                this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// Writes tempUdo back into tempForm, then reports any failure on the status bar and
        /// registers it rather than calling SetBubbleEvent. It depends on OnFormDataUpdateBefore
        /// having filled both fields.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form sboForm;
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception e)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }

            // A second step on the form taken from the event info, separate from the write-back
            // above, with its own freeze that the finally block lifts.
            sboForm = businessObjectInfo.CurrentForm;
            try
            {
                sboForm.Freeze(true);

                // Only after a successful update is the form put into OK mode and the Load flag
                // set. A failed update leaves the mode as it is.
                if (businessObjectInfo.ActionSuccess)
                {
                    // trick on forms to sure that data will be reloaded
                    sboForm.Mode = BoFormMode.fm_OK_MODE;

                    try
                    {
                        // Item throws when the "Load" user data source does not exist yet. The
                        // catch then adds it as a short number of length 5 and sets the same
                        // value, so the flag is set either way.
                        sboForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        sboForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        sboForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
            }
            finally
            {
                sboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Asks the document loaded from the form whether it may be deleted. A false result from
        /// CanDelete cancels with a fixed translated message that carries no details, while an
        /// exception cancels with the exception text.
        /// </summary>
        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form sboForm = businessObjectInfo.CurrentForm;
            try
            {
                sboForm.Freeze(true);

                IVehicleInspection udo = UdoFactoryClass.CreateDocument("", ObjectTypes.udo_VehicleInspection);
                (udo as UIUDOBean).LoadFromForm(sboForm, true);

                if (!udo.CanDelete())
                {
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (System.Exception e)
            {
                this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                sboForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(sboForm);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form sboForm = businessObjectInfo.CurrentForm;
            // Created outside the try block, so an exception from the factory is not caught or
            // reported by this handler.
            IVehicleInspection udo = UdoFactoryClass.CreateDocument("", ObjectTypes.udo_VehicleInspection);
            try
            {
                sboForm.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(sboForm, true);
                // Fills in "20" only when the object type is null, empty or whitespace, and this
                // happens before the document is written back to the form.
                if (string.IsNullOrWhiteSpace(udo.U_ObjType))
                {
                    udo.U_ObjType = "20";
                }
                (udo as UIUDOBean).LoadToFormAfterLoad(sboForm);
                // View mode is kept. Any other mode becomes OK mode, so the data just loaded is
                // not marked as changed.
                if (sboForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    sboForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                sboForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(sboForm);
            }
        }
        /// <summary>
        /// An exact, case-sensitive comparison against the same form type that is named in the
        /// EnableEvent attribute.
        /// </summary>
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "DORBEFEN_VehInsp" are handled; all others are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInsp";
        }
    }
}
