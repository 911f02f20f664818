/*
 * Builds the right-click menu for the preferred vendors form. Sub-menu 1283 under menu 1280 is
 * disabled on every right-click. For the matrix VendorsMtx, the shared matrix collection is set up
 * once, and menu 1280 is passed by reference to MatrixContextMenuManager.InitializeContextMenu.
 * The form is released when the handler ends.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Events.Custom.PreferredVendors
{
    [EnableEvent("PreferredVendorsForm")]
    class PreferredVendorsContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, String formTypeEx)
        {
            Form form = eventInfo.CurrentForm;
            // Any failure while disabling the sub-menu is swallowed, so the matrix set-up below
            // still runs.
            try
            {
                MenuItem finalMenu = Core.Connection.ConnectionHolder.Application.Menus.Item("1280");
                if (finalMenu.SubMenus.Exists("1283"))
                {
                    finalMenu.SubMenus.Item("1283").Enabled = false;
                }
            }
            catch
            {
            }
            try
            {


                if (eventInfo.ItemUID == "VendorsMtx")
                {
                    // The collection is initialized only on the first right-click on the matrix;
                    // later clicks reuse it.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }

                    MenuItem finalMenu = Core.Connection.ConnectionHolder.Application.Menus.Item("1280");


                    MatrixContextMenuManager.InitializeContextMenu(form.TypeEx, eventInfo, ref finalMenu);
                }



            }
            finally
            {
                // The form is released even when the menu set-up throws; that exception still
                // propagates to the caller.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
