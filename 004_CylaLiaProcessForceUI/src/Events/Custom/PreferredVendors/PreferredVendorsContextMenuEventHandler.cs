/*
 * Drives the context menu of the preferred vendors form. A right-click on the VendorsMtx matrix
 * sets up the shared matrix context menu, building the matrix collection once, before the menu
 * opens. Clicks on add-row and delete entries are passed to the MatrixContextMenuManager helpers,
 * and menu 1283 is blocked. After a delete, the form is reloaded into a document, the first row's
 * percentage is topped up so the rows total at least 100, and the result is written back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using static CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager;
using MenuItem = SAPbouiCOM.MenuItem;

namespace CylaLia.ProcessForce.UI.Events.Custom.PreferredVendors
{
    [EnableEvent("PreferredVendorsForm")]
    class PreferredVendorsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        [Log]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (GetContextMenuEventType(menuEvent) == ContextMenuEventType.AddRow)
            {
                // Each click gets a fresh empty DORBEFEN_OPRV document, and the context menu is
                // disposed right after the row change.
                AddRow(menuEvent, UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OPRV) as IPreferredVendors);
                DisposeContextMenu(menuEvent);
            }
            else if (GetContextMenuEventType(menuEvent) == ContextMenuEventType.Delete)
            {
                DeleteRow(menuEvent, UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OPRV) as IPreferredVendors);
                DisposeContextMenu(menuEvent);

                // A separate document is loaded after the deletion so that the sums see only the
                // rows left on the form.
                var document = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OPRV) as IPreferredVendors;
                document.LoadFromForm(menuEvent.CurrentForm);

                // When no row has an item code, no percentage is changed, but the form is still
                // reloaded below.
                if (document.Rows.Any(p => !string.IsNullOrEmpty(p.U_ItemCode)))
                {
                    // This sum covers every row, including rows with no item code.
                    var percentageOfValidRows = document.Rows.Sum(p => p.U_Percentage);

                    // For example, rows of 50 and 20 sum to 70, so the first row gains 30 and
                    // becomes 80; totals of 100 or more are left as they are.
                    if (percentageOfValidRows < 100)
                    {
                        (document.Rows).SetCurrentLine(0);
                        document.Rows.U_Percentage += (100 - percentageOfValidRows);
                    }
                }

                document.LoadToForm(menuEvent.CurrentForm);
            }
        }

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Clearing the bubble flag stops menu 1283 from running its default action on this
            // form.
            if (menuEvent.MenuUID == "1283")
            {
                SetBubbleEvent(false);
                return;
            }
        }
    }

    [EnableEvent("PreferredVendorsForm")]
    class PreferredVendorsContextMenuInitializer : ApplicationRightClickEvent
    {
        [Log]
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            var currentForm = eventInfo.CurrentForm;
            try
            {
                if (eventInfo.ItemUID == "VendorsMtx")
                {
                    // The flag ensures the shared matrix collection is built only on the first
                    // right-click.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }

                    MenuItem menu = ConnectionHolder.Application.Menus.Item("1280");
                    MatrixContextMenuManager.InitializeContextMenu(currentForm.TypeEx, eventInfo, ref menu);
                }
            }
            finally
            {
                // The form COM object is released even if menu setup throws.
                Memory.ReleaseComObject(currentForm);
            }
        }
      
        [Log]
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
