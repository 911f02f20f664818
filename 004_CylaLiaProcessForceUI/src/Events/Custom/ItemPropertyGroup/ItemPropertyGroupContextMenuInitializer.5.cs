/*
 * Builds the matrix context menu when the user right-clicks on the item property group form. Only
 * right-clicks on item "ipgSubMtx" of a form whose type is "DORBEFEN_ItemPrpGrp" are handled. The
 * manager's matrix collection is set up on first use, and then the menu is built from menu "1280".
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    [Log]
    internal class ItemPropertyGroupContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_ItemPrpGrp")
                {
                    Form form = eventInfo.CurrentForm;
                    if (eventInfo.ItemUID == "ipgSubMtx")
                    {
                        // The flag is read through the type name, so it is shared state: setup
                        // runs on the first qualifying right-click and is skipped afterwards.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        }
                        MenuItem mnu = ConnectionHolder.Application.Menus.Item("1280");
                        // The menu is passed by reference, so the manager may replace the
                        // reference it was given.
                        MatrixContextMenuManager.InitializeContextMenu(form.TypeEx, eventInfo, ref mnu);
                    }
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// This handler does nothing, because all menu setup happens before the context menu opens.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
