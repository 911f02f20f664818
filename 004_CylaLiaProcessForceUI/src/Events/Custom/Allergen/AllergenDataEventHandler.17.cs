/*
 * Validates and refreshes Allergen user-defined object forms in SAP Business One around their data
 * events. Each handler builds a fresh IAllergen document from the factory and fills it from the
 * form with LoadFromForm. It then either validates the document (add, update, delete) or writes it
 * back to the form with LoadToForm (load, after update). Update is split across two calls: the
 * before handler stores the form and document in the tempForm and tempUdo fields, and the after
 * handler reuses them, so it relies on the before handler having run first for the same form.
 * Failures are shown on the status bar and registered with ExceptionHandler.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;
using System;
using Cf = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass;

namespace CylaLia.ProcessForce.UI.Events.Custom.Allergen
{
    /// <summary>
    /// Ties this handler to form type DORBEFEN_Allergen; HandleEvent repeats the same check at run
    /// time.
    /// </summary>
    [EnableEvent("DORBEFEN_Allergen")]
    class AllergenDataEventHandler : ApplicationDataEvent
    {
        #region FormDataEvent
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops the form redrawing while the document reads it; the finally block
                // unfreezes it on every path, including the early return.
                oForm.Freeze(true);

                IAllergen udo = Cf.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;

                ((UIUDOBean)udo).LoadFromForm(oForm);
                // LoadToFormBeforeAdd returns false when the document rejects the add; its
                // ErrorDescription is then shown and the bubble flag is set to false so the add
                // does not go ahead.
                if (!((UIUDOBean)udo).LoadToFormBeforeAdd(oForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }

            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                // An exception cancels the add the same way a failed check does.
                SetBubbleEvent(false);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in fields rather than locals because OnFormDataUpdateAfter needs this same
                // form and loaded document once the update has been written.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Cf.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                return;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any error from adding the Load data source, such as it already existing from an
                // earlier update on this form, is discarded so the reload below still runs.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }
            // Pushes the document loaded in OnFormDataUpdateBefore back into the form; the form is
            // unfrozen on both the success and the error path.
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);

                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // Sets Load to 1 once the reload has been attempted; failures here are ignored as
                // well.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);

                IAllergen udo = Cf.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;

                ((UIUDOBean)udo).LoadFromForm(oForm);
                // CanDelete decides whether the record may be removed; a false result shows
                // ErrorDescription and cancels the delete.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }

            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);

                IAllergen udo = Cf.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;

                ((UIUDOBean)udo).LoadFromForm(oForm);

                ((UIUDOBean)udo).LoadToForm(oForm);

                // After a load the form is put in OK mode unless it is in view mode, which is left
                // untouched so a read-only form stays read-only.
                if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    oForm.Mode = BoFormMode.fm_OK_MODE;
                }

            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                // Load errors are reported but, unlike add, update and delete, do not set the
                // bubble flag to false.
                return;
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        #endregion
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms whose FormTypeEx is exactly DORBEFEN_Allergen are handled;
            // the string comparison is case-sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Allergen";
        }
    }
}
