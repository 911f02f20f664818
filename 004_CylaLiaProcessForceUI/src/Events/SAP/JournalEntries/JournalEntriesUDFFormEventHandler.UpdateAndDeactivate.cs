using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Extensions;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The handler receives events only for the form type named in this attribute; changing the
    /// string stops these overrides from being called for this screen.
    /// </summary>
    partial class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Occures after action Data Load/Add/Find/Update/Delete on SAP form
        /// </summary>
        /// <remarks>This procedure IS MANDATORY</remarks>
        /// <param name="FormUID">SAP UID of the form in which table next event occured</param>
        /// <param name="itemEvent">SAP itemEvent object</param>
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The body is left empty so the data load, add, find, update and delete actions keep
            // the screen's own behaviour, and itemEvent is passed back unchanged.
            return;
        }

        /// <summary>
        /// Occures before action Data Load/Add/Find/Update/Delete on SAP form
        /// </summary>
        /// <remarks>This procedure IS MANDATORY</remarks>
        /// <param name="FormUID">SAP UID of the form in which table next event occured</param>
        /// <param name="itemEvent">SAP itemEvent object</param>
        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The body is left empty and itemEvent is not touched, so the action is not blocked
            // before it runs.
            return;
        }

        /// <summary>
        /// Occures after form deactivation action
        /// </summary>
        /// <remarks>This procedure IS MANDATORY</remarks>
        /// <param name="FormUID">SAP UID of the form in which table next event occured</param>
        /// <param name="itemEvent">SAP itemEvent object</param>
        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The body is left empty so deactivation behaves as the screen does without this
            // add-on.
            return;
        }

        /// <summary>
        /// Occures before form deactivation action
        /// </summary>
        /// <remarks>This procedure IS MANDATORY</remarks>
        /// <param name="FormUID">SAP UID of the form in which table next event occured</param>
        /// <param name="itemEvent">SAP itemEvent object</param>
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            return;
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = SapFormSource.GetForm(FormUID);
            // Any null input, view mode or before-action phase returns here; past this guard the
            // method ends without further work.
            if (form == null || itemEvent == null || form.Type != SAP_FormTypesText.FORM_TYPE_PAYMENTS_RECEIPTS || form.Mode == BoFormMode.fm_VIEW_MODE || itemEvent.BeforeAction)
                return;
        }
    }
}
