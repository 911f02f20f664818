/*
 * Runs the add, update, delete and load data events of one form type through a supplier score card
 * document object that the factory creates per event. Each before-event copies the form's values
 * into that object and cancels the event with SetBubbleEvent(false, ...) and a translated message
 * when its check fails or throws. Update spans two calls: OnFormDataUpdateBefore stores the form
 * and object in the shared fields tempForm and tempUdo, and OnFormDataUpdateAfter reuses them, so
 * it depends on the before-call having run first. After add, update and load,
 * ExecuteSummaryAndDetailsQueries refreshes the form.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.Other.SupplierScoreCard;
using SAPbobsCOM;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.SupplierScoreCard
{
  [EnableEvent("DORBEFEN_SupplierSC")]
  partial class SupplierScoreCardDataEventHandler : ApplicationDataEvent
  {
    public SupplierScoreCardDataEventHandler()
    {
    }

    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      var oForm = businessObjectInfo.CurrentForm;
      try
      {
        // Freezing stops redraws while values are read; the finally block unfreezes and releases
        // the form even when an exception is thrown.
        oForm.Freeze(true);

        ISupplierScoreCard templUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("",
          ProcessForce.API.Core.ObjectTypes.DORBEFEN_TSupplierScoreCard);
        ((API.Core.UIUDOBean) templUdo).LoadFromForm(oForm, true);
        // A false result cancels the add and shows the object's ErrorDescription inside the
        // translated add-error message.
        if (!((API.Core.UIUDOBean) templUdo).LoadToFormBeforeAdd(oForm))
        {
          SetBubbleEvent(false,
            Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",
              templUdo.ErrorDescription));
        }
      }
      catch (Exception e)
      {
        // An exception also cancels the add, so data that could not be checked is not saved; the
        // error is also registered with the exception handler.
        SetBubbleEvent(false,
          Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
        Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
      }
      finally
      {
        oForm.Freeze(false);
        Core.DI.Tools.Memory.ReleaseComObject(oForm);
      }
    }

    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      // Reruns the summary and details queries on the form once the add has been processed.
      Custom.SupplierScoreCard.SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(
        businessObjectInfo.CurrentForm);
    }

    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // Kept in fields rather than locals because OnFormDataUpdateAfter writes this same object
        // back to this same form; for that reason the form is neither frozen nor released here.
        tempForm = businessObjectInfo.CurrentForm;
        tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("",
          ProcessForce.API.Core.ObjectTypes.DORBEFEN_TSupplierScoreCard);
        ((API.Core.UIUDOBean) tempUdo).LoadFromForm(tempForm, true);
        if (!((API.Core.UIUDOBean) tempUdo).LoadToFormBeforeUpdate(tempForm))
        {
          SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError",
            tempUdo.ErrorDescription));
        }
      }
      catch (Exception e)
      {
        SetBubbleEvent(false,
          Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
        Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
      }
    }

    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      // Copies the object loaded before the update back onto the form, then reruns the summary and
      // details queries.
      try
      {
        ((API.Core.UIUDOBean) tempUdo).LoadToForm(tempForm);
        Custom.SupplierScoreCard.SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(
          businessObjectInfo.CurrentForm);
      }
      catch (Exception e)
      {
        // Unfreezes the stored form before reporting, so an error does not leave it frozen.
        tempForm.Freeze(false);
        Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
        Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
      }

      var oForm = businessObjectInfo.CurrentForm;
      try
      {
        oForm.Freeze(true);
        // Form mode and the "Load" value change only when the update succeeded; otherwise the form
        // is left as the user had it.
        if (businessObjectInfo.ActionSuccess)
        {
          oForm.Mode = BoFormMode.fm_OK_MODE;

          // Item throws when no "Load" user data source exists, so the catch creates it as a short
          // number of size 5 and then sets the same value.
          try
          {
            oForm.DataSources.UserDataSources.Item("Load").Value = "4";
          }
          catch
          {
            oForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
            oForm.DataSources.UserDataSources.Item("Load").Value = "4";
          }
        }
      }
      finally
      {
        oForm.Freeze(false);
      }
    }

    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      var oForm = businessObjectInfo.CurrentForm;
      try
      {
        oForm.Freeze(true);

        ISupplierScoreCard templUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("",
          ProcessForce.API.Core.ObjectTypes.DORBEFEN_TSupplierScoreCard);
        ((API.Core.UIUDOBean) templUdo).LoadFromForm(oForm, true);
        // When CanDelete returns false, the delete is cancelled with a fixed message that carries
        // no detail from the object.
        if (!templUdo.CanDelete())
        {
          SetBubbleEvent(false,
            Core.Translations.Translation.GetTranslatedMessage(
              "DORBEFEN_SupplierScoreCard_DataCannotBeDeleted"));
        }
      }
      catch (Exception e)
      {
        SetBubbleEvent(false,
          Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
        Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
      }
      finally
      {
        oForm.Freeze(false);
        Core.DI.Tools.Memory.ReleaseComObject(oForm);
      }
    }

    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      var aForm = businessObjectInfo.CurrentForm;

      // Created before the try block, so a failure in the factory is not caught by this handler's
      // catch.
      ISupplierScoreCard od = API.Core.Factory.UdoFactoryClass.CreateDocument("",
        ProcessForce.API.Core.ObjectTypes.DORBEFEN_TSupplierScoreCard);

      try
      {
        aForm.Freeze(true);
        ((API.Core.UIUDOBean) od).LoadFromForm(aForm, true);
        ((API.Core.UIUDOBean) od).LoadToFormAfterLoad(aForm);
        Custom.SupplierScoreCard.SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(aForm);

        // View mode is left as it is; any other mode becomes OK mode, so a freshly loaded record
        // does not show pending changes.
        if (aForm.Mode != BoFormMode.fm_VIEW_MODE)
          aForm.Mode = BoFormMode.fm_OK_MODE;
      }
      catch (Exception e)
      {
        Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
        Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
      }
      finally
      {
        aForm.Freeze(false);
        Core.DI.Tools.Memory.ReleaseComObject(aForm);
      }
    }

    /// <summary>
    /// Only events whose FormTypeEx is "DORBEFEN_OIOP_CODE" reach the handlers in this class.
    /// </summary>
    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      return (businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE");
    }
  }
}
