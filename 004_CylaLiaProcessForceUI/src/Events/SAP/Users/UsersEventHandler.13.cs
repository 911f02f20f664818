/*
 * Adds the controls from an XML layout to the Users form, type "20700", before it loads, and lays
 * out the added label and combo box. stdProLbl and stdProCbx are first placed under items "8" and
 * "18". Their Top is then overridden so both sit just below item "1320000001".
 */
using CylaLia.Core.Service;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.CustomEvents;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Globals;
using CylaLia.ProcessForce.API.Initializers;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using Utils = CylaLia.Core.UI.Tools.ItemPositioning;

namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    [EnableEvent("20700")]
    class UsersEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {


            Tools.FormUpdater.Engine.FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\Users\\DORBEFEN_Users.xml", "Users - Setup");

            // Only the left position from this call survives, because Top is set again below.
            Utils.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProLbl"), itemEvent.CurrentForm.Items.Item("8"), shiftLeftBy: true, shiftTopBy: true);
            Utils.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProCbx"), itemEvent.CurrentForm.Items.Item("18"), shiftLeftBy: true, shiftTopBy: true);
            // Places the label one unit below the bottom of item "1320000001": Top 100 and Height
            // 14 give 115.
            itemEvent.CurrentForm.Items.Item("stdProLbl").Top = itemEvent.CurrentForm.Items.Item("1320000001").Top + itemEvent.CurrentForm.Items.Item("1320000001").Height + 1;
            itemEvent.CurrentForm.Items.Item("stdProCbx").Top = itemEvent.CurrentForm.Items.Item("1320000001").Top + itemEvent.CurrentForm.Items.Item("1320000001").Height + 1;
        }


        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Checks the numeric FormType rather than the string FormTypeEx.
            if (itemEvent.FormType == 20700)
                return true;
            return false;
        }
    }
}
