/*
 * Allergen form data events are checked and refreshed by rebuilding an IAllergen document from the
 * form through the UDO factory, running its checks before add, update and delete, and writing it
 * back to the form after update and load. Before-handlers show a status bar message and cancel the
 * SAP Business One action with SetBubbleEvent(false) when a check fails or throws. Update is split
 * over two calls: the before-handler stores the form and document in tempForm and tempUdo, and the
 * after-handler reuses them, so it relies on the before-handler having run first for the same
 * form.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;
using System;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Allergen
{
    [EnableEvent("DORBEFEN_Allergen")]
    internal partial class AllergenDataEventHandler : ApplicationDataEvent
    {
        public AllergenDataEventHandler()
        {

        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while the document reads and writes many
                // fields; the finally block unfreezes it on every path, including the early
                // return.
                form.Freeze(true);
                IAllergen allergenDocument = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PF_Allergen) as IAllergen;
                (allergenDocument as API.Core.UIUDOBean).LoadFromForm(form);

                // LoadToFormBeforeAdd returns false when the document rejects the add; its
                // ErrorDescription then carries the reason shown to the user.
                if (!(allergenDocument as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", allergenDocument.ErrorDescription);
                    // Cancelling the bubble event stops the add, so nothing is saved.
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // Any exception also cancels the add, so a failure during the check never lets the
                // record through.
                SetBubbleEvent(false);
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
                // Kept in fields because OnFormDataUpdateAfter builds no document of its own and
                // reloads this one.
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PF_Allergen) as IAllergen;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    // The stored document stays in tempUdo even when the update is cancelled here.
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any failure of Add is swallowed, so a form that already has a "Load" source
                // still goes on to the reload step.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            { }

            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                // Unfreezing is repeated in the catch branch because this block has no finally.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            try
            {
                // Set to "1" only after LoadToForm has been attempted; a failure here is ignored
                // like the Add above.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IAllergen allergenDocument = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PF_Allergen) as IAllergen;
                (allergenDocument as API.Core.UIUDOBean).LoadFromForm(form);

                // CanDelete decides whether the allergen may be removed; a false result cancels
                // the delete and shows the document's reason.
                if (!allergenDocument.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", allergenDocument.ErrorDescription);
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

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IAllergen allergenDocument = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PF_Allergen) as IAllergen;
                (allergenDocument as API.Core.UIUDOBean).LoadFromForm(form);
                (allergenDocument as API.Core.UIUDOBean).LoadToForm(form);

                // Any mode other than view is set to OK, so the values just written by LoadToForm
                // leave the form in OK mode rather than update mode; view mode is kept as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // Load errors are only reported; the event is not cancelled, so the form still
                // shows the loaded record.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_Allergen form type reach this handler.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Allergen";
        }
    }
}
