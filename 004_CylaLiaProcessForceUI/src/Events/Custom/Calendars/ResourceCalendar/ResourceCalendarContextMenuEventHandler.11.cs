/*
 * Adds or deletes a row in a resource calendar matrix after the user clicks the matching
 * context-menu entry on the DORBEFEN_RscCalendar form. MatrixContextMenuManager classifies the
 * click; for an add or delete, a newly created resource calendar document is passed to AddRow or
 * DeleteRow, and the menu is then disposed. Clicks of any other type get only the base handling.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    [ExtremeDebug]
    [ExtremeWarning]
    internal class ResourceCalendarContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickBefore(ref menuEvent, BubbleEvent);
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Base handling runs first, before any row is added or removed.
            base.OnMenuClickAfter(ref menuEvent, BubbleEvent);

            #region MenuClickProcessor

            try
            {
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    // The document is created with an empty key; the "as" cast gives null if the
                    // factory returns something other than an IResourceCalendar.
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFENResourceCalendar) as IResourceCalendar);
                    // The menu is disposed only after the row change has finished.
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFENResourceCalendar) as IResourceCalendar);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
            }
            catch (System.Exception e)
            {
                // A bare throw rethrows the exception with its original stack trace.
                throw;
            }

            #endregion MenuClickProcessor
        }
    }
}
