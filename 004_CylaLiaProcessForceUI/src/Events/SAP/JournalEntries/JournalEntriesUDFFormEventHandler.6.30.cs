/*
 * Declares an item-event handler, tied by its attribute to "-392", whose five overrides for form
 * data update, deactivate and key-down events all have empty bodies, so each such event arrives
 * here and returns without effect.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI;
using CylaLia.Core;
using CylaLia.Core.UI.UpdateObjects;
using SAPbouiCOM;
using CylaLia.Data.Properties;
using CylaLia.ProcessForce.Database.Create.UDT;
using CylaLia.Core.DI.Database.Tasks;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.UI.Documents;
using CylaLia.Core.Messages;
using CylaLia.ProcessForce.Configuration.Database;
using CylaLia.Core.Exceptions;
using System.Windows.Forms;
using CylaLia.Core.Helpers;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Both the before and after sides of a form data update are overridden empty.
        /// </summary>
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Deactivate is overridden for both phases, again with no body.
        /// </summary>
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Only the after phase of key-down is overridden in this class.
        /// </summary>
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
