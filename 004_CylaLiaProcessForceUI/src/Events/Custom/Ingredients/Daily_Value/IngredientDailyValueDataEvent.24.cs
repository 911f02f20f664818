/*
 * Handles SAP Business One data events for one form type by passing the form's data through a
 * master-data object from the UDO factory. Each handler fills that object with LoadFromForm, then
 * asks it to validate or rewrite the form. A failed check shows ErrorDescription on the status bar
 * and sets bubble event false to stop the operation. Update is split in two:
 * OnFormDataUpdateBefore stores the form and object in tempForm and tempUdo, and
 * OnFormDataUpdateAfter reuses them, so it relies on the before handler having run first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Globals;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    [CustomLogging]
    [EnableEvent("DORBEFEN_IdgDV")]
    internal partial class IngredientDailyValueDataEvent : ApplicationDataEvent
    {
        #region Constructors

        public IngredientDailyValueDataEvent()
        {
        }

        #endregion Constructors

        #region Event handling

        /// <summary>
        /// Validates a new record before it is added; a false result from LoadToFormBeforeAdd or
        /// any exception in the inner try cancels the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form repainting while the bean reads and writes it; the
                    // finally block unfreezes it on every path through the inner try.
                    form.Freeze(true);
                    
                    var udoBean = (IIngredientDailyValueMasterData)Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValueValidationMasterData);

                    (udoBean as UIUDOBean).LoadFromForm(form);

                    // LoadToFormBeforeAdd may write back to the form; false means the record
                    // failed its checks and ErrorDescription holds the reason.
                    if (!(udoBean as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError",
                            udoBean.ErrorDescription);
                        // Setting bubble event false cancels the add, so the record is not
                        // written.
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception ex)
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                // Only errors outside the inner try reach here, such as reading CurrentForm or the
                // Freeze call in finally; they are logged and rethrown instead of cancelling the
                // add.
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unfreezes the form once the add has completed; a failure is logged and rethrown.
                businessObjectInfo.CurrentForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                // Kept in tempForm and tempUdo because OnFormDataUpdateAfter works on this same
                // form and bean; a later update before event replaces them.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (IIngredientDailyValueMasterData)Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValueValidationMasterData);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                
                // A false result cancels the update and shows the bean's ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                        tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception also cancels the update, after the message is shown and logged.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
         
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adds a short number user data source named Load with length 1; exceptions from
                // Add are swallowed, so the reload below runs either way.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception)
            {
            }
            // Writes the bean's values back into the saved form; the catch also unfreezes, so the
            // form is not left frozen when LoadToForm throws.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);

            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // Load is set to "1" only after LoadToForm has run or failed; if the source does
                // not exist the error is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// A false CanDelete result or any exception cancels the delete, with the reason shown on
        /// the status bar.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udoBean = (IIngredientDailyValueMasterData)Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValueValidationMasterData);

                    (udoBean as UIUDOBean).LoadFromForm(form);

                    if (!udoBean.CanDelete())
                    {
                        Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError",
                            udoBean.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception ex)
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                throw;
            }
        }

         /// <summary>
         /// Rebuilds the form from the loaded record by reading it into a bean and writing it
         /// straight back.
         /// </summary>
         public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
         {
             try
             {
                 var form = businessObjectInfo.CurrentForm;
                 try
                 {
                     form.Freeze(true);
                     var udoBean = (IIngredientDailyValueMasterData)Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValueValidationMasterData);
                     (udoBean as UIUDOBean).LoadFromForm(form);
                     (udoBean as UIUDOBean).LoadToForm(form);
                   
                     // After LoadToForm, any mode other than view is set to OK, so the reloaded
                     // form is shown with no pending changes.
                     if(form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                     {
                         form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                     }
                 }
                 catch (System.Exception ex)
                 {
                     // Errors here are shown and logged but the load is not cancelled, since no
                     // bubble event is set.
                     Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", 
                         ex.Message);
                     Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    
                 }
                 finally
                 {
                     form.Freeze(false);
                 }

             }
             catch (System.Exception ex)
             {
                 // Errors outside the inner try are shown, logged and rethrown.
                 Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError",
                     ex.Message);
                 Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                 throw;
             }
         }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx is "DORBEFEN_IdgDV" are handled. This matches the
            // EnableEvent attribute on the class.
            var result = businessObjectInfo.FormTypeEx == "DORBEFEN_IdgDV";
            return result;
        }
        #endregion Event handling
    }
}
