/*
 * Extends form type 153 as it loads by merging items from an XML definition. It then places the
 * added label and combo box relative to the form's existing items. All of the layout work happens
 * in OnFormLoadBefore, and HandleEvent limits handling to that numeric form type.
 */
using CylaLia.Core.DI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Events.Factories;
using CylaLia.ProcessForce.UI.Events.SAP.Common;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Administration.Database.Tables.Collections;
using CylaLia.ProcessForce.Administration.Database.Tables.UserTables;
using CylaLia.ProcessForce.APIImplementation.Functions.ExecutionContexts.ProductionOrder;
using CylaLia.ProcessForce.CommonDefaults;
using CylaLia.ProcessForce.Database.Tools;
using CylaLia.ProcessForce.Tools.AutoNumbering;
using CylaLia.ProcessForce.Tools.FormUpdater.AdditionalFunctions;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.ProcessForce.UI.Controllers.ProductionOrder;
using CylaLia.ProcessForce.UI.FormXMLs.Core.Common;
using CylaLia.ProcessForce.UI.FormXMLs.Core.Common.Enum;
using CylaLia.ProcessForce.UI.FormXMLs.Core.ProductionOrder;
using CylaLia.ProcessForce.UI.FormXMLs.Core.WastageDocuments.Common;
using CylaLia.ProcessForce.UI.MDAndInventoryDocsForms.Core;
using CylaLia.ProcessForce.UI.MDAndInventoryDocsForms.Definitions;
using CylaLia.ProcessForce.UI.Matrioshka.DataProxy;


namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    [EnableEvent("153")]
    internal class UsersDefaultsEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(String FormUID,
                                              ref PItemEvent itemEvent)
        {
            // This must run before the positioning below, because stdProLbl and stdProCbx are
            // looked up by UID straight after it and must already exist on the form.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\UsersDefaults\\DORBEFEN_UsersDefaults.xml", "User Defaults");

            ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProLbl"), itemEvent.CurrentForm.Items.Item("39"), true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProCbx"), itemEvent.CurrentForm.Items.Item("36"), true, true);
            var item = itemEvent.CurrentForm.Items.Item("stdProLbl");
            // Item 91's Top minus its Height minus 1 gives the label's Top. For example, with 91
            // at Top 200 and Height 15, the label's Top becomes 184. This replaces any Top set by
            // the positioning call above.
            item.Top = itemEvent.CurrentForm.Items.Item("91").Top - itemEvent.CurrentForm.Items.Item("91").Height - 1;
            // The combo box gets the same Top as the label, so the pair stays on one row.
            itemEvent.CurrentForm.Items.Item("stdProCbx").Top = item.Top;
        }

        public override void OnComboSelectAfter(String FormUID,
                                          ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            var result = itemEvent.FormType == 153;
            return result;
        }
    }
}
