/*
 * Builds the context menu for the "ipgSubMtx" matrix when it is right-clicked on the item property
 * group form. MatrixContextMenuManager's shared collection is set up once, and the matrix entries
 * are then attached under the existing application menu "1280". The click handler in this
 * namespace later resolves those entries through the same manager.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    using System;

    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    using CylaLia.ProcessForce.API;
    using CylaLia.ProcessForce.UI.Events.Helpers;

    using PostSharp.Patterns.Diagnostics;

    using SAPbouiCOM;

    [Log(AttributePriority = 101)]
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    class ItemPropertyGroupContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_ItemPrpGrp")
                {
                    var form = eventInfo.CurrentForm;
                    if (eventInfo.ItemUID == "ipgSubMtx")
                    {
                        // The collection is set up lazily on the first right-click and reused
                        // after that, so later right-clicks do not rebuild it.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        }

                        // The parent is looked up as an existing menu by UID and passed by ref, as
                        // InitializeContextMenu requires.
                        MenuItem oParentMenu = ConnectionHolder.Application.Menus.Item("1280");
                        MatrixContextMenuManager.InitializeContextMenu(form.TypeEx, eventInfo, ref oParentMenu);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing needs to happen after the right-click for this form.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
