/*
 * Reacts to context menu clicks on the resource property form. Before a click on menu 1281 or 1282
 * it remembers the current form. After the click it either adds or deletes a matrix row through
 * MatrixContextMenuManager, or puts focus on the rscCodBox field of the remembered form. The form
 * read after the click is the one stored before it, so for those two menus the before handler must
 * run first.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
  [EnableEvent("DORBEFEN_ResourceProp")]
  class ResourcePropertyContextMenuEventHandler : ApplicationContextMenuEvent
  {
    public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
    {
      try
      {
        if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
        {
          mForm = menuEvent.CurrentForm;
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
    {
      try
      {
        // The Add and Delete checks come first, so a click they match never reaches the 1281/1282
        // branch. Each builds a fresh ResourceProperty document with an empty key for the row
        // operation, then disposes the context menu.
        if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
        {
          MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as CylaLia.ProcessForce.API.Documents.ResourceProperty.IResourceProperty);
          MatrixContextMenuManager.DisposeContextMenu(menuEvent);
        }
        else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
        {
          MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as CylaLia.ProcessForce.API.Documents.ResourceProperty.IResourceProperty);
          MatrixContextMenuManager.DisposeContextMenu(menuEvent);
        }
        else if (menuEvent.MenuUID == "1281" ||
          menuEvent.MenuUID == "1282")
        {
          FormTools.SetFocusOnEditTextItem(mForm, "rscCodBox");
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }
  }
}
