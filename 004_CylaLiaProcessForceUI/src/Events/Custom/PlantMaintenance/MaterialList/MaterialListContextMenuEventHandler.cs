/*
 * Reacts to menu clicks on material list forms once the client has handled them. For the Duplicate
 * menu, the open form's data is captured into a new material list document while the form is
 * frozen. The form is then put into OK mode, menu "1282" is activated, and the captured data is
 * loaded back as a duplicate. Grid add-row and delete-row actions go to MatrixContextMenuManager
 * with a fresh material list document, and the context menu is disposed afterwards.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaterialList
{
    using CylaLia.Core.UI.Attributes;

    /// <summary>
    /// Receives menu events only for forms of type DORBEFEN_MatList. Duplicates the open document and
    /// adds or deletes grid rows.
    /// </summary>
    [EnableEvent("DORBEFEN_MatList")]
    class MaterialListContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Does nothing, so the menu action runs without any pre-processing here.
        /// </summary>
        [LogMethod(LogLevel.Debug)]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        [LogMethod(LogLevel.Debug)]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            var form = menuEvent.CurrentForm;
            
            try
            {
                if (menuEvent.MenuUID == "Duplicate")
                {
                    try
                    {
                        // Freezing stops the form redrawing during the capture and reload, and the
                        // finally block unfreezes it even if either step throws.
                        form.Freeze(true);

                        API.Documents.PlantMaintenance.MaterialList.IMaterialList duplicatedMatList =
                            UdoFactoryClass.CreateDocument("", ObjectTypes.MaterialList);

                        (duplicatedMatList as UIUDOBean).LoadFromForm(form, true);

                        // OK mode is set before the menu activation, so the activation starts from
                        // OK mode rather than the form's edited mode.
                        form.Mode = BoFormMode.fm_OK_MODE;
                        ConnectionHolder.Application.Menus.Item("1282").Activate();

                        (duplicatedMatList as UIUDOBean).LoadToFormWithDuplicate(form);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }

                }

                // This is a separate if, not an else, so the row-action check also runs after a
                // Duplicate click.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent)==MatrixContextMenuManager.ContextMenuEventType.AddRow)
                {
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument("",ObjectTypes.MaterialList));
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument("", ObjectTypes.MaterialList));
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
            }
            finally
            {
                // Releasing the form in the outer finally frees its COM reference on every path,
                // including when a branch throws.
                Memory.ReleaseComObject(form);
            }
        }
    }
}
