/*
 * Checks and refreshes inspection level forms around add, update, delete and load data events.
 * Each handler builds an inspection level object through UdoFactoryClass, fills it from the form
 * with LoadFromForm, and then either validates it or writes derived values back into the form.
 * Before-events cancel the action through SetBubbleEvent when validation fails or an exception is
 * thrown. After-events can only report errors on the status bar. An update spans two calls that
 * share the form and object held in fields, so OnFormDataUpdateBefore must run before
 * OnFormDataUpdateAfter.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectionLevel;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
    /// <summary>
    /// The same form type string is checked again in HandleEvent, so both must be changed together.
    /// </summary>
    [EnableEvent("DORBEFEN_InspectionLvl")]
    internal class InspectionLevelDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Set by OnFormDataUpdateBefore and read by OnFormDataUpdateAfter; they hold only the most
        /// recent update's state.
        /// </summary>
        private IInspectionLevel tempUdo;
        private SAPbouiCOM.Form tempForm;

        public InspectionLevelDataEventHandler()
        {
        }

        /// <summary>
        /// Blocks the add when LoadToFormBeforeAdd returns false, putting the object's
        /// ErrorDescription into the translated add-error message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form _form = businessObjectInfo.CurrentForm;
            try
            {
                _form.Freeze(true);
                // Each event gets a fresh object from the factory, so no object state carries over
                // between add events.
                IInspectionLevel inspectionLevel = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel);
                ((UIUDOBean)inspectionLevel).LoadFromForm(_form, true);
                if (!((UIUDOBean)inspectionLevel).LoadToFormBeforeAdd(_form))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)inspectionLevel).ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs on success, cancel and exception alike, so the form never stays frozen and
                // the COM reference is always released.
                _form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_form);
            }
        }

        /// <summary>
        /// Empty override; nothing is done after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and object are kept in fields so that OnFormDataUpdateAfter can reuse
                // them; the form is released here only when the update is cancelled, since the
                // after-event still uses it otherwise.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel) as IInspectionLevel;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Writes the object prepared in OnFormDataUpdateBefore back into the form, so it depends
        /// on those fields having been set for this same update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // The update has already been saved at this point, so a failure is only shown and
                // logged rather than cancelling anything.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Releases the form kept since the before-event, which matches the release done
                // there only on the cancel path.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form _form = businessObjectInfo.CurrentForm;
            try
            {
                _form.Freeze(true);
                IInspectionLevel inspectionLevel = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel);
                ((UIUDOBean)inspectionLevel).LoadFromForm(_form, true);
                // A false result blocks the delete with a fixed message; unlike add and update, no
                // ErrorDescription is passed along.
                if (!((IUDOBean)inspectionLevel).CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (Exception ex)
            {
                // Any exception also cancels the delete, so a failed check never lets the record
                // be removed.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                _form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_form);
            }
        }

        /// <summary>
        /// Rebuilds the object from the loaded form and lets LoadToFormAfterLoad fill in values
        /// that derive from it.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form _form = businessObjectInfo.CurrentForm;
            try
            {
                _form.Freeze(true);
                IInspectionLevel inspectionLevel = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel);

                ((UIUDOBean)inspectionLevel).LoadFromForm(_form, true);
                ((UIUDOBean)inspectionLevel).LoadToFormAfterLoad(_form);
                // The load ends in OK mode even after values were written into the form, while a
                // form opened in view mode keeps that mode.
                if (_form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    _form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                _form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // An exact, case-sensitive match: "DORBEFEN_InspectionLvl" gives true, and any other
            // form type gives false, so this handler ignores the event.
            bool result = businessObjectInfo.FormTypeEx == "DORBEFEN_InspectionLvl";

            return result;
        }
    }
}
