/*
 * Handles item events for one form type registered through EnableEvent, overriding the menu-click,
 * picker-click and print-after hooks with empty bodies, so these events return without work here.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.SystemEvent;
using CylaLia.Core.DI.Application;
using CylaLia.Core.DI.Events;
using CylaLia.Core.UI;
using CylaLia.Core.Ifaces;
using CylaLia.Core;
using CylaLia.Core.BatchDataProcessing;
using SAPbouiCOM;
using System.Xml.Schema;
using System.Xml.Xsl;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Attributes.User;
using CylaLia.Core.UI.Attributes.Form;
using CylaLia.Core.DI.Database.SQL;
using CylaLia.ProcessForce.UdfEnums;
using CylaLia.ProcessForce.UdfControls;
using CylaLia.ProcessForce.UdfControls.Fields;
using CylaLia.Core.ComponentModel;
using CylaLia.ProcessForce.Attributes;
using CylaLia.ProcessForce.ComponentModel;
using SAPbobsCOM;
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The string argument goes to EnableEvent as written, and the class adds no filtering of its
    /// own.
    /// </summary>
    [EnableEvent("-392")]    
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Neither menu-click override touches itemEvent, so the ref argument returns to the caller
        /// unchanged.
        /// </summary>
        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Because the picker-click overrides never call base, any base-class behaviour for these
        /// events is replaced.
        /// </summary>
        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Print-after is the only print hook overridden, and it returns at once.
        /// </summary>
        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
