/*
 * Handles right-click events on forms of type "DORBEFEN_Team". Before the menu opens, it calls
 * FormDataDuplicator.Initialize with the current form and, when the click is on the "teamMemMtx"
 * item, builds the matrix context menu through MatrixContextMenuManager. After the click, it calls
 * FormDataDuplicator.Dispose for that form type, so each right-click pairs an Initialize with a
 * Dispose.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Core.Localization;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    [EnableEvent("DORBEFEN_Team")]
    class TeamContextMenuInitializer : ApplicationRightClickEvent
    {
        [Log]
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == $"DORBEFEN_Team")
                {
                    var form = eventInfo.CurrentForm;

                    FormDataDuplicator.Initialize(form);
                    if (eventInfo.ItemUID == "teamMemMtx")
                    {
                        // The matrix collection is set up lazily on the first right-click on the
                        // matrix, and later clicks skip this step.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        }
                        var sapMenu = ConnectionHolder.Application.Menus.Item("1280");
                        MatrixContextMenuManager.InitializeContextMenu(form.TypeEx, eventInfo, ref sapMenu);
                    }
                }
            }
            catch (Exception e)
            {
                // A bare throw rethrows the exception with its original stack trace, so the caller
                // sees it unchanged.
                throw;
            }
        }

        [Log]
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == $"DORBEFEN_Team")
                {
                    var form = eventInfo.CurrentForm;
                    // Dispose is keyed by form type string, while Initialize received the form
                    // object itself.
                    FormDataDuplicator.Dispose(formTypeEx);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
