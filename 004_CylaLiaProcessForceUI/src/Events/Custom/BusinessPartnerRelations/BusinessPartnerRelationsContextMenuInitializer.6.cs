/*
 * Prepares the context menu for the relations matrix item iprBPRel on a DORBEFEN_BPRel form.
 * Before the menu opens, the shared matrix collection is set up if needed. The application menu
 * with id "1280" is then passed to MatrixContextMenuManager, which builds the context menu entries
 * that the menu click handler later reacts to.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.Connection;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations
{
    [EnableEvent("DORBEFEN_BPRel")]
    internal class BusinessPartnerRelationsContextMenuInitializer : ApplicationRightClickEvent
    {
        #region ApplicationRightClickEvent Members

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_BPRel" && eventInfo.ItemUID == "iprBPRel")
            {
                // The collection is built on the first matching right-click and reused after that.
                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    MatrixContextMenuManager.InitializeMatrixCollection();
                var activeMenu = ConnectionHolder.Application.Menus.Item("1280");
                MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref activeMenu);
            }
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_ItemPrp")
            {
                ConnectionHolder.Application.Menus.Item("1280");
            }
        }

        #endregion
    }
}
