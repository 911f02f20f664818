/*
 * Validates and refreshes ingredient template forms around SAP Business One data events. Each
 * handler builds an ingredient template document through the factory and fills it from the form.
 * It then either vetoes the event, using SetBubbleEvent(false) with a status-bar error, or writes
 * results back to the form. The add-before handler leaves the form frozen on success so the
 * add-after handler can unfreeze and redraw it. The update-before handler stores the form and
 * document in tempForm and tempUdo, and the update-after handler reuses them, so the two must run
 * as a pair on the same form.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using System;

using SAPbouiCOM;
using SAPForms = CylaLia.Core.UI.Events;

using DataEvents = CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{

    [EnableEvent("DORBEFEN_IgdTmpl")]
    partial class IngredientTemplateDataEventHandler : DataEvents.ApplicationDataEvent
    {
        public IngredientTemplateDataEventHandler()
        {
        }

        /// <summary>
        /// Runs LoadToFormBeforeAdd as a pre-add check, and a false result cancels the add and
        /// shows ErrorDescription. Only the failure paths unfreeze here; on success the freeze
        /// stays on until OnFormDataAddAfter releases it.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    IIngredientTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udt_ProductionIngredientGroup) as IIngredientTemplate;
                    udo.LoadFromForm(tempForm);
                    if(!udo.LoadToFormBeforeAdd(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        this.SetBubbleEvent(false);
                        tempForm.Freeze(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    this.SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                // Rethrows unchanged, keeping the original stack trace.
                throw;
            }
          
        }

        /// <summary>
        /// Releases the freeze kept by OnFormDataAddBefore after a successful add and redraws the
        /// form.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                businessObjectInfo.CurrentForm.Freeze(false);
                businessObjectInfo.CurrentForm.Update();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            
            try
            {
                
                tempForm = businessObjectInfo.CurrentForm;
                // Kept in the tempUdo field rather than a local because OnFormDataUpdateAfter
                // writes this same document back to the form.
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udt_ProductionIngredientGroup) as IIngredientTemplate;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                
                // A false result from the pre-update check cancels the update. Unlike the add
                // path, the form is not frozen here, so nothing needs unfreezing on failure.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
                
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Depends on tempForm and tempUdo having been set by OnFormDataUpdateBefore for the same
        /// form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            
            try
            {
                try
                {
                    // Any exception from adding the Load user data source is ignored, so the value
                    // assignment below runs in its own guarded step either way.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                }
                catch { };
                // The form is unfrozen whether LoadToForm succeeds or throws, and a failure is
                // reported without cancelling anything, since the update has already happened.
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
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
                    // Sets Load to 2 after the reload, and a failure here is ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
                }
                catch 
                {                    
                };
                
            }
            catch (Exception ex)
            {
                throw;
            }
            
        }
        /// <summary>
        /// Asks the document whether the record may be deleted, and a false CanDelete cancels the
        /// delete. The finally block unfreezes on every path, including success.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IIngredientTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udt_ProductionIngredientGroup) as IIngredientTemplate;
                    udo.LoadFromForm(form);

                    if(!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        this.SetBubbleEvent(false);

                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    this.SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IIngredientTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udt_ProductionIngredientGroup) as IIngredientTemplate;
                    udo.LoadFromForm(form);
                    // Round-trips the loaded record through the document: values read from the
                    // form by LoadFromForm are written back by LoadToForm.
                    udo.LoadToForm(form);

                    // Switches to OK mode after the writes, which may have left the form marked as
                    // changed. View mode is kept as it is.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
               
                }
                catch (Exception ex)
                {
                    // Load errors are shown and registered, but the event is not cancelled.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Returns true only when the event's form type is DORBEFEN_IgdTmpl, the same id given to
        /// EnableEvent on this class.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdTmpl";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
