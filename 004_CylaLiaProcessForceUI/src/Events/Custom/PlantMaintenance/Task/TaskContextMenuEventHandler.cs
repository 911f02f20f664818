/*
 * Handles menu clicks on forms matched by the event attribute, acting only after the click. A
 * "Duplicate" click copies the form into a new task document and writes it back in duplicate mode.
 * Add and Delete context-menu clicks each hand a fresh task document to MatrixContextMenuManager
 * and then dispose the context menu. The form's COM reference is released on every exit.
 */
using System;
using CylaLia.ProcessForce.UI.Common;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    [EnableEvent("DORBEFEN_Task")]
    class TaskContextMenuEventHandler : ApplicationContextMenuEvent
    {


        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // No work of its own before the click; the base handler gets the event and flag
            // unchanged.
            base.OnMenuClickBefore(ref menuEvent, BubbleEvent);
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            var form = menuEvent.CurrentForm;
            try
            {
                // This check is separate from the Add/Delete branch below, so a Duplicate click
                // still goes on to the event-type check.
                if (menuEvent.MenuUID == "Duplicate")
                {
                    try
                    {
                        // The unfreeze in finally runs even if loading or the menu activation
                        // throws.
                        form.Freeze(true);
                        // The form's values are captured here, before the mode change and menu
                        // activation, and written back once those are done.
                        ITask Task = Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pfTask);
                        (Task as UIUDOBean).LoadFromForm(form, true);

                        form.Mode = BoFormMode.fm_OK_MODE;
                        CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1282").Activate();
                        (Task as UIUDOBean).LoadToFormWithDuplicate(form);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    MatrixContextMenuManager.AddRow(menuEvent, CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pfTask));
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    MatrixContextMenuManager.DeleteRow(menuEvent, CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pfTask));
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);

                }
            }            
            finally
            {
                // Done in finally, so the form reference is released even when a handler throws.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

    }
}
