/*
 * Handles every item event and reacts only when a form of type "0" loads. It joins the captions of
 * items "7" and "1000001" and compares them case-insensitively with the database-structure-changed
 * message. On a match it clears the UDO representation provider.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.InternalShema;
using CylaLia.ProcessForce.UI.Events.Global;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Global
{
    internal class GlobalApplicationItemEventHandler : ApplicationItemEvent
    {
        private void OpenItemMasterData(string itemCode)
        {
            var MenuID = "3073";
            ConnectionHolder.Application.Menus.Item(MenuID).Activate();
            var frm = ConnectionHolder.Application.Forms.ActiveForm;
            // The form stays frozen while item "5" is filled and is unfrozen before item "1" is
            // clicked.
            frm.Freeze(true);
            var itemCodeItem = frm.Items.Item("5").Specific as EditText;
            if (itemCodeItem == null)
            {
                throw new ArgumentNullException(nameof(itemCodeItem));
            }

            itemCodeItem.Value = itemCode;

            var addButton = frm.Items.Item("1");
            frm.Freeze(false);
            addButton.Click(BoCellClickType.ct_Regular);
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.FormTypeEx == "0")
            {
                try
                {
                    if ((ConnectionHolder.Application.Forms.Item(FormUID).Items.Item("7").Specific.Caption + " "
                    + ConnectionHolder.Application.Forms.Item(FormUID).Items.Item("1000001").Specific.Caption).Trim().ToLower() == ProcessForceStatusBarEventHandler.DataBaseStructureWasChanged.Trim().ToLower())
                    {
                        UDORepresentation.GetRepresentationProvider(string.Empty).Clear();
                    }
                }
                catch { }
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Every item event is accepted; the form type is filtered inside OnFormLoadAfter.
            return true;
        }
    }
}
