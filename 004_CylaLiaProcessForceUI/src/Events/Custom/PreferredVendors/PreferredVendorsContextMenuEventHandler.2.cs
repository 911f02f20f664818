/*
 * Adds or deletes a row in the preferred vendors form's matrix when the user picks an entry from
 * its context menu, using the shared matrix helper. Each action passes the helper a newly created
 * preferred-vendors document and then disposes the context menu. After a delete, the rows are
 * reloaded from the form. If any row has an item code and the percentages total less than 100, the
 * shortfall is added to the first row, and the rows are written back to the form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.PreferredVendors
{
    [EnableEvent("PreferredVendorsForm")]
    class PreferredVendorsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        [Log]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The event type is read again in the else branch, so any type other than Add or
            // Delete does nothing.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ocPF_OPV) as IPreferredVendors);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ocPF_OPV) as IPreferredVendors);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);

                // This document is created after the delete so that LoadFromForm reads the matrix
                // with the row already removed.
                var PreferredVendor = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ocPF_OPV) as IPreferredVendors;
                (PreferredVendor as API.Core.UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                // The top-up only happens when at least one row has an item code.
                if (PreferredVendor.Rows.Any(p => !string.IsNullOrEmpty(p.U_ItemCode)))
                {
                    var actualVal = PreferredVendor.Rows.Sum(p => p.U_Percentage);
                    // For example, rows of 40 and 30 total 70, so the first row gains 30. A total
                    // of 100 or more is left unchanged.
                    if (actualVal < 100)
                    {
                        // Setting the current line to index 0 makes the following percentage
                        // update apply to the first row.
                        PreferredVendor.Rows.SetCurrentLine(0);
                        PreferredVendor.Rows.U_Percentage += 100 - actualVal;
                    }
                }

                (PreferredVendor as API.Core.UIUDOBean).LoadToForm(menuEvent.CurrentForm);
            }
        }
    }
}
