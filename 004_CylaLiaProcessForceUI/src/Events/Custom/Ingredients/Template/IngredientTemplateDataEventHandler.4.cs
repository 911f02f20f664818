/*
 * Checks and loads ingredient-template data when the form of type "DORBEFEN_IgdTmpl" is added,
 * updated, deleted or loaded, and cancels the action when a check fails. Each handler builds an
 * ingredient-template document from the factory, fills it from the form, and validates it or
 * writes it back. Add-before freezes the form and leaves it frozen on success, so add-after
 * unfreezes it. Update-before stores the form and document in tempForm and tempUdo, which
 * update-after reuses to reload the form, so the two must run in that order.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    [EnableEvent("DORBEFEN_IgdTmpl")]
    internal partial class IngredientTemplateDataEventHandler: ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Stays frozen past this method when validation passes; only the failure paths
                // here and OnFormDataAddAfter unfreeze it.
                tempForm.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty,ObjectTypes.IngredientTemplate) as API.Documents.Ingredients.IIngredientTemplate;
                (udo as UIUDOBean).LoadFromForm(tempForm);
                // A false result means the document rejected the add; its ErrorDescription is
                // shown and bubbling is turned off to cancel the add.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { udo.ErrorDescription });
                    this.SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }
            }
            catch (System.Exception e)
            {
                // Any exception also cancels the add and unfreezes the form, so a failed add never
                // leaves the form frozen.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { e.Message });
                ExceptionHandler.RegisterError(e.Message, true, e);
                this.SetBubbleEvent(false);
                tempForm.Freeze(false);
            }



        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            businessObjectInfo.CurrentForm.Freeze(false);
            businessObjectInfo.CurrentForm.Update();
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                // Kept in a field, not a local, because OnFormDataUpdateAfter writes this same
                // document back to tempForm.
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientTemplate) as API.Documents.Ingredients.IIngredientTemplate;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { tempUdo.ErrorDescription });
                    this.SetBubbleEvent(false);
                }
            }
            catch(System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { e.Message });
                ExceptionHandler.RegisterError(e.Message, true, e);
                this.SetBubbleEvent(false);
            }

        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adds the "Load" user data source, sized 5, before reloading; the empty catch
                // lets the handler go on if the add fails.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
            }
            catch
            {

            }
            
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Unfreezes on both the success and exception paths of the reload.
                tempForm.Freeze(false);
            }
            catch (System.Exception e)
            {

                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { e.Message });
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            try
            {
                // Marks the reload as done by setting "Load" to "2"; failures here are ignored
                // too.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
            }
            catch
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientTemplate) as API.Documents.Ingredients.IIngredientTemplate;
                (udo as UIUDOBean).LoadFromForm(form);
                // The document decides whether deletion is allowed; when it is not, bubbling is
                // turned off to cancel the delete.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { udo.ErrorDescription });
                    this.SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { e.Message });
                ExceptionHandler.RegisterError(e.Message, true, e);
                this.SetBubbleEvent(false);
            }
            finally
            {
                // Runs on every path, so the form is unfrozen even after an exception.
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientTemplate) as API.Documents.Ingredients.IIngredientTemplate;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                // Sets OK mode after the write-back so the loaded record does not count as
                // changed; view mode is left as it is.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { e.Message });
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_IgdTmpl" reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdTmpl";
        }
    }
}
