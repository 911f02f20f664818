/*
 * Handles right-clicks on the DORBEFEN_Team form. Before the menu opens, it prepares
 * FormDataDuplicator for the form and, on the teamMemMtx matrix, builds its context menu. After
 * the click, it disposes the duplicator by form type, so each Initialize is paired with a Dispose.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers;

using SAPbouiCOM;



namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    [EnableEvent("DORBEFEN_Team")]
    class TeamContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_Team")
            {
                Form form = eventInfo.CurrentForm;
                FormDataDuplicator.Initialize(form);

                if (eventInfo.ItemUID == "teamMemMtx")
                {
                    // The shared matrix collection is set up once; later right-clicks go straight
                    // to building the menu.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }

                    // InitializeContextMenu receives menu 1280 by reference as its starting item.
                    SAPbouiCOM.MenuItem startMenuItem = ConnectionHolder.Application.Menus.Item("1280");

                    MatrixContextMenuManager.InitializeContextMenu(form.TypeEx, eventInfo, ref startMenuItem);
                }
            }


        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_Team")
            {
                Form form = eventInfo.CurrentForm;
                FormDataDuplicator.Dispose(formTypeEx);
            }
        }
    }
}
