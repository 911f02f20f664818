/*
 * Handles SAP Business One form data events (add, update, delete and load) for forms of type
 * DORBEFEN_IdgCategory. Each handler creates a fresh ingredient category document from the factory
 * and fills it from the form. The document is then asked to validate, check deletion or write
 * values back. A rejected check or an exception shows a status bar message and, in before events,
 * cancels the action with SetBubbleEvent(false). Update is split across two calls: the before
 * handler stores the form and document in the shared tempForm and tempUdo fields, and the after
 * handler reuses them.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
  [EnableEvent("DORBEFEN_IdgCategory")]
  internal partial class IngredientCategoryDateEventHandler : ApplicationDataEvent
  {
    public IngredientCategoryDateEventHandler(){}

    #region OnFormDataAdd events

    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      var form = businessObjectInfo.CurrentForm;
      try
      {
        // Freezing stops redraws while values are copied, and the finally block unfreezes even
        // when an exception is thrown.
        form.Freeze(true);
        IIngredientCategory tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
        ( tempUdo as UIUDOBean ).LoadFromForm(form);

        // A false result means the document rejected the add, and its ErrorDescription holds the
        // reason shown to the user.
        if ( !( tempUdo as UIUDOBean ).LoadToFormBeforeAdd(form) )
        {
          StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
          // Cancelling the bubble stops the add, so the record is not saved.
          SetBubbleEvent(false);
        }

      }
      catch ( Exception ex )
      {
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
        // The exception is logged as well as shown, so failures are recorded beyond the status
        // bar.
        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
        SetBubbleEvent(false);
      }
      finally
      {
        form.Freeze(false);
      }
    }

    /// <summary>
    /// Nothing is done after a successful add.
    /// </summary>
    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
    }

    #endregion

    #region OnFormDataUpdate events

    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {

        // Stored in fields rather than locals because OnFormDataUpdateAfter reloads the same form
        // and document once the update completes.
        tempForm = businessObjectInfo.CurrentForm;
        tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
        ( tempUdo as UIUDOBean ).LoadFromForm(tempForm);
        // A false result blocks the update and shows the document's ErrorDescription.
        if ( !( tempUdo as UIUDOBean ).LoadToFormBeforeUpdate(tempForm) )
        {
          StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);

          SetBubbleEvent(false);
        }
      }
      catch ( Exception ex )
      {
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
        SetBubbleEvent(false);
      }
    }

    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // Any exception from adding the "Load" data source is swallowed, so the reload below still
        // runs.
        tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
      }
      catch ( Exception )
      {

      }

      try
      {
        ( tempUdo as UIUDOBean ).LoadToForm(tempForm);
        // The form is unfrozen on both the success and failure paths of the reload.
        tempForm.Freeze(false);
      }
      catch ( Exception ex )
      {
        tempForm.Freeze(false);
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
      }

      try
      {
        // Set only after LoadToForm has run. A failure here is ignored.
        tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
      }
      catch ( Exception )
      {

      }
    }


    #endregion

    #region OnFormDataDelete events

    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      var form = businessObjectInfo.CurrentForm;
      try
      {
        form.Freeze(true);
        IIngredientCategory tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
        ( tempUdo as UIUDOBean ).LoadFromForm(form);
        // The document decides from its own loaded values whether deletion is allowed. If not, the
        // delete is cancelled with its reason.
        if ( !tempUdo.CanDelete() )
        {

          StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);

          SetBubbleEvent(false);
        }
      }
      catch ( Exception ex )
      {
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
        SetBubbleEvent(false);
      }
      finally
      {
        form.Freeze(false);
      }
    }

    #endregion

    #region OnFormLoad event

    /// <summary>
    /// After a record loads, the document reads the form and writes its values back.
    /// </summary>
    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      var form = businessObjectInfo.CurrentForm;
      try
      {
        form.Freeze(true);
        IIngredientCategory tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
        ( tempUdo as UIUDOBean ).LoadFromForm(form);
        ( tempUdo as UIUDOBean ).LoadToForm(form);

        // Resets the mode to OK, so the freshly loaded record is not treated as edited. A form in
        // view mode keeps its mode.
        if ( form.Mode != BoFormMode.fm_VIEW_MODE )
          form.Mode = BoFormMode.fm_OK_MODE;

      }
      catch ( Exception ex )
      {
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
      }
      finally
      {
        form.Freeze(false);
      }
    }

    #endregion

    #region HandleEvent methods

    /// <summary>
    /// Only events from forms of type DORBEFEN_IdgCategory are handled.
    /// </summary>
    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      // The comparison is exact and case-sensitive, so any other form type is ignored by this
      // handler.
      return ( businessObjectInfo.FormTypeEx == "DORBEFEN_IdgCategory" );
    }

    #endregion
  }
}
