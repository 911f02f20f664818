/*
 * Subclasses ApplicationItemEvent and overrides five after-event callbacks for focus, combo
 * selection, click and double-click, each with an empty body. These events therefore end in this
 * class with no action taken.
 */
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Items.Base;
using CylaLia.ProcessForce.API.Items.Users;
using System.Windows.Forms;
using SapB1 = CylaLia.ProcessForce.API.Globals;
using SboCore = CylaLia.Core;
using SboUi = CylaLia.Core.UI;
using SboEvents = CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Licences.UserFeatures;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    [ExtremelyLogMethod(3, 7, 3, 5)]
    class PrintParamsEventHandler : SboEvents.ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls its base method, so any base-class handling of these five
        /// events is replaced by doing nothing.
        /// </summary>
        public override void OnGotFocusAfter(string FormUID, ref SboEvents.PItemEvent itemEvent)
        {
        }

        public override void OnLostFocusAfter(string FormUID, ref SboEvents.PItemEvent itemEvent)
        {
        }

        public override void OnComboSelectAfter(string FormUID, ref SboEvents.PItemEvent itemEvent)
        {
        }

        public override void OnClickAfter(string FormUID, ref SboEvents.PItemEvent itemEvent)
        {
        }

        public override void OnDoubleClickAfter(string FormUID, ref SboEvents.PItemEvent itemEvent)
        {
        }
    }
}
