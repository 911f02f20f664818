/*
 * Handles the add, update, delete and load data events of the form type that HandleEvent accepts.
 * Each handler creates an ingredient template through the factory, fills it from the form, and
 * then runs a check or writes the data back to the form. If a check returns false or an exception
 * is thrown, the handler shows a status bar message and calls SetBubbleEvent(false) to cancel the
 * action. The update handlers share the tempForm and tempUdo fields, so OnFormDataUpdateBefore
 * must run before OnFormDataUpdateAfter for the same form.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using SAPbobsCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI;





namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    using CylaLia.ProcessForce.API;
    using CylaLia.ProcessForce.API.Documents.Ingredients;
    using CylaLia.ProcessForce.UI;
    using PostSharp.Patterns.Diagnostics;

    [PostSharp.Patterns.Diagnostics.Log]
    [EnableEvent("DORBEFEN_IgdTmpl")]
    partial class IngredientTemplateDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// When the check passes, the form stays frozen after this method returns;
        /// OnFormDataAddAfter thaws it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                IIngredientTemplate template = (Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ProcessForce_Ingredient_Template) as IIngredientTemplate);
                ((UIUDOBean)template).LoadFromForm(tempForm);

                // A false result cancels the add and shows the template's ErrorDescription. The
                // form is thawed here because it was frozen above and the add does not go ahead.
                if (!((UIUDOBean)template).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError",
                        ((IUDOBean)template).ErrorDescription);
                    SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }

            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);

                // The form is thawed here on an exception, as it is on a failed check above.
                tempForm.Freeze(false);

            }
        }
        /// <summary>
        /// Thaws the form that OnFormDataAddBefore left frozen, then redraws it.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            businessObjectInfo.CurrentForm.Freeze(false);
            businessObjectInfo.CurrentForm.Update();
        }
        /// <summary>
        /// Stores the form and the template in fields so that OnFormDataUpdateAfter writes back the
        /// same object. Unlike the add path, this handler does not freeze the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ProcessForce_Ingredient_Template) as IIngredientTemplate);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);

                // A false result cancels the update and shows the template's ErrorDescription.
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                        ((IUDOBean)tempUdo).ErrorDescription);
                    SetBubbleEvent(false);

                }



            }



            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        
        /// <summary>
        /// Relies on tempForm and tempUdo as they were set by the preceding OnFormDataUpdateBefore.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {


            
            try
            {
                // Adds the "Load" user data source. The empty catch ignores any failure, for
                // example when a later update on the same form adds it again, so the reload below
                // still runs.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
            }
            catch (Exception)
            {
            }
            // Writes the template data back to the form. Both the success path and the catch thaw
            // the form, and an error here is reported but does not cancel the event.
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
                // Sets "Load" to "2" once the reload has been tried. Any failure is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "2";

            }
            catch (Exception)
            {
            }

            
        }
        /// <summary>
        /// This local tempForm hides the field, so deleting does not change the state that the
        /// update handlers share.
        /// </summary>
        public override void  OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IIngredientTemplate templ =
                    (Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ProcessForce_Ingredient_Template) as IIngredientTemplate);
                ((UIUDOBean)templ).LoadFromForm(tempForm);

                // If CanDelete returns false, the delete is cancelled. The finally block thaws the
                // form on every path.
                if (!((IUDOBean)templ).CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError",
                                                            ((IUDOBean)templ).ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);

            }
        }
        
        /// <summary>
        /// Fills the template from the freshly loaded form and writes it straight back, so whatever
        /// LoadToForm sets up is shown for the loaded record. The local tempUdo hides the field.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IIngredientTemplate tempUdo = (Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ProcessForce_Ingredient_Template) as IIngredientTemplate);
                ((UIUDOBean)tempUdo).LoadFromForm(form);
                ((UIUDOBean)tempUdo).LoadToForm(form);
                // Switches the form to OK mode after loading so the record does not appear as
                // edited. View mode is left as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }

            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }

        }

        /// <summary>
        /// Only events from forms whose FormTypeEx matches this id are passed to the handlers
        /// above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdTmpl";
        }
        }
}
