/*
 * Handles SAP Business One UI events for forms of type DORBEFEN_ItemTxtGrp, which HandleEvent
 * accepts by matching FormTypeEx. OnFormLoadAfter builds rectangleResizer from the form XML's
 * default size, and OnFormResizeAfter uses it to lay the form out again. The
 * isFormResizedForInitialization flag is shared by both so that the first resize after loading is
 * skipped. OnMatrixLoadBefore cancels matrix loads while the "Load" user data source counter is
 * positive. OnValidateAfter round-trips an item text group document through the form when a listed
 * item changes.
 */
using System;
using System.Collections.Generic;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Connection;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
  [EnableEvent("DORBEFEN_ItemTxtGrp")]
  internal class ItemTextGroupEventHandler : ApplicationItemEvent
  {
    public ItemTextGroupEventHandler()
    {
      // Starting true means the first resize event after construction does not reposition items.
      isFormResizedForInitialization = true;
      // Only item UIDs in this list start the document round-trip in OnValidateAfter.
      ItemsToValidate = new List<string>
      {

      };
    }

    public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
    {
      var loadingForm = ConnectionHolder.Application.Forms.ActiveForm;
      try
      {
        // "Load" counts loads still to suppress: a value of 2 blocks this load and the next,
        // leaving 1 and then 0. If the source is missing or not numeric, the exception is
        // swallowed and the load goes ahead.
        int loadDataState = Convert.ToInt32(loadingForm.DataSources.UserDataSources.Item("Load").Value);
        if (loadDataState > 0)
        {
          SetBubbleEvent(false);
          loadingForm.DataSources.UserDataSources.Item("Load").Value = (loadDataState - 1).ToString();
        }
      }
      catch
      {
      }
    }

    public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
       
        SwitchPanel(ref itemEvent);
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        if (itemEvent.ItemChanged)
        {
          if (ItemsToValidate.Contains(itemEvent.ItemUID))
          {
            var form = itemEvent.CurrentForm;
            try
            {
              form.Freeze(true);
              
              // A new document is filled from the form's current values and then written back to
              // it, with the form frozen during both steps. Any error is shown on the status bar
              // instead of being thrown.
              var itemTextGroupDocument = (UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IT_ItemTextGroup) as IItemTextGroup);

              ((itemTextGroupDocument as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadFromForm(form);
              ((itemTextGroupDocument as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadToForm(form);


            }

            catch (Exception ex)
            {
              ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }

            finally
            {
              // Runs in finally so the form is unfrozen even when the load fails.
              form.Freeze(false);
            }
          }
        }
       
      }
      catch (Exception ex)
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
          // The defaults come from the form XML under the working directory. If either value is 0,
          // or reading throws, the size falls back to 330 by 520.
          var defaultHeight = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemTextGroup\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
          var defaultWidth = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemTextGroup\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");

          if (defaultHeight == 0 || defaultWidth == 0)
            rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(330, 520);
          else
            rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(defaultHeight, defaultWidth);
        }
        catch (Exception ex)
        {
          rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(330, 520);
        }

        // Set again so that the resize raised while loading is ignored.
        isFormResizedForInitialization = true;
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        // A resize happens only on after-action events when the flag is false. The flag is cleared
        // on every call, so only the single next event is skipped.
        if (!itemEvent.BeforeAction)
          if (!isFormResizedForInitialization)
          {
            var form = itemEvent.CurrentForm;

            rectangleResizer.Resize(form, new string[0]);
          }

        isFormResizedForInitialization = false;
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    #region Private Methods
    private void SwitchPanel(ref PItemEvent itemEvent)
    {
    }
    #endregion Private Methods

    public override bool HandleEvent(ref PItemEvent itemEvent)
    {
      try
      {
        // Other form types return false, so this handler ignores their events.
        var result = itemEvent.FormTypeEx == "DORBEFEN_ItemTxtGrp";
        return result;
      }
      catch (Exception ex)
      {
        throw;
      }
    }
  }
}
