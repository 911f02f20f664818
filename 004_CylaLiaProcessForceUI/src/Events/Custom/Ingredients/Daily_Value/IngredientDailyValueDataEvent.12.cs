/*
 * Handles data events of the ingredient daily-value form. Before add, update and delete, it builds
 * a new master-data object from the form's current contents and checks it. If the check fails or
 * throws, it cancels the event by switching bubbling off and shows a translated error on the
 * status bar. After a load, it fills the form from that object again. Update-before stores the
 * form and object in tempForm and tempUdo and update-after reads them back, so the two must run in
 * that order on the same form.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Core.Factory;

using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    [EnableEvent(Ingredient.Constants.MasterData.DailyValue.DailyValueFormUid)]
    class IngredientDailyValueDataEvent : ApplicationDataEvent
    {
        #region Ingredients
        public IngredientDailyValueDataEvent()
        {
        }

      /// <summary>
      /// Freezes the form while the object is read from it and checked. The finally block unfreezes
      /// it on every path, including exceptions. When LoadToFormBeforeAdd returns false, the
      /// object's ErrorDescription is shown and SetBubbleEvent(false) stops the add from going
      /// through.
      /// </summary>
      public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
      {
         SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
         try
         {
            form.Freeze(true);
            IIngredientDailyValueMasterData ingredientDailyValueMasterData =
               UdoFactoryClass.CreateDocument("", ObjectTypes.Ingredient_DailyValue) as IIngredientDailyValueMasterData;
            (ingredientDailyValueMasterData as UIUDOBean).LoadFromForm(form);
            if (!(ingredientDailyValueMasterData as UIUDOBean).LoadToFormBeforeAdd(form))
            {
               StatusBarTools.DisplayErrorMessage(CylaLia.Core.Language.Translate(LanguageConstant.FormAddError, "DORBEFEN_ProcessForceForm_AddError"),
                   new object[] { ingredientDailyValueMasterData.ErrorDescription });
               SetBubbleEvent(false);
            }
         }
         catch (System.Exception ex)
         {
            StatusBarTools.DisplayErrorMessage(CylaLia.Core.Language.Translate(LanguageConstant.FormAddError, "DORBEFEN_ProcessForceForm_AddError"), new object[] { ex.Message });
            CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            SetBubbleEvent(false);
         }
         finally
         {
            form.Freeze(false);
         }
      }

      /// <summary>
      /// After an add, the only work left is to unfreeze the form.
      /// </summary>
      public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
      {
         businessObjectInfo.CurrentForm.Freeze(false);
      }

      /// <summary>
      /// Unlike add and delete, this does not freeze the form. The form and the loaded object are
      /// kept in tempForm and tempUdo rather than in locals, because OnFormDataUpdateAfter reuses
      /// them once the update completes.
      /// </summary>
      public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
      {
         try
         {
            tempForm = businessObjectInfo.CurrentForm;
            tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Ingredient_DailyValue) as IIngredientDailyValueMasterData;
            (tempUdo as UIUDOBean).LoadFromForm(tempForm);
            // A false result from LoadToFormBeforeUpdate cancels the update. The message then
            // carries the object's own ErrorDescription instead of an exception text.
            if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
            {
               StatusBarTools.DisplayErrorMessage(CylaLia.Core.Language.Translate(LanguageConstant.FormUpdateError, "DORBEFEN_ProcessForceForm_UpdateError"),
                   new object[] { tempUdo.ErrorDescription });
               SetBubbleEvent(false);
            }
         }
         catch (System.Exception ex)
         {
            StatusBarTools.DisplayErrorMessage(CylaLia.Core.Language.Translate(LanguageConstant.FormUpdateError, "DORBEFEN_ProcessForceForm_UpdateError"), new object[] { ex.Message });
            CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            SetBubbleEvent(false);
         }
      }

      /// <summary>
      /// Works only on tempForm and tempUdo from the last update-before, not on businessObjectInfo.
      /// Each step has its own try so that one failure does not skip the later steps.
      /// </summary>
      public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
      {
         try
         {
            try
            {
               // Adding the "Load" data source throws once it already exists, for example on a
               // second update of the same form. The empty catch lets that pass.
               tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception) { }
            // Copies the object back into the form. The form is unfrozen in both the success and
            // failure branches, so a failed reload still leaves it usable.
            try
            {
               (tempUdo as UIUDOBean).LoadToForm(tempForm);
               tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
               tempForm.Freeze(false);
               StatusBarTools.DisplayErrorMessage(CylaLia.Core.Language.Translate(LanguageConstant.FormUpdateError, "DORBEFEN_ProcessForceForm_UpdateError"), new object[] { ex.Message });
               CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
               // The "Load" flag is set to "1" only after the reload attempt. Its own empty catch
               // keeps a failure here from reaching the outer error message.
               tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (System.Exception) { }
         }
         catch (System.Exception ex)
         {
            StatusBarTools.DisplayErrorMessage(CylaLia.Core.Language.Translate(LanguageConstant.FormUpdateError, "DORBEFEN_ProcessForceForm_UpdateError"), new object[] { ex.Message });
            CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
         }
      }

      /// <summary>
      /// The check before delete is CanDelete on the object read from the form, rather than a
      /// form-level LoadToForm check. A false result shows ErrorDescription and cancels the delete.
      /// </summary>
      public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                IIngredientDailyValueMasterData udoDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Ingredient_DailyValue) as IIngredientDailyValueMasterData;
                (udoDocument as UIUDOBean).LoadFromForm(oForm);
                if (!udoDocument.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage(CylaLia.Core.Language.Translate(LanguageConstant.FormDeleteError, "DORBEFEN_ProcessForceForm_DeleteError"),
                        new object[] { udoDocument.ErrorDescription });
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(CylaLia.Core.Language.Translate(LanguageConstant.FormDeleteError, "DORBEFEN_ProcessForceForm_DeleteError"), new object[] { ex.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// Reads the loaded record from the form into an object and writes it straight back, so the
        /// object's LoadToForm logic runs on every loaded record.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                IIngredientDailyValueMasterData udoDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Ingredient_DailyValue) as IIngredientDailyValueMasterData;
                (udoDocument as UIUDOBean).LoadFromForm(oForm);
                (udoDocument as UIUDOBean).LoadToForm(oForm);
                // Any mode other than view mode is reset to OK mode after the reload, while view
                // mode stays unchanged.
                if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                    oForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(CylaLia.Core.Language.Translate(LanguageConstant.FormLoadError, "DORBEFEN_ProcessForceForm_LoadError"), new object[] { ex.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// Returns true only when the event's FormTypeEx equals the daily-value form ID. Events
        /// from every other form type are not handled by this class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return (businessObjectInfo.FormTypeEx == UDO.Ingredient.DailyValue.FormID);
        }
        #endregion
    }
}
