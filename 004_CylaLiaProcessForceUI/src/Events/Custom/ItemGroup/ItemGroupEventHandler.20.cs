/*
 * Handles SAP Business One UI events for the DORBEFEN_OIGroup form type. Pressing the link item
 * reads the group code from the form through an item group document object, then opens a manager
 * form and searches it for that code. Choosing from list CFL_1 writes the chosen code back through
 * the same kind of document object and fills the GroupName user data source. Form load works out
 * the default size for a resizer, and the isFormResizedForInitialization flag makes the first
 * resize that follows skip the rectangle adjustment.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using Core = CylaLia.ProcessForce.API.Core;
using OITM = CylaLia.ProcessForce.API.Documents.ItemGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
  [EnableEvent("DORBEFEN_OIGroup")]
  class ItemGroupEventHandler : ApplicationItemEvent
  {
    public ItemGroupEventHandler() : base()
    {
      // Starts true so that the first resize event after construction does not resize the
      // rectangle; OnFormResizeAfter clears it.
      isFormResizedForInitialization = true;
      // Only item UIDs in this list trigger the refresh in OnValidateAfter; it starts empty.
      ItemsToValidate = new System.Collections.Generic.List<string>();
    }

    public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        if (itemEvent.ItemUID.Equals("grpCodLnk"))
        {
          var form = itemEvent.CurrentForm;
          var Doc = Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, Core.ObjectTypes.ItemGroup) as OITM.IItemGroup;
          ((object)Doc as Core.UIUDOBean).LoadFromForm(form);
          var code = Doc.U_GGrpCode;

          // Activating the menu makes the opened form the active form, which is then put in find
          // mode before the code is entered, so that clicking item "1" runs a search for that
          // code.
          CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("DORBEFEN_38").Activate();
          var managerForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
          managerForm.Mode = BoFormMode.fm_FIND_MODE;
          (managerForm.Items.Item("oprCodBox").Specific as EditText).Value = code;
          managerForm.Items.Item("1").Click(BoCellClickType.ct_Regular);
          // Cancels default processing of the press once the manager form has been opened.
          base.SetBubbleEvent(false);
        }
      }
      catch (Exception) 
      { 
        throw; 
      }
    }

    public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        var form = itemEvent.CurrentForm;
        try
        {
          // The "Load" value acts as a countdown: while it is above zero, each matrix load is
          // cancelled and the value is lowered by one. For example, "2" blocks the next two loads
          // and lets the third run. A value that cannot be converted throws here, the inner catch
          // ignores it, and the load proceeds.
          var load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
          if (load > 0)
          {
            base.SetBubbleEvent(false);
            form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
          }
        }
        catch { }
      }
      #region Exceptions handling
      catch (Exception ex)
      {
        throw;
      }
      #endregion
    }


    public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        SwitchPanel(ref itemEvent);
      }
      #region Exceptions handling
      catch (Exception ex)
      {
        throw;
      }
      #endregion
    }

    public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
        {
          var form = itemEvent.CurrentForm;
          try
          {
            // Freezing stops redraws while the form is copied into a document object and written
            // back. The finally block unfreezes the form even when the copy fails, and such
            // failures are shown in the status bar instead of being thrown.
            form.Freeze(true);
            var Doc = Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, Core.ObjectTypes.ItemGroup) as OITM.IItemGroup;
            ((object)Doc as Core.UIUDOBean).LoadFromForm(form);
            ((object)Doc as Core.UIUDOBean).LoadToForm(form);
          }
          catch (Exception ex)
          {
            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
          }
          finally
          {
            form.Freeze(false);
          }
        }
      }
      #region Exceptions handling
      catch (Exception ex)
      {
        throw;
      }
      #endregion
    }

    public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        try
        {
          var xmlFileuldRelativePath = @"\UI\Forms\Custom\ItemGroup\DORBEFEN_ItemGroupForm.xml";
          // Both dimensions come from the form XML under the current directory. If either one is
          // 0, or if reading throws, the resizer falls back to 330 and 520.
          var defaultHeight = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + xmlFileuldRelativePath, "DORBEFEN_OIGroup_");
          var defaultWidth = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + xmlFileuldRelativePath, "DORBEFEN_OIGroup_");
          if (defaultHeight == 0 || defaultWidth == 0)
            rectangleResizer = new RectangleResizer(330, 520);
          else
            rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
        }
        catch (Exception)
        {
          rectangleResizer = new RectangleResizer(330, 520);
        }
        // Marks the next resize event as part of initialization so that it is skipped.
        isFormResizedForInitialization = true;
      }
      #region Exceptions handling
      catch (Exception ex)
      {
        throw;
      }
      #endregion
    }

    public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        // The flag is cleared on every call, so only the first resize after load or construction
        // skips the adjustment.
        if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
        {
          var form = itemEvent.CurrentForm;
          rectangleResizer.Resize(form, new[] { "Rect" });
        }
        isFormResizedForInitialization = false;
      }
      #region Exceptions handling
      catch
      {
        throw;
      }
      #endregion
    }

    public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        var evnt = itemEvent.CFL_Event;
        // When no object was selected, SelectedObjects is null and there is nothing to apply.
        if (evnt.SelectedObjects == null)
          return;

        var cflUID = evnt.ChooseFromListUID;
        if (cflUID == "CFL_1")
        {
          var form = itemEvent.CurrentForm;
          try
          {
            form.Freeze(true);

            // Only the first selected row, index 0, is used.
            string groupCode = evnt.SelectedObjects.GetValue("U_GrpCode", 0);
            string groupName = evnt.SelectedObjects.GetValue("U_GrpName", 0);

            var Doc = Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, Core.ObjectTypes.ItemGroup) as OITM.IItemGroup;
            ((object)Doc as Core.UIUDOBean).LoadFromForm(form);
            Doc.U_GGrpCode = groupCode;
            ((object)Doc as Core.UIUDOBean).LoadToForm(form);


            // Only the code goes into the document; the name is kept in the GroupName user data
            // source.
            CylaLia.Core.UI.Tools.FormTools.SetUDSValue(form, "GroupName", groupName);

            // Changing the group on an existing record switches the form to update mode so the
            // change can be saved, while add mode is left unchanged.
            if (form.Mode != BoFormMode.fm_ADD_MODE)
              form.Mode = BoFormMode.fm_UPDATE_MODE;
          }
          finally
          {
            form.Freeze(false);
          }
        }
      }
      #region Exceptions handling
      catch (Exception ex)
      {
        throw;
      }
      #endregion
    }

    public override bool HandleEvent(ref PItemEvent itemEvent)
    {
      try
      {
        // This handler only processes events from the DORBEFEN_OIGroup form type.
        return itemEvent.FormTypeEx == "DORBEFEN_OIGroup";
      }
      #region Exceptions handling
      catch
      {
        throw;
      }
      #endregion
    }
    private void SwitchPanel(ref PItemEvent itemEvent)
    {

    }
  }
}
