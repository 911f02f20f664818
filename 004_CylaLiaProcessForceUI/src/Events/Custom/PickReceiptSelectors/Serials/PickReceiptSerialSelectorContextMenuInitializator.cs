/*
 * Builds a temporary delete-row context menu entry for the serials grid on the serial selector
 * form. Before a right-click on that grid, it adds the entry under menu "1280" if the entry is
 * missing and records the clicked row in a static field. After the right-click, it removes the
 * entry again if present. The menu click handler class reads the entry id and stored row from
 * these statics.
 */
#pragma warning disable CS0168 // Variable is declared but never used
using System;
using CylaLia.Core;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.Connection;
namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Serials
{
  [EnableEvent(formType)]
  class PickReceiptSerialSelectorContextMenuInitializator : CylaLia.Core.UI.Events.ApplicationRightClickEvent
  {
    /// <summary>
    /// This is a const so it can be passed to the EnableEvent attribute, which needs a compile-time
    /// value.
    /// </summary>
    public const string formType = "DORBEFEN_PReceiptSerSel";
    public static string delMenuUid = "DelRow";
    /// <summary>
    /// -1 marks that no grid row is currently stored.
    /// </summary>
    public static int mxtMenuPosition = -1;

    public PickReceiptSerialSelectorContextMenuInitializator()
    {


    }

    public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
    {
      try
      {


        if (formTypeEx == formType)
        {


          Form oForm = eventInfo.CurrentForm;
          SAPbouiCOM.MenuItem mainItem = ConnectionHolder.Application.Menus.Item("1280");
          MenuCreationParams mcp = (MenuCreationParams)ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams);
          // The entry is offered only for right-clicks on the serials grid, not on other items of
          // the form.
          if (eventInfo.ItemUID == "grdSerials")
          {
            if (!mainItem.SubMenus.Exists(delMenuUid))
            {
              mcp.Type = BoMenuType.mt_STRING;
              mcp.UniqueID = delMenuUid;
              mcp.String = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MatrixContextMenuDel");
              // This places the entry past the current submenus; for example, with 5 submenus it
              // is requested at position 7.
              mcp.Position = mainItem.SubMenus.Count + 2;
              mcp.Enabled = true;

              mainItem.SubMenus.AddEx(mcp);
              // The row is stored only when the entry is newly added. If the entry already
              // existed, the previously stored row is kept.
              mxtMenuPosition = eventInfo.Row;
            }
          }

        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
    {
      try
      {


        if (formTypeEx == formType)
        {
          SAPbouiCOM.MenuItem mainItem = ConnectionHolder.Application.Menus.Item("1280");
          if (mainItem.SubMenus.Exists(delMenuUid))
          {
            mainItem.SubMenus.RemoveEx(delMenuUid);
          }
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    /// <summary>
    /// The static constructor sets the same values as the field initializers.
    /// </summary>
    static PickReceiptSerialSelectorContextMenuInitializator()
    {
        delMenuUid = "DelRow";
        mxtMenuPosition = -1;
    }
  }
}
