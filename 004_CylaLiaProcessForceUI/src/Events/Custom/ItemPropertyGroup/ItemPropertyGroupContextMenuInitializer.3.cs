/*
 * Prepares the matrix context menu when the user right-clicks the "ipgSubMtx" matrix on the
 * "DORBEFEN_ItemPrpGrp" form. The manager's shared matrix collection is initialized on the first
 * such click only. Menu "1280" is then passed to MatrixContextMenuManager, the same manager that
 * the menu event handler in this namespace later uses to classify clicks.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    using CylaLia.Core.Connection;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    internal class ItemPropertyGroupContextMenuInitializer:ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent,
            string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_ItemPrpGrp")
                {
                  Form Form = (Form)eventInfo.CurrentForm;

                    if (eventInfo.ItemUID == "ipgSubMtx")
                    {
                        // The flag lives on the static manager, so every right-click after the
                        // first reuses the collection that was already built.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        }
                        // Passed by reference, so InitializeContextMenu can change or replace the
                        // menu object.
                        var MatrixContextMenu = ConnectionHolder.Application.Menus.Item("1280");
                        
                        MatrixContextMenuManager.InitializeContextMenu(Form.TypeEx, eventInfo,
                            ref MatrixContextMenu);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            
        }

        /// <summary>
        /// Does nothing, because all context menu setup happens in the before phase.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent,
            string formTypeEx)
        {
            try
            {
              
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
