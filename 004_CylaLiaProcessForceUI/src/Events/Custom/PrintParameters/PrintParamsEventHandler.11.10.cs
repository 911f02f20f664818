/*
 * Handles item events for a print-parameters form by overriding five after-event callbacks of
 * ApplicationItemEvent with empty bodies, so none of them changes the form or the event.
 */
using System.Security.Cryptography.X509Certificates;
using CylaLia.Core;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Events;
using System.Windows.Forms;
using CylaLia.Core.Constants;
using CylaLia.Core.DataBinding;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.ChooseFromLists;
using CylaLia.Core.UI.MessageBox;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    using PostSharp.Patterns.Diagnostics;

    /// <summary>
    /// The PostSharp Log aspect wraps this class's methods with logging.
    /// </summary>
    [Log]
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls its base method, so any base-class handling of these five
        /// events is skipped.
        /// </summary>
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
