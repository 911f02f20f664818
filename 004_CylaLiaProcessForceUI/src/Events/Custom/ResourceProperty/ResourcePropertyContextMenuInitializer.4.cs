/*
 * Builds the right-click menu for the resource property form. Before the click, the
 * ContextMenuManager is prepared for the form and the menu is finalized. Row add and delete
 * entries are put in only when the click lands on the iprWrdMtx matrix. After the click, the same
 * manager finishes its work for the form. Both handlers ignore every other form type.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.Models;
using CylaLia.ProcessForce.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
  /// <summary>
  /// On right click on the resource properties grid it initializes
  /// context menu items to add or delete rows
  /// </summary>
  [EnableEvent("DORBEFEN_ResourceProp")]
  class ResourcePropertyContextMenuInitializer : ApplicationRightClickEvent
  {
    public ResourcePropertyContextMenuInitializer()
            : base()
    {
      // A single manager is created here and used by both the before-click and after-click
      // handlers.
      _contextMenuManager = new ContextMenuManager(false);
    }

    public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
    {
      try
      {
        Form form;

        if (formTypeEx == "DORBEFEN_ResourceProp")
        {
          form = eventInfo.CurrentForm;

          _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

          if (eventInfo.ItemUID == "iprWrdMtx")
          {
            // The matrix collection is set up only on the first right-click over the matrix and
            // reused on later ones.
            if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
            {
              MatrixContextMenuManager.InitializeMatrixCollection();
            }

            MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
          }

          // This runs even when the click was outside the matrix, so the menu is finalized on
          // every right-click on this form.
          _contextMenuManager.FinalInitializeMenu(form);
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
        Form form;

        if (formTypeEx == "DORBEFEN_ResourceProp")
        {
          form = eventInfo.CurrentForm;

          _contextMenuManager.AfterRightClickEx(form);
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }
  }
}
