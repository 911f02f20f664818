/*
 * Declares an item-event handler class bound through its EnableEvent attribute to "-392". It
 * overrides the menu-click, picker-click and after-print hooks of ApplicationItemEvent, and every
 * override has an empty body, so this class runs no code for these events.
 */
using System;
using System.Data.Common;

using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

using NLog;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Services.Implementations;
using CylaLia.Core.Services.Contracts;

using CylaLia.Core.DI;
using Language = CylaLia.ProcessForce.UI.InfrastructureInitializer;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// The menu-click overrides, both after and before, do nothing.
        /// </summary>
        public override void OnMenuClickAfter(String FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMenuClickBefore(String FormUID, ref PItemEvent itemEvent)
        {
        }
        /// <summary>
        /// The picker-click overrides, both after and before, are also empty.
        /// </summary>
        public override void OnPickerClickedAfter(String FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnPickerClickedBefore(String FormUID, ref PItemEvent itemEvent)
        {

        }
        /// <summary>
        /// OnPrintAfter is the only print hook overridden here, and it is empty as well.
        /// </summary>
        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
