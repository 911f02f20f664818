/*
 * Prepares the preferred vendors form's context menu before it opens, but only when the
 * right-click lands on the "VendorsMtx" item. On the first such click it initializes the helper's
 * shared matrix collection. It then fetches menu "1280" from the application menus and passes it
 * to the helper with the form type. The form reference is released in every case, and the
 * after-click handler does nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Descriptors;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PreferredVendors
{
    [EnableEvent("PreferredVendorsForm")]
    class PreferredVendorsContextMenuInitializer : ApplicationRightClickEvent
    {
        [Log]
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            var form = eventInfo.CurrentForm;
            try
            {
                if (eventInfo.ItemUID == "VendorsMtx")
                {
                    // The collection is shared helper state, so it is built only once rather than
                    // on every right-click.
                    if(!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    var menuItem = CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1280");
                    
                    MatrixContextMenuManager.InitializeContextMenu(form.TypeEx, eventInfo, ref menuItem);
                }
            }
            finally
            {
                // The form's COM object is released in the finally block, so it happens even if
                // initializing the menu throws.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        [Log]
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
