/*
 * Handles item events for the SAP Business One form with type "DORBEFEN_ItemGrpGrp". A counter in
 * the "Load" user data source holds back matrix loads. A validated change is round-tripped through
 * an item group group document. Form resizes are passed to a RectangleResizer built when the form
 * loads. The isFormResizedForInitialization flag, set in the constructor and on form load, skips
 * the first resize that follows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Helpers;
using CylaLia.Core.UDO;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    /// <summary>
    /// Events are handled only for forms whose FormTypeEx is "DORBEFEN_ItemGrpGrp"; HandleEvent
    /// applies the same check.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    class ItemGroupGroupEventHandler : ApplicationItemEvent
    {
      public ItemGroupGroupEventHandler()
      {
        // Starting true makes OnFormResizeAfter skip its first call; that handler then clears the
        // flag.
        isFormResizedForInitialization = true;
        // The constructor leaves this list empty, so OnValidateAfter acts only on item UIDs added
        // to it later.
        ItemsToValidate = new List<string>();
      }
      public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
      {
        try
        {
          Form form = itemEvent.CurrentForm;
          {
            try
            {
              // The "Load" value counts matrix loads to hold back; for example, 2 holds back the
              // next two loads and leaves 0. A missing or non-numeric value lands in the empty
              // catch, and the load goes ahead.
              int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

              if (load > 0)
              {
                // Turning off bubbling for this before-event is how each counted load is held
                // back.
                SetBubbleEvent(false);
                form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
              }
            }

            catch { }
          }
        }
        catch (Exception exc)
        {
          throw;
        }
      }
      public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
      {
        try
        {
          SwitchPanel(ref itemEvent);
        }
        catch (Exception exc)
        {
          throw;
        }
      }

      public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
      {
        try
        {
          // Only a changed value in one of the listed items triggers the reload.
          if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
          {
            Form form = itemEvent.CurrentForm;
            try
            {
              // Freezing stops redraws between the read and the write. The finally block unfreezes
              // the form even when the round trip fails.
              form.Freeze(true);
              // A fresh document reads the form's values and writes them back, so the form shows
              // the document's state after the change.
              var document = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptItemGrpGrp) as IItemGroupGroup);
              (document as UIUDOBean).LoadFromForm(form);
              (document as UIUDOBean).LoadToForm(form);

            }
            catch (Exception exc)
            {
              // Failures are reported as a short error on the status bar instead of being thrown
              // to the caller.
              ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
              form.Freeze(false);
            }
          }
        }
        catch (Exception exc)
        {
          throw;
        }

      }

      public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
      {
        try
        {
          try
          {
            int defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemGroupGroup\\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
            int defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemGroupGroup\\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
            // A zero from either lookup means no usable default was found, so the fixed 330 by 520
            // size is used.
            if (defaultHeight == 0 || defaultWidth == 0)
            {
              rectangleResizer = new RectangleResizer(330, 520);
            }
            else
            {
              rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
            }
            
          }

          catch (Exception ex)
          {
            // The same fixed size is used when reading the form XML throws.
            rectangleResizer = new RectangleResizer(330, 520);
          }
          // Re-arming the flag skips the resize event that follows the load.
          isFormResizedForInitialization = true;
        }
        catch (Exception exc)
        {
          throw;
        }
      }
      public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
      {
        try
        {
          // Only after-action resizes past the initial one are applied to the "Rect" item.
          if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
          {
            Form form = itemEvent.CurrentForm;
              rectangleResizer.Resize(form, new string[] { "Rect" });
          }
          // The flag is cleared on every call, so only one resize is ever skipped.
          isFormResizedForInitialization = false;
        }
        catch (Exception exc)
        {
          throw;
        }
      }
      public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
      {
        try
        {
        }
        catch (Exception exc)
        {
          throw;
        }
      }
      private void SwitchPanel(ref PItemEvent itemEvent)
      {
      }

      public override bool HandleEvent(ref PItemEvent itemEvent)
      {
        try
        {
          return (itemEvent.FormTypeEx == "DORBEFEN_ItemGrpGrp");
        }
        catch (Exception exc)
        {
          throw;
        }
      }

      public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
      {
        try
        {

        }
        catch (Exception exc)
        {
          throw;
        }
      }
    }
}
