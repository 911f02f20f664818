/*
 * Fills the right-click menu for the resource and product matrices on the capacity calendar form.
 * Before the menu shows, it sets up a shared matrix collection if needed, then passes the menu
 * with id "1280" and the event info to MatrixContextMenuManager.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_CapCalendar")]
    class CapacityCalendarContextMenuInitializer : ApplicationRightClickEvent
    {        
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_CapCalendar")
                {
                    var form = eventInfo.CurrentForm;
                    if (eventInfo.ItemUID == "cclRscMtx"
                     || eventInfo.ItemUID == "cclPrdMtx")
                    {
                        // The flag limits setup to the first matrix right-click, so later clicks
                        // reuse the shared collection.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                            MatrixContextMenuManager.InitializeMatrixCollection();

                        MenuItem mnuPopUp = ConnectionHolder.Application.Menus.Item("1280");
                        // mnuPopUp goes by ref, so the manager may replace it.
                        MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref mnuPopUp);
                    }                
                }
            }
            catch (Exception)
            {
                throw;
            }
        }  
        
        /// <summary>
        /// Nothing happens after the click.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {          
        }
    }       
}
