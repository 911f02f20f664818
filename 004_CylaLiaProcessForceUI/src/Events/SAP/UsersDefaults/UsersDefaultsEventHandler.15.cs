/*
 * Adds the DORBEFEN_UsersDefaults.xml layout to the form with type 153 before it loads, then
 * places the items stdProLbl and stdProCbx next to the form's existing items. HandleEvent limits
 * handling to that numeric form type, and OnFormLoadBefore does the layout work.
 */
using CylaLia.Core.Common;
using CylaLia.Core.Settings.Model;
using CylaLia.Core.Settings.Persistentor.BaseTypes;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms.UDO.BaseClasses;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
 using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

using PostSharp.Patterns.Common;
using PostSharp.Patterns.Common.Tools;
using PostSharp.Patterns.Diagnostics.RecordBuilders;
using PostSharp.Extensibility;


namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    [EnableEvent("153")]
    class UsersDefaultsEventHandler : ApplicationItemEvent
    {
        [LogAdvice(prefix:"debug", message:"{FormUID} - {itemEvent}", scope:LoggingScope.ExecutionTime, level: LogLevel.Trace)]
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // This runs before the positioning below, which looks up stdProLbl and stdProCbx by
            // UID.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\UsersDefaults\\DORBEFEN_UsersDefaults.xml", "User Defaults");


            // Both calls copy width and left edge from items 39 and 36; the Top they set is
            // replaced further down.
            ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProLbl"), itemEvent.CurrentForm.Items.Item("39"), syncWidth: true, syncLeftPosition: true);
            ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProCbx"), itemEvent.CurrentForm.Items.Item("36"), syncWidth: true, syncLeftPosition: true);

            Item item = itemEvent.CurrentForm.Items.Item("stdProLbl");
            // Places the label one height of item 91 plus one pixel above that item. With 91 at
            // Top 200 and Height 15, the label gets Top 184.
            item.Top = itemEvent.CurrentForm.Items.Item("91").Top - itemEvent.CurrentForm.Items.Item("91").Height - 1;
            // The combo box takes the label's final Top so both sit on one row, which is why this
            // line follows the one above.
            itemEvent.CurrentForm.Items.Item("stdProCbx").Top = item.Top;
        }

        [LogAdvice(prefix: "debug", message: "{FormUID} - {itemEvent}", scope: LoggingScope.ExecutionTime, level: LogLevel.Trace)]
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        [LogAdvice("debug", message:"{itemEvent}", scope:LoggingScope.ExecutionTime|LoggingScope.ReturnValue)]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormType == 153;
        }
    }
}
