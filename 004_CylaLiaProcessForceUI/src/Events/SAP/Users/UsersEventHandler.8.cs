/*
 * Extends form type 20700 before it loads. OnFormLoadBefore merges extra items from an XML layout
 * file into the form, places the stdProLbl label and stdProCbx combo box near existing items, and
 * then aligns both vertically just below item 1320000001. HandleEvent makes the handler respond
 * only to form type 20700. The combo-select hook is empty.
 */
using System;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.SystemObjects;
using CylaLia.Core.UI;
using SAPbouiCOM;
using CylaLia.Core;
using CylaLia.Core.DI;
using CylaLia.Core.UI.Tools.BubbleEvents;
using System.Windows.Forms;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Common.FormUtils;
using CylaLia.ProcessForce.UI.Events.MenuItems;
using System.Xml.Serialization;
using CylaLia.Core.UI.Models;
using CylaLia.Core.UI.Events.Args;
using CylaLia.Core.UI.Interfaces;
using CylaLia.Core.Diagnostic;
using CylaLia.Core.UI.PublishEvent;
using CylaLia.ProcessForce.Models.User;
using CylaLia.ProcessForce.UI.Common.DefaultUDO;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    /// <summary>
    /// The same type id that HandleEvent checks against FormType.
    /// </summary>
    [EnableEvent("20700")]
    class UsersEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The item lookups below expect stdProLbl and stdProCbx to exist, so they rely on
                // this update having run first.
                FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\Users\\DORBEFEN_Users.xml", "Users - Setup");
                // The label goes under item 8 and the combo under item 18.
                ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProLbl"), itemEvent.CurrentForm.Items.Item("8"), true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProCbx"), itemEvent.CurrentForm.Items.Item("18"), true, true);
                // Only Top is overwritten, so other placement from the calls above stays. If
                // 1320000001 has Top 100 and Height 14, both items get Top 115.
                itemEvent.CurrentForm.Items.Item("stdProLbl").Top = itemEvent.CurrentForm.Items.Item("1320000001").Top + itemEvent.CurrentForm.Items.Item("1320000001").Height + 1;
                itemEvent.CurrentForm.Items.Item("stdProCbx").Top = itemEvent.CurrentForm.Items.Item("1320000001").Top + itemEvent.CurrentForm.Items.Item("1320000001").Height + 1;
            }
            catch (Exception ex)
            {
                // A bare throw rethrows the exception with its original stack trace.
                throw;
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // This hook has an empty body, so selecting a combo item does nothing here.
            try
            {

            }
            catch(Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool result = false;

            try
            {
                // The result is true only for form type 20700.
                result = (itemEvent.FormType == 20700);
            }
            catch (Exception ex)
            {
                throw;
            }

            return result;
        }
    }
}
