/*
 * Handles item events for "DORBEFEN_Allergen" forms. It skips pending matrix loads using a
 * countdown kept in the form's "Load" user data source. When a watched control changes, it
 * refreshes the form by sending its data through an allergen document bean. On form load, it sizes
 * a resizer from the form XML's default dimensions. The constructor starts with an empty
 * watched-control list and resizing enabled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;



namespace CylaLia.ProcessForce.UI.Events.Custom.Allergen
{
  [EnableEvent("DORBEFEN_Allergen")]
  internal class AllergenEventHandler : ApplicationItemEvent
  {
    public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
    {
      var form = itemEvent.CurrentForm;
      try
      {
        // "Load" counts matrix loads still to be skipped. A positive count cancels this load and
        // stores one less: 2 cancels it and leaves 1. A missing or non-numeric value throws, the
        // catch swallows it, and the load goes ahead.
        var Load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
        if (Load > 0)
        {
          SetBubbleEvent(false);
          form.DataSources.UserDataSources.Item("Load").Value = (Load - 1).ToString();
        }
      }
      catch (Exception)
      {
      }
    }

    public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
    {
      var form = itemEvent.CurrentForm;
      if (itemEvent.ItemChanged && this.validatingControls.Contains(itemEvent.ItemUID))
      {
        // The bean is created with an empty key. Reading the form into it and writing it back
        // pushes the bean's resulting values onto the form.
        var documentBean =
          UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as CylaLia.ProcessForce.API.Documents.Ingredients.IAllergen;
        {
          try
          {
            // Freezing stops repaints during the round trip, and the finally block unfreezes the
            // form even when loading fails.
            form.Freeze(true);
            (documentBean as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
            (documentBean as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
          }
          catch (Exception exc)
          {
            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", exc.Message);
            ExceptionHandler.RegisterError(exc.Message, true, exc);
          }
          finally
          {
            form.Freeze(false);
          }
        }
      }
    }

    public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        int defaultHeight = RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Allergen/DORBEFEN_AllergenForm.xml"), "DORBEFEN_AllergenForm_");
        int defaultWidth = RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Allergen/DORBEFEN_AllergenForm.xml"), "DORBEFEN_AllergenForm_");
        // A zero height or width counts as no usable size, so the handler falls back to 230 by
        // 560, the same as when reading the XML throws.
        if (defaultHeight == 0 || defaultWidth == 0)
        {
          this.resizer = new RectangleResizer(230, 560);
        }
        else
        {
          this.resizer = new RectangleResizer(defaultHeight, defaultWidth);
        }
      }
      catch (Exception)
      {
        this.resizer = new RectangleResizer(230, 560);
      }
      this.isInitResizing = true;
    }

    public override bool HandleEvent(ref PItemEvent itemEvent)
    {
      // Only forms of this exact type reach this handler.
      return itemEvent.FormTypeEx == "DORBEFEN_Allergen";
    }

    public AllergenEventHandler()
    {
      this.isInitResizing = true;
      this.validatingControls = new List<string>();
    }
  }
}
