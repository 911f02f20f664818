/*
 * Handles item events for the form selected by the EnableEvent attribute by deriving from
 * ApplicationItemEvent and overriding its form-data-update, deactivate and key-down callbacks.
 * Every override has an empty body, so this class adds no behavior of its own.
 */
using System.Data.Odbc;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.Core.UI.Events.EventArgs.Item;
using CylaLia.Core.UI.Events.EventArgs.Menu;
using CylaLia.Core.Helpers;
using SAPbouiCOM;
using CylaLia.Core.UI.Events.EventArgs.UserEvents;
using CylaLia.ProcessForce.Forms;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.Models;
using CylaLia.Core;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Logging;
using CylaLia.Core.BackgroundTaskManager;
using CylaLia.ProcessForce.API.Documents.ProductionOrders;
using CylaLia.Core.DI.Database.Settings;
using CylaLia.ProcessForce.UI.Events.MAN.ProductionOrderPlanning.PostPlanning;
using System.Resources;
using Newtonsoft.Json;
using CylaLia.ProcessForce.Models.PostPlanning;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.Core.DI.COM;
using CylaLia.ProcessForce.Models.UDO;
using CylaLia.Core.DI;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The string passed to EnableEvent is kept exactly as written and not built from any other
    /// value here.
    /// </summary>
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {


        #region UDFItemEvent

        /// <summary>
        /// itemEvent is passed by ref, so a change made to it here would be seen by the caller
        /// after return; neither data-update body reads or changes it.
        /// </summary>
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        #endregion

        #region FormEvents

        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Key-down is the only event here overridden for the After stage alone, with no matching
        /// Before override.
        /// </summary>
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        #endregion
    }
}
