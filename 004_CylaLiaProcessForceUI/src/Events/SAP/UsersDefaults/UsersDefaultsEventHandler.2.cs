/*
 * Adjusts form type 153 just before it loads. An XML layout titled "User Defaults" is merged in
 * through FormUpdater. The items stdProLbl and stdProCbx are then placed under items 39 and 36,
 * and finally lifted to sit just above item 91. HandleEvent limits the handler to that form by its
 * numeric FormType.
 */
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults

{
    [EnableEvent("153")]
    class UsersDefaultsEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, @"UI\Forms\SAP\UsersDefaults\DORBEFEN_UsersDefaults.xml", "User Defaults");
                ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProLbl"), itemEvent.CurrentForm.Items.Item("39"));
                ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProCbx"), itemEvent.CurrentForm.Items.Item("36"));
                Item stdProLbl = itemEvent.CurrentForm.Items.Item("stdProLbl");
                // The label ends one unit above item 91's Top and is offset by item 91's height;
                // with 91 at Top 200 and Height 14, the label's Top becomes 185. This replaces the
                // vertical placement set above, and the combo takes the same Top so both share one
                // row.
                stdProLbl.Top = itemEvent.CurrentForm.Items.Item("91").Top - itemEvent.CurrentForm.Items.Item("91").Height - 1;
                itemEvent.CurrentForm.Items.Item("stdProCbx").Top = stdProLbl.Top;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool Result;
            try
            {
                Result = itemEvent.FormType == 153;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            return Result;
        }
    }
}
