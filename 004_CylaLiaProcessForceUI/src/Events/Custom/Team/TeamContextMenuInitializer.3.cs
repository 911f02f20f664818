/*
 * Prepares right-click handling for the DORBEFEN_Team form type only. Before the menu opens, it
 * initializes form data duplication for the form. When the team member matrix was clicked, it also
 * builds that matrix's context menu from menu item "1280". After the right-click, it disposes the
 * duplicator state for the form type.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.Application.Constants.Resources.Common;

using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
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
                SAPbouiCOM.Form form = eventInfo.CurrentForm;

                FormDataDuplicator.Initialize(form);

                // Only the team member matrix gets the matrix context menu; other items on the
                // form get only duplicator initialization.
                if (eventInfo.ItemUID == "teamMemMtx")
                {
                    // The shared matrix collection is built on the first matrix right-click and
                    // reused afterwards.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized) MatrixContextMenuManager.InitializeMatrixCollection();

                    MenuItem menu=ConnectionHolder.Application.Menus.Item("1280");

                    MatrixContextMenuManager.InitializeContextMenu(form.TypeEx, eventInfo,ref menu);
                }
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_Team")
            {
                SAPbouiCOM.Form form = eventInfo.CurrentForm;

                // Dispose is keyed by form type, whereas Initialize received the form object
                // itself.
                FormDataDuplicator.Dispose(formTypeEx);
            }
        }
    }
}
