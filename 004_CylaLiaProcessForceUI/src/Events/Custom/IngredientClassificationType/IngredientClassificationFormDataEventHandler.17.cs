/*
 * Handles data events for forms of type DORBEFEN_IgdClTp, which hold an ingredient classification
 * type document. Each handler gets a fresh document from UdoFactoryClass and fills it from the
 * form with LoadFromForm, then checks it or writes it back. The before-add, before-update and
 * before-delete handlers cancel the action with SetBubbleEvent(false) when the document refuses it
 * or an exception occurs, and show the reason in the status bar. OnFormDataUpdateBefore sets
 * tempForm and tempUdo, and OnFormDataUpdateAfter reuses them, so the update handlers must run in
 * that order.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Recipes;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.UI.Helpers;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.IngredientClassificationType
{
[EnableEvent("DORBEFEN_IgdClTp")]
  internal partial class IngredientClassificationFormDataEventHandler : ApplicationDataEvent
  {
    public IngredientClassificationFormDataEventHandler() : base()
    {
    }

    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      SAPbouiCOM.Form sapForm = businessObjectInfo.CurrentForm;
      try
      {
        // Freezes the form while the document is read and checked; the finally block unfreezes it
        // on every path, including exceptions.
        sapForm.Freeze(true);
        IIngredientClassificationType udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ngt_IngredientClassificationType) as IIngredientClassificationType;
        udo.LoadFromForm(sapForm);
        // A false result means the document refused the add, so its ErrorDescription is shown and
        // bubbling is switched off to stop the add.
        if (!udo.LoadToFormBeforeAdd(sapForm))
        {
          StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
          SetBubbleEvent(false);
        }
      }
      catch (Exception e)
      {
        // Any exception while creating or checking the document also cancels the add, after the
        // error is shown and registered.
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
        ExceptionHandler.RegisterError(e.Message, true, e);
        SetBubbleEvent(false);
      }
      finally
      {
        sapForm.Freeze(false);
      }




    }

    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
    }

    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {

        // Stored in shared fields, not locals, so that OnFormDataUpdateAfter can write this same
        // document back to this same form.
        tempForm = businessObjectInfo.CurrentForm;
        tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ngt_IngredientClassificationType) as IIngredientClassificationType;
        tempUdo.LoadFromForm(tempForm);
        if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
        {
          StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
          SetBubbleEvent(false);
        }
      }
      catch (Exception e)
      {
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
        ExceptionHandler.RegisterError(e.Message, true, e);
        SetBubbleEvent(false);
      }
    }

    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        try
        {
          // The empty catch lets the handler go on when Add throws, for example because an earlier
          // update on this form already added the Load source.
          tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
        }
        catch (Exception)
        {
        }
        try
        {
          // Writes the document kept by OnFormDataUpdateBefore back to the form; the form is
          // unfrozen whether this succeeds or fails.
          tempUdo.LoadToForm(tempForm);
          tempForm.Freeze(false);
        }
        catch (Exception e)
        {
          tempForm.Freeze(false);
          StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
          ExceptionHandler.RegisterError(e.Message, true, e);
        }
        try
        {
          // Sets the Load data source to 1 after the reload. Any failure here is ignored.
          tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }
        catch (Exception)
        {
        }
      }
      catch (Exception e)
      {
        // Failures that escape the inner blocks are only shown and registered, because the update
        // has already been saved and cannot be cancelled here.
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
        ExceptionHandler.RegisterError(e.Message, true, e);
      }

    }

    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      SAPbouiCOM.Form sapForm = businessObjectInfo.CurrentForm;
      try
      {
        sapForm.Freeze(true);
        IIngredientClassificationType udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ngt_IngredientClassificationType) as IIngredientClassificationType;
        udo.LoadFromForm(sapForm);
        // When CanDelete returns false, the delete is cancelled and the document's
        // ErrorDescription is shown.
        if (!udo.CanDelete())
        {
          StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
          SetBubbleEvent(false);
        }
      }
      catch (Exception e)
      {
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
        ExceptionHandler.RegisterError(e.Message, true, e);
        SetBubbleEvent(false);
      }
      finally
      {
        sapForm.Freeze(false);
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
      SAPbouiCOM.Form sapForm = businessObjectInfo.CurrentForm;
      try
      {
        sapForm.Freeze(true);
        IIngredientClassificationType udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ngt_IngredientClassificationType) as IIngredientClassificationType;
        udo.LoadFromForm(sapForm);
        // Reads the loaded record into a document and writes it straight back, so the document's
        // LoadToForm logic is applied to the freshly loaded record.
        udo.LoadToForm(sapForm);
        // Resets the mode to OK after the form is written to, so the reloaded record shows as
        // unchanged. A form in view mode keeps that mode.
        if (sapForm.Mode != BoFormMode.fm_VIEW_MODE)
          sapForm.Mode = BoFormMode.fm_OK_MODE;
      }
      catch (Exception e)
      {
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
        ExceptionHandler.RegisterError(e.Message, true, e);
      }
      finally
      {
        sapForm.Freeze(false);
      }
    }

    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      // Only forms of type "DORBEFEN_IgdClTp" are handled; all other forms skip these handlers.
      return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClTp";
    }
  }
}
