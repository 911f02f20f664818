/*
 * Extends the form of type 153 before it loads. FormUpdater applies an XML layout, and then the
 * "stdProLbl" label and "stdProCbx" combo are placed on one row just above item "91".
 * OnComboSelectAfter does nothing.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    [EnableEvent("153")]
	[TraceAspect(MethodLogOptions = TraceAspect.Extreeme)]
    internal class UsersDefaultsEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
 			try
            {
                // This runs before the lookups of "stdProLbl" and "stdProCbx" below, which read
                // from the updated form.
                FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, @"UI\Forms\SAP\UsersDefaults\DORBEFEN_UsersDefaults.xml", "User Defaults");
                ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProLbl"), itemEvent.CurrentForm.Items.Item("39"), true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProCbx"), itemEvent.CurrentForm.Items.Item("36"), true, true);

                var lb = itemEvent.CurrentForm.Items.Item("stdProLbl");
                // Only Top is overwritten here, so the helper's other placement is kept. Example:
                // if item "91" has Top 200 and Height 14, the label's Top becomes 185.
                lb.Top = itemEvent.CurrentForm.Items.Item("91").Top - itemEvent.CurrentForm.Items.Item("91").Height - 1;
                // The combo takes the label's Top so that the two sit on the same row.
                itemEvent.CurrentForm.Items.Item("stdProCbx").Top = lb.Top;
            }
            catch
            {
                throw;
            }
        }
		/// <summary>
		/// The empty body leaves combo selections on this form without any added handling.
		/// </summary>
		public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
			}
			catch
			{
				throw;
			}
		}

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // The numeric FormType is used here, while the attribute names the form as the
                // string "153".
                return (itemEvent.FormType == 153);
            }
            catch
            {
                throw;
            }
        }
        
    }
}
