/*
 * Reacts to item events on the form bound by the EnableEvent key. After a changed, listed control
 * validates, it creates an ingredient category document through the factory, reads the form into
 * it and writes it back, refreshing the form. The other handlers are overridden with empty bodies,
 * so they do nothing here.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
  using CylaLia.Core.UI.Attributes;

  [EnableEvent("DORBEFEN_IdgCategory")]
  internal class IngredientCategoryEventHandler : ApplicationItemEvent
  {
    public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
    {
      //no double click for lines
      //no double click for Matrix
    }

    public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
    {
      Form form = itemEvent.CurrentForm;
      // Only a changed value in a control listed in validatingControls triggers the round trip;
      // any other item validates with no refresh.
      if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
      {
        IIngredientCategory oProdOrder = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ICategory) as IIngredientCategory;

        try
        {
          // Freezing hides redraws during the read and write-back, and the finally block unfreezes
          // the form even when loading throws.
          form.Freeze(true);
          (oProdOrder as UIUDOBean).LoadFromForm(form);
          (oProdOrder as UIUDOBean).LoadToForm(form);
        }
        catch (Exception err)
        {
          // Failures are shown on the status bar and also registered, and are not rethrown.
          StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", err.Message);
          CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(err.Message, true, err);
        }
        finally
        {
          form.Freeze(false);
        }
      }
    }

    public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
    {
    }
  }
}
