/*
 * Handles events for windows of form type "DORBEFEN_POPIF", which HandleEvent selects by
 * FormTypeEx. A click on "closeBtn" closes the window, and closing it clears the static fields on
 * PickOrderPickedItemsForm. On load, the handler builds a RectangleResizer from default dimensions
 * read from the form's XML file. Later resizes scale the "pitRct" item, but the
 * isFormResizedForInitialization flag makes the first resize after construction or load do
 * nothing.
 */
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderPickedItems
{
  using CylaLia.Core.Connection;
  using CylaLia.Core.UI.Attributes;
  using CylaLia.Core.UI.Events;

  using PostSharp.Patterns.Diagnostics;

  using System;
  using System.Windows.Forms;

  [EnableEvent("DORBEFEN_POPIF")]
  partial class PickOrderPickedItemsEventHandler : ApplicationItemEvent
  {
    public PickOrderPickedItemsEventHandler()
    {
      // Set so that the resize event raised while the window first opens does not rescale
      // anything.
      isFormResizedForInitialization = true;
    }

    #region extremeLog

    [Log]
    #endregion
    public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        if (itemEvent.ItemUID == "closeBtn")
        {
          // The form is looked up by FormUID through the shared application connection, not
          // through itemEvent.CurrentForm.
          ConnectionHolder.Application.Forms.Item(FormUID).Close();
        }

      }
      catch (Exception ex)
      {

        throw;
      }
    }

    #region extremeLog

    [Log]
    #endregion
    public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        if (itemEvent.ItemUID == "pitMtx" && itemEvent.ColUID == "itmCodCol")
        {
          var rowCount = itemEvent.CurrentForm.DataSources.DataTables.Item("ppiData").Rows.Count;
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    #region extremeLog

    [Log]
    #endregion
    public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        // These static fields outlive each form instance, so they are reset here when the window
        // closes.
        PickOrderPickedItemsForm.PickOrderFormUid = string.Empty;
        PickOrderPickedItemsForm.RequiredItemLineNo = 0;

      }
      catch (Exception ex)
      {

        throw;
      }
    }

    #region extremeLog

    [Log]
    #endregion
    public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        try
        {
          int defaultHeight = Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\PickOrderPickedItems\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
          int defaultWidth = Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\PickOrderPickedItems\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
          // A zero height or width counts as missing, so the resizer falls back to 275 high by 740
          // wide.
          if (defaultHeight == 0 || defaultWidth == 0)
          {
            rectangleResizer = new Helpers.RectangleResizer(275, 740);
          }
          else
          {
            rectangleResizer = new Helpers.RectangleResizer(defaultHeight, defaultWidth);
          }
        }
        catch (Exception)
        {

          // If reading either value throws, the same 275 by 740 fallback is used, so
          // rectangleResizer is always assigned.
          rectangleResizer = new Helpers.RectangleResizer(275, 740);
        }

        isFormResizedForInitialization = true;



      }
      catch (Exception ex)
      {

        throw;
      }
    }

    #region extremeLog

    [Log]
    #endregion
    public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        // Only after-action events are handled, and only once the initialization resize has
        // passed.
        if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
        {
          var currentForm = itemEvent.CurrentForm;
          rectangleResizer.Resize(currentForm, new[]
          {
            "pitRct"
          });
        }

        // The flag is cleared on every call, so only the first resize event after load is skipped.
        isFormResizedForInitialization = false;
      }
      catch (Exception ex)
      {

        throw;
      }
    }

    #region extremeLog

    [Log]
    #endregion
    public override bool HandleEvent(ref PItemEvent itemEvent)
    {
      try
      {
        // Only events from windows of type "DORBEFEN_POPIF" are handled here.
        bool returnValue = itemEvent.FormTypeEx == "DORBEFEN_POPIF";
        return returnValue;
      }
      catch (Exception)
      {

        throw;
      }
    }
  }
}
