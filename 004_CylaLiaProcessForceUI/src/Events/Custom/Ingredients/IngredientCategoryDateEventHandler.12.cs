/*
 * Handles SAP Business One form data events for the ingredient category form, validating adds,
 * updates and deletes and refreshing the form after loads and updates. Each handler gets an
 * IIngredientCategory from UdoFactoryClass, fills it from the form with LoadFromForm, and then
 * either validates it or writes it back with LoadToForm. A failed check or an exception shows a
 * status bar error and, in the before handlers, calls SetBubbleEvent(false) to stop the operation.
 * The update handlers share tempForm and tempUdo, so OnFormDataUpdateBefore must run before
 * OnFormDataUpdateAfter.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.EventArgs;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
  [EnableEvent("DORBEFEN_IdgCategory")]
  partial class IngredientCategoryDateEventHandler : ApplicationDataEvent
  {
    /// <summary>
    /// Cancels the add if LoadToFormBeforeAdd returns false or anything in the check throws, and
    /// shows the reason on the status bar.
    /// </summary>
    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        Form tempForm = businessObjectInfo.CurrentForm;
        try
        {
          // The form stays frozen while the object reads it, and the finally block unfreezes it
          // even when the check throws.
          tempForm.Freeze(true);
          IIngredientCategory tempUdo = (IIngredientCategory)UdoFactoryClass.CreateDocument("", ObjectTypes.cIngredientCategory);
          ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
          if (!((UIUDOBean)tempUdo).LoadToFormBeforeAdd(tempForm))
          {
            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
            // Returning false from the bubble stops SAP from adding the record.
            SetBubbleEvent(false);
          }
        }
        catch (System.Exception ex)
        {
          StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
          CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
          SetBubbleEvent(false);
        }
        finally
        {
          tempForm.Freeze(false);
        }
      }
      catch (System.Exception ex)
      {
        // Rethrows unchanged, so any error from outside the inner handling goes on to the caller.
        throw;
      }
    }

    /// <summary>
    /// Does nothing after an add, because the try block is empty.
    /// </summary>
    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
      }
      catch (System.Exception ex)
      {
        throw;
      }
    }
    /// <summary>
    /// Stores the form and the object it builds in tempForm and tempUdo so that
    /// OnFormDataUpdateAfter can reuse them. Unlike the add and delete checks, this handler does
    /// not freeze the form.
    /// </summary>
    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        try
        {
          tempForm = businessObjectInfo.CurrentForm;
          tempUdo = (IIngredientCategory)UdoFactoryClass.CreateDocument("", ObjectTypes.cIngredientCategory);
          ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
          // A false result from LoadToFormBeforeUpdate cancels the update, and
          // tempUdo.ErrorDescription gives the message to show.
          if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
          {
            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
            SetBubbleEvent(false);
          }
        }
        catch (System.Exception ex)
        {
          StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
          CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
          SetBubbleEvent(false);
        }
      }
      catch (System.Exception ex)
      {
        throw;
      }
    }

    /// <summary>
    /// Writes the state of tempUdo, kept from OnFormDataUpdateBefore, back to the form after the
    /// update is saved.
    /// </summary>
    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        try
        {
          // Any exception from adding the "Load" user data source is swallowed, so LoadToForm
          // still runs.
          tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
        }
        catch (System.Exception)
        {
        }

        try
        {
          ((UIUDOBean)tempUdo).LoadToForm(tempForm);
          // The form is unfrozen on both the success path and the error path.
          tempForm.Freeze(false);
        }
        catch (System.Exception ex)
        {
          tempForm.Freeze(false);
          StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
          CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
        }
        try
        {
          // Sets "Load" to "1" only after LoadToForm has run, and any failure here is ignored.
          tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }
        catch (System.Exception)
        {
        }
      }
      catch (System.Exception ex)
      {
        throw;
      }
    }

    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        Form tempForm = businessObjectInfo.CurrentForm;
        try
        {
          tempForm.Freeze(true);
          IIngredientCategory tempUdo = (IIngredientCategory)UdoFactoryClass.CreateDocument("", ObjectTypes.cIngredientCategory);
          ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
          // CanDelete decides whether the delete may go ahead, and a false result cancels it with
          // the object's error description.
          if (!tempUdo.CanDelete())
          {
            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
            SetBubbleEvent(false);
          }
        }
        catch (System.Exception ex)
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
      catch (System.Exception ex)
      {
        throw;
      }
    }

    /// <summary>
    /// Reads the loaded record into a new object and writes it back to the form to refresh what is
    /// shown.
    /// </summary>
    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        Form tempForm = businessObjectInfo.CurrentForm;
        try
        {
          tempForm.Freeze(true);
          IIngredientCategory tempUdo = (IIngredientCategory)UdoFactoryClass.CreateDocument("", ObjectTypes.cIngredientCategory);
          ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
          ((UIUDOBean)tempUdo).LoadToForm(tempForm);
          // Sets the form to OK mode after LoadToForm writes its values, but leaves a form in view
          // mode as it is.
          if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
            tempForm.Mode = BoFormMode.fm_OK_MODE;

        }
        catch (System.Exception ex)
        {
          StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
          CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
        }
        finally
        {
          tempForm.Freeze(false);
        }
      }
      catch (System.Exception ex)
      {
        throw;
      }
    }
    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      // The events in this class are handled only for forms whose FormTypeEx is
      // "DORBEFEN_IdgCategory", the same ID used in the EnableEvent attribute.
      var result = businessObjectInfo.FormTypeEx == "DORBEFEN_IdgCategory";
      return result;
    }
  }

}
