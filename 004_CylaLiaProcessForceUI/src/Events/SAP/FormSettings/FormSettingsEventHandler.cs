/*
 * Disables item 234000004 on a type 998 form as it loads, but only when the flag on the shared
 * menu event handler is set, then clears the flag so it affects a single load.
 */
using CylaLia.Core.UI.Events;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.FormSettings
{
    [EnableEvent("998")]
    class FormSettingsEventHandler : ApplicationItemEvent
    {
        public FormSettingsEventHandler() : base()
        {
        }
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (Global.ProcessForceMenuEventHandler.DisableUIControl)
                {
                    var form = itemEvent.CurrentForm;
                    var items = form.Items;
                    var addbtn = items.Item("234000004");
                    try
                    {
                        addbtn.Enabled = false;
                    }
                    finally
                    {
                        // Clearing the flag in finally resets it even if disabling the item
                        // throws.
                        Global.ProcessForceMenuEventHandler.DisableUIControl = false;
                        // The COM references are released in reverse order of acquisition: item,
                        // collection, form.
                        Tools.Memory.ReleaseComObject(addbtn);
                        Tools.Memory.ReleaseComObject(items);
                        Tools.Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only type 998 forms reach this handler.
            return itemEvent.FormTypeEx == "998";
        }
    }
}
