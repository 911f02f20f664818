/*
 * Reacts to SAP Business One UI item events. After a form of type "0" loads, it joins the captions
 * of two of its items and compares them with a known database-structure-changed message; on a
 * match it clears the representation provider obtained for an empty key. A private helper opens
 * the item master data form for a given code and submits it.
 */
#region

using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Events.Base;
using CylaLia.Core.UI.Events.Interfaces;
using CylaLia.ProcessForce.API.Core.InternalShema;
using PostSharp.Patterns.Diagnostics;

#endregion

namespace CylaLia.ProcessForce.UI.Events.Global
{
    [Log]
    internal class GlobalApplicationItemEventHandler : ApplicationItemEvent
    {
        private void OpenItemMasterData(string itemCode)
        {
            // Activating menu "3073" is expected to make its form the active one, which the next
            // line reads.
            ConnectionHolder.Application.Menus.Item("3073").Activate();
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            form.Freeze(true);
            var itemCodeItem = form.Items.Item("5").Specific as SAPbouiCOM.EditText;
            if (itemCodeItem is null)
            {
                throw new ArgumentNullException(nameof(itemCodeItem));
            }

            itemCodeItem.Value = itemCode;
            SAPbouiCOM.Item okButton = form.Items.Item("1");
            form.Freeze(false);
            okButton.Click(SAPbouiCOM.BoCellClickType.ct_Regular);
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.FormTypeEx == "0")
            {
                // Any failure reading items "7" or "1000001", such as a form lacking them, is
                // swallowed, so the event passes unchanged.
                try
                {
                    dynamic calcCon =
                        ConnectionHolder.Application.Forms.Item(FormUID)
                            .Items.Item("7").Specific;
                    dynamic calcSavedConsumption =
                        ConnectionHolder.Application.Forms.Item(FormUID)
                            .Items
                            .Item("1000001").Specific;
                    // Both sides are trimmed and lower-cased, so the match ignores case and outer
                    // whitespace.
                    if ((calcCon.Caption + " " + calcSavedConsumption.Caption).Trim().ToLower()
                        .Equals(ProcessForceStatusBarEventHandler.DataBaseStructureWasChanged.Trim().ToLower()))
                    {
                        UDORepresentation.GetRepresentationProvider(string.Empty).Clear();
                    }
                }
                catch
                {
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true for every item event.
            return true;
        }
    }
}
