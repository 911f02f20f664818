/*
 * Disables item "234000004" on form type "998" while that form loads, but only when the shared
 * flag ProcessForceMenuEventHandler.DisableUIControl is set. The flag is cleared after one use, so
 * later loads of the form are left alone. HandleEvent limits the handler to that form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM.Framework;
using CylaLia.ProcessForce.UI.Events.Global;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.SAP.FormSettings
{
    [EnableEvent("998")]
    class FormSettingsEventHandler : ApplicationItemEvent
    {
        public FormSettingsEventHandler()
        {
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The flag is reset in the finally block even if disabling throws, so one setting of
            // the flag affects exactly one load of this form.
            if (ProcessForceMenuEventHandler.DisableUIControl)
            {
                var form = itemEvent.CurrentForm;
                var items = form.Items;

                var searchMenu = items.Item("234000004");

                try
                {
                    searchMenu.Enabled = false;
                }
                finally
                {
                    ProcessForceMenuEventHandler.DisableUIControl = false;
                    Memory.ReleaseComObject(searchMenu);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(form);
                }
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "998";
        }
    }
}
