/*
 * Validates and refreshes allergen form data through an allergen document from the factory. Before
 * add, update and delete, a document is filled from the form and asked whether the action may
 * proceed; a refusal or any exception shows a status bar error and calls SetBubbleEvent(false).
 * After a load, a new document is filled from the form and written back. Update is split across
 * two calls: the before handler stores the form and document in tempForm and tempUdo, and the
 * after handler reuses them, so it relies on the before handler having run for the same update.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;

namespace CylaLia.ProcessForce.UI.Events.Custom.Allergen
{
    [EnableEvent("DORBEFEN_Allergen")]
    partial class AllergenDataEventHandler : ApplicationDataEvent
    {
        public AllergenDataEventHandler() { }

        [LogInvocation]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is read before the try block so that the finally block can unfreeze it even
            // when creating the document throws.
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while the document reads it; the finally block
                // always unfreezes it, on success or error.
                form.Freeze(true);

                var bean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
                bean.LoadFromForm(form);

                // A false result means the document refused the add, so its ErrorDescription is
                // shown and the event is not bubbled on.
                if (!bean.LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", bean.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exception.Message);
                // Exceptions are both shown to the user and registered, and the add is blocked
                // just as for a refusal.
                ExceptionHandler.RegisterError(exception.Message, true, exception);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [LogInvocation]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [LogInvocation]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in fields because OnFormDataUpdateAfter writes this same document back to
                // this same form instead of rebuilding it.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;

                tempUdo.LoadFromForm(tempForm);
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
                SetBubbleEvent(false);
            }
        }

        [LogInvocation]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The empty catch ignores any failure here, such as the Load source already
                // existing from an earlier update, so the reload below still runs.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch { }
            try
            {
                // There is no finally here, so Freeze(false) is called on both the success path
                // and the error path.
                tempUdo.LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception exception)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            try
            {
                // Load is set to "1" only after LoadToForm has run; any failure here is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch { }
        }

        [LogInvocation]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                var bean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
                bean.LoadFromForm(form);

                // The document decides through CanDelete; on false its ErrorDescription is shown
                // and the delete is not bubbled on.
                if (!bean.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", bean.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [LogInvocation]
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [LogInvocation]
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [LogInvocation]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                // A new document is filled from the loaded form and written straight back to it,
                // so whatever LoadToForm sets is applied after each load.
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
                udo.LoadFromForm(form);
                udo.LoadToForm(form);

                // Forms not in view mode are put into OK mode after the write back; a form in view
                // mode keeps its mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [LogInvocation]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // C# string equality is ordinal and case-sensitive, so only forms whose FormTypeEx is
            // exactly "DORBEFEN_Allergen" are handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Allergen";
        }
    }
}
