/*
 * Handles item events for the form identified by the EnableEvent value by deriving from
 * ApplicationItemEvent and overriding five matrix callbacks with empty bodies, so this handler
 * takes no action on them.
 */
using System.Collections.Concurrent;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.AddOns;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.Application;
using CylaLia.ProcessForce.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using IForm = CylaLia.ProcessForce.Forms.IForm;


namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// PostSharp logs exceptions raised in this class's members, with the log level set to Trace.
    /// </summary>
    [LogExceptions]
    [LogLevel(LogLevel.Trace)]
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler: ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls the base method, so any base-class behaviour for these
        /// matrix events is replaced.
        /// </summary>
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }
    }
}
