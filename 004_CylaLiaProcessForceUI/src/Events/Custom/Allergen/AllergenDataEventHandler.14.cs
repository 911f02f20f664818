/*
 * Validation and reload logic for the allergen form's add, update, delete and load events. Before
 * an add, update or delete, each handler builds a fresh Allergen object from the factory and fills
 * it from the form. It then asks that object to validate, and on failure shows its error and calls
 * SetBubbleEvent(false) to cancel the action. An update is split across two calls: the
 * before-handler stores the form and the filled object in fields, and the after-handler writes
 * that same object back into the form. After a load, the form is round-tripped through a new
 * object and returned to OK mode.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using PostSharp.Patterns.Diagnostics;
using System;
using SAPbouiCOM;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Allergen
{
    /// <summary>
    /// Same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_Allergen")]
    class AllergenDataEventHandler : ApplicationDataEvent
    {
        public AllergenDataEventHandler() { }
        /// <summary>
        /// LoadToFormBeforeAdd both checks the object and may write values back into the form; a
        /// false result cancels the add and shows the object's ErrorDescription.
        /// </summary>
        [LogEvent]
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while the object reads and writes many items;
                // the finally block unfreezes it on every path, including exceptions.
                form.Freeze(true);

                API.Documents.Ingredients.IAllergen Udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as API.Documents.Ingredients.IAllergen;
                (Udo as UIUDOBean).LoadFromForm(form);
                if (!(Udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", Udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // An exception also cancels the add, so a failed check can never let the record
                // through.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Nothing runs after an add; unlike the update path, the add path keeps no object for a
        /// later reload.
        /// </summary>
        [LogEvent]
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Form and object go into fields rather than locals because OnFormDataUpdateAfter reuses
        /// them on this same handler instance.
        /// </summary>
        [LogEvent]
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as API.Documents.Ingredients.IAllergen;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }            
        }
        /// <summary>
        /// Shared between the update-before and update-after handlers and replaced on every update,
        /// so the after-handler always works with the object from the most recent update-before
        /// call.
        /// </summary>
        private CylaLia.ProcessForce.API.Documents.Ingredients.IAllergen tempUdo;
        private SAPbouiCOM.Form tempForm;

        /// <summary>
        /// Each step has its own try block, so a failure in one still lets the following steps run.
        /// </summary>
        [LogEvent]
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adding a user data source whose UID already exists throws, so the empty
                    // catch makes this an add-once step: the first update creates "Load" and later
                    // updates reuse it.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception) { }
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    // The form is also unfrozen on this error path, so it cannot stay frozen when
                    // LoadToForm fails.
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                try
                {
                    // Runs after the reload attempt, whether it succeeded or failed; a failure to
                    // set the value is ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception) { }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// CanDelete alone decides whether the delete goes ahead; false, or any exception, cancels
        /// it with the delete error message.
        /// </summary>
        [LogEvent]
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                API.Documents.Ingredients.IAllergen Udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as API.Documents.Ingredients.IAllergen;
                (Udo as UIUDOBean).LoadFromForm(form);
                if (!Udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", Udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [LogEvent]
        public override void OnFormDataDeleteAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        [LogEvent]
        public override void OnFormDataLoadBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// After a record is loaded, its values go form to object to form, so the object can fill
        /// in or adjust fields from what was read.
        /// </summary>
        [LogEvent]
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                API.Documents.Ingredients.IAllergen Udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as API.Documents.Ingredients.IAllergen;
                (Udo as UIUDOBean).LoadFromForm(form);
                (Udo as UIUDOBean).LoadToForm(form);
                // OK mode keeps the freshly loaded record from showing as changed after its values
                // are written back; view mode is left as is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [LogEvent]
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Ordinal, case-sensitive match, so any other form type is not handled here.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Allergen";
        }
    }
}
