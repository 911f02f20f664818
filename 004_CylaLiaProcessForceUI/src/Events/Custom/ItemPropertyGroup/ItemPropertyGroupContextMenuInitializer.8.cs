/*
 * Prepares the matrix context menu when the user right-clicks the ipgSubMtx item on a
 * DORBEFEN_ItemPrpGrp form. The manager's shared matrix collection is initialized on first use.
 * Menu 1280 is then fetched from the application and passed by reference to InitializeContextMenu,
 * along with the form type and the click info.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    class ItemPropertyGroupContextMenuInitializer : ApplicationRightClickEvent
    {
        [Log]
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_ItemPrpGrp")
                {
                    Form form = (Form)eventInfo.CurrentForm;
                    if (eventInfo.ItemUID == "ipgSubMtx")
                    {
                        // The collection is built only on the first right-click that reaches here,
                        // and later right-clicks reuse it.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        }

                        var menuItem = ConnectionHolder.Application.Menus.Item("1280");
                        MatrixContextMenuManager.InitializeContextMenu(form.TypeEx, eventInfo, ref menuItem);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing is done after the right-click, since all setup happens in the before-event.
        /// </summary>
        [Log]
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
