using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Extensibility;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    /// <summary>
    /// Routes right-click events for the DORBEFEN_EmpCalendar form type to this class; the check on
    /// formTypeEx below repeats the same filter.
    /// </summary>
    [EnableEvent("DORBEFEN_EmpCalendar")]
    [Log(AttributeTargetMemberAttributes = MulticastAttributes.Public | MulticastAttributes.NonAbstract | MulticastAttributes.Instance | MulticastAttributes.Managed)]
    internal class EmployeeCalendarContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Actions taken before right click event.
        /// Initializes context menu for working hours, working hours exceptions and holidays matrices.
        /// </summary>
        /// <param name="eventInfo"> Context menu info. </param>
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_EmpCalendar")
            {
                // Only the working hours, exceptions and holidays matrices get a context menu;
                // right-clicks elsewhere are left as they are.
                if (eventInfo.ItemUID == "WrkHrsMtx" || eventInfo.ItemUID == "WrkHExMtx" || eventInfo.ItemUID == "HolidsMtx")
                {
                    // The matrix collection is built once, on the first right-click over any of
                    // the three matrices, and reused afterwards.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }

                    // Menu 1280 is the application's right-click menu; it is passed by ref so the
                    // manager can set it up for the clicked matrix.
                    MenuItem contextMenu = ConnectionHolder.Application.Menus.Item("1280");
                    MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref contextMenu);
                }
            }
        }

        /// <summary>
        /// Actions taken after right click event.
        /// </summary>
        /// <param name="eventInfo"> Context menu info. </param>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
