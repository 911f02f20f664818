/*
 * Adds the controls from an XML layout to the User Defaults form, type "153", before it loads, and
 * lays out the added label and combo box. They are first placed under items "39" and "36". Both
 * are then moved to a single row above item "91".
 */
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

namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    [EnableEvent("153")]
    class UsersDefaultsEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {

            Tools.FormUpdater.Engine.FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\UsersDefaults\\DORBEFEN_UsersDefaults.xml", "User Defaults");
            Utils.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProLbl"), itemEvent.CurrentForm.Items.Item("39"), shiftLeftBy: true, shiftTopBy: true);
            Utils.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProCbx"), itemEvent.CurrentForm.Items.Item("36"), shiftLeftBy: true, shiftTopBy: true);
            Item stdProLbl = itemEvent.CurrentForm.Items.Item("stdProLbl");
            // Places the label above item "91" by that item's height plus one: Top 200 and Height
            // 14 give 185.
            stdProLbl.Top = itemEvent.CurrentForm.Items.Item("91").Top - itemEvent.CurrentForm.Items.Item("91").Height - 1;
            // The combo box takes the label's final Top so the two stay on one line.
            itemEvent.CurrentForm.Items.Item("stdProCbx").Top = stdProLbl.Top;

        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Checks the numeric FormType, which matches the "153" used by the attribute.
            if (itemEvent.FormType == 153)
                return true;
            return false;
        }
    }
}
