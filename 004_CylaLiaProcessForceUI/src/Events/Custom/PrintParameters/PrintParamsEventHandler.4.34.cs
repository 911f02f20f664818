/*
 * Handles form events for the print-parameters form. Every override passes its event straight to
 * the base handler, and the close handler first clears a shared settings search form in one case.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Args;
using CylaLia.Core.UI.Menus;
using CylaLia.ProcessForce.UI.Forms.Settings;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.ProcessForce.UIUtility.Custom.Application;
using CylaLia.ProcessForce.UI.MenuCommands.Settings;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// The PostSharp Log aspect adds logging around this class's methods.
    /// </summary>
    [Log]
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Overrides the base handler without changing what it does.
        /// </summary>
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent) {
            base.OnFormDeactivateBefore(FormUID, ref itemEvent);
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The reset happens only when the application's form count is exactly one. With two or
            // more forms open, SettingsCommand.SearchForm is left as it is.
            if (ApplicationBusiness.Instance.Application.Forms.Count == 1)
            {
                SettingsCommand.SearchForm = default(SettingsSearchForm);
            }

            // The base handler runs after the reset check, whatever the form count.
            base.OnFormCloseBefore(FormUID, ref itemEvent);
        }

        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormResizeBefore(FormUID, ref itemEvent);
        }

        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormKeyDownBefore(FormUID, ref itemEvent);
        }

        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormMenuHighLightBefore(FormUID, ref itemEvent);
        }
    }
}
