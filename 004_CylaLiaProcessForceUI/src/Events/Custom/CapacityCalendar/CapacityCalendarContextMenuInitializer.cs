/*
 * Handles right-clicks on the capacity calendar form by preparing a shared matrix collection on
 * demand, then building a context menu around a native menu item when either of two matrices was
 * clicked.
 */
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_CapCalendar")]
    class CapacityCalendarContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // This guard returns early for any other form type passed in.
                if (formTypeEx != "DORBEFEN_CapCalendar")
                {
                    return;
                }
                var form = eventInfo.CurrentForm;
                if (eventInfo.ItemUID == "cclRscMtx" || eventInfo.ItemUID == "cclPrdMtx")
                {
                    // The initialization step is skipped whenever the manager already reports the
                    // collection as ready.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    SAPbouiCOM.MenuItem nativeMenu;
                    // The menu is fetched by its fixed ID and passed by reference, so
                    // InitializeContextMenu may replace the variable.
                    nativeMenu = CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1280");
                    MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref nativeMenu);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing happens after the right-click.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
