/*
 * Disables one item on forms of type "998" as they load, but only while the shared
 * DisableUIControl flag on ProcessForceMenuEventHandler is set; the flag is then cleared, so it
 * affects a single load.
 */
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.FormSettings
{
    [EnableEvent("998")]
    internal class FormSettingsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public FormSettingsEventHandler()
        { }

        public override void OnFormLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (UI.Events.Global.ProcessForceMenuEventHandler.DisableUIControl)
                {
                    Form ProcessSettingsForm = itemEvent.CurrentForm;
                    Items items = ProcessSettingsForm.Items;
                    Item item = items.Item("234000004");
                    try
                    {
                        item.Enabled = false;
                    }
                    finally
                    {
                        // Cleared in finally so the flag is consumed even if disabling the item
                        // throws.
                        UI.Events.Global.ProcessForceMenuEventHandler.DisableUIControl = false;
                        // COM wrappers are released child-first: the item, then its collection,
                        // then the form.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ProcessSettingsForm);
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Limits handling to form type "998", the same type named in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent) => itemEvent.FormTypeEx == "998";
    }
}
