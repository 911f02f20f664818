/*
 * Sets up the context menu when a user right-clicks one of three matrices on the employee calendar
 * form. The handler that runs before the click initialises the shared matrix collection on first
 * use, then hands menu 1280 to the manager.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Events.CoreEvents.Custom;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
  [EnableEvent("DORBEFEN_EmpCalendar")]
  internal class EmployeeCalendarContextMenuInitializer : ApplicationRightClickEvent
  {
    [Log]
    public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
    {
      try
      {
        if (formTypeEx == "DORBEFEN_EmpCalendar")
        {
          if (eventInfo.ItemUID == "WrkHrsMtx" || eventInfo.ItemUID == "WrkHExMtx" || eventInfo.ItemUID == "HolidsMtx")
          {
            // Lazy, one-time setup: later right-clicks reuse the existing collection.
            if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
            {
              MatrixContextMenuManager.InitializeMatrixCollection();
            }

            // The manager receives the menu by reference along with the click info.
            var menu = ConnectionHolder.Application.Menus.Item("1280");
            MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref menu);

          }
        }
      }
      catch (System.Exception Ex)
      {
        // A bare throw keeps the original stack trace.
        throw;
      }
    }

    [Log]
    public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
    {
      // Nothing runs after the click.
      try
      {

      }
      catch (System.Exception Ex)
      {
        throw;
      }
    }
  }
}
