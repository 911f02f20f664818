/*
 * Handles context-menu clicks on a template checkpoint form. A "Duplicate" click copies the form's
 * data into a new template checkpoint object, switches the form through menu "1282", writes the
 * copy back and reapplies the control setup. Matrix add and delete clicks go to
 * MatrixContextMenuManager with a fresh template checkpoint document.
 */
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.TemplateCheckpoint;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_TempCheck")]
    internal class TemplateCheckpointContextMenuEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        /// <summary>
        /// Nothing is done before the click; all handling happens after it.
        /// </summary>
        public override void OnMenuClickBefore(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent) { }

        public override void OnMenuClickAfter(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            Form form = menuEvent.CurrentForm;
            try
            {
                if (menuEvent.MenuUID == "Duplicate")
                {
                    try
                    {
                        // Freezing stops redraw while the form is reloaded; the inner finally
                        // unfreezes it even if a step throws.
                        form.Freeze(true);
                        // The form's data is read into this object first, because the mode change
                        // and menu activation that follow alter the form, and
                        // LoadToFormWithDuplicate then writes the captured data back.
                        ITemplateCheckpoint template = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);

                        ((template as API.Core.UIUDOBean)).LoadFromForm(form, true);
                        form.Mode = BoFormMode.fm_OK_MODE;
                        ConnectionHolder.Application.Menus.Item("1282").Activate();
                        (template as API.Core.UIUDOBean).LoadToFormWithDuplicate(form);
                        TemplateCheckpointForm.SetControls(form, template, false);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }

                // This switch runs for every click, including Duplicate; event types other than
                // Add and Delete do nothing.
                switch (MatrixContextMenuManager.GetContextMenuEventType(menuEvent))
                {
                    case MatrixContextMenuManager.ContextMenuEventType.Add:
                        MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint));
                        MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                        break;

                    case MatrixContextMenuManager.ContextMenuEventType.Delete:
                        MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint));
                        MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                        break;
                }
            }
            finally
            {
                // Releasing the form in finally frees its COM reference on every path, including
                // exceptions.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
    }
}
