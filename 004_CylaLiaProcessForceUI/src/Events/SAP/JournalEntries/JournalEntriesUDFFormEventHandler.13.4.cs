/*
 * Handles item events for the form type named in the EnableEvent attribute by overriding five
 * print, print-data and right-click callbacks of ApplicationItemEvent, each with an empty body, so
 * these events reach this handler but cause no work.
 */
using System;
using CylaLia.ProcessForce.Forms;
using CylaLia.ProcessForce.Forms.PFForm;
using CylaLia.ProcessForce.UI.FormManagers;
using CylaLia.ProcessForce.UserValidation;
using CylaLia.CapacityCalendarControl;
using CylaLia.Core.DateTools;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using PFSettings = CylaLia.ProcessForce.Configuration.Settings;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Forms.CustomForms.JournalEntries;
using CylaLia.Core.UI.Events.Exceptions;
using EventArgs = CylaLia.Core.UI.Events.EventArgs;


namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler:ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls the base method, so any base implementation of these
        /// events is skipped for this form.
        /// </summary>
        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// The right-click handlers leave itemEvent unchanged even though it is passed by ref.
        /// </summary>
        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
