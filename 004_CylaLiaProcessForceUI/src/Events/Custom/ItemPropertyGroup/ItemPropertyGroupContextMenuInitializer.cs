/*
 * Prepares the matrix context menu when the user right-clicks the ipgSubMtx matrix on the
 * DORBEFEN_ItemPrpGrp form. The manager's shared matrix collection is built lazily on the first
 * such click. The application menu 1280 is then passed by reference to the manager as the holder
 * for the context menu entries.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers.Context;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    /// <summary>
    /// Provides context menu initialization before it's creation for PForm Item Property Group.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    [Log(IsEnabled = BooleanDefault.OnDebug)]
    class ItemPropertyGroupContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <inheritdoc />
        public override void OnRightClickBefore(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // The form type is checked here as well as through the EnableEvent attribute, so right
            // clicks on other forms do nothing.
            if (formTypeEx == "DORBEFEN_ItemPrpGrp")
            {
                var form = eventInfo.CurrentForm;
                if (eventInfo.ItemUID == "ipgSubMtx")
                {
                    // The collection is static state on the manager, so this flag keeps it from
                    // being rebuilt on later right clicks.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }

                    // The menu item is passed by ref, so InitializeContextMenu may replace the
                    // local reference.
                    MenuItem menuItemHolder = ConnectionHolder.Application.Menus.Item("1280");
                    MatrixContextMenuManager.InitializeContextMenu(form.TypeEx, eventInfo,
                        ref menuItemHolder);
                }
            }
        }

        /// <inheritdoc />
        public override void OnRightClickAfter(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo,
            bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
