/*
 * Guards and refreshes the DORBEFEN_Nutrient form's data events through an INutrient UDO that the
 * factory creates and fills from the form. Add, update and delete are vetoed when the UDO's checks
 * fail or throw, and the error is shown on the status bar. Update spans two events: the Before
 * handler stores the form and UDO in the shared fields tempForm and tempUdo, and the After handler
 * reuses them, so it depends on the Before handler having run first on this instance.
 */
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Nutrient
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Documents.Ingredients;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_Nutrient")]
    internal partial class NutrientDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Data event handler bound to the DORBEFEN_Nutrient form; each Before handler cancels the
        /// action by calling SetBubbleEvent(false).
        /// </summary>
        public NutrientDataEventHandler() : base() { }
        /// <summary>
        /// Fills a new Nutrient UDO from the form and lets LoadToFormBeforeAdd decide if the add
        /// may go on; a false result cancels it with the UDO's ErrorDescription. The form is frozen
        /// meanwhile and unfrozen in finally on every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                INutrient udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Nutrient) as INutrient;

                ((udo as API.Core.UIUDOBean)).LoadFromForm(form);
                if (!((udo as API.Core.UIUDOBean)).LoadToFormBeforeAdd(form))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and UDO go into fields rather than locals so OnFormDataUpdateAfter can
                // write this same UDO back once the save is done.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Nutrient) as INutrient);
                ((tempUdo as API.Core.UIUDOBean)).LoadFromForm(tempForm);
                if (!((tempUdo as API.Core.UIUDOBean)).LoadToFormBeforeUpdate(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Runs after the update is saved and works on the tempForm and tempUdo stored by
        /// OnFormDataUpdateBefore.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any exception from adding the "Load" user data source is swallowed, so it cannot
                // stop the reload below.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }
            // Freeze(false) is called on both the success and the error path, so the form is
            // unfrozen either way.
            try
            {
                ((tempUdo as API.Core.UIUDOBean)).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // "Load" is set to "1" only after the reload attempt, and a failure to set it is
                // ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception) { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                INutrient udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Nutrient) as INutrient;
                ((udo as API.Core.UIUDOBean)).LoadFromForm(form);
                // CanDelete decides if the record may be removed; false cancels the delete and
                // shows the UDO's ErrorDescription.
                if (!udo.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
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
                form.Freeze(true);
                // Reads the loaded record into a new UDO and writes it back with LoadToForm;
                // errors are reported, but nothing is cancelled here.
                INutrient udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Nutrient) as INutrient;
                ((udo as API.Core.UIUDOBean)).LoadFromForm(form);
                ((udo as API.Core.UIUDOBean)).LoadToForm(form);
                // Any mode other than view is set to OK after the write-back, so the freshly
                // loaded record shows as unchanged; view mode is left as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose FormTypeEx is exactly DORBEFEN_Nutrient are handled; all others
            // return false.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_Nutrient");
        }
    }
}
