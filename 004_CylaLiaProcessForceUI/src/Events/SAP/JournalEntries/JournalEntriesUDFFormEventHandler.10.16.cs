/*
 * Handles matrix events for the form type named in the EnableEvent attribute. The before-stages of
 * both collapse and link presses go to the shared MatrixLink_Pressed routine. After a link press,
 * the handler records the pressed row and then opens the form. After the matrix loads, it
 * recomputes the total sum.
 */
using CylaLia.Core.BaseForms.Options;
using CylaLia.Core.Common;
using CylaLia.Core.DI;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Models.PostedJournalEntries;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CFL = CylaLia.ProcessForce.Models.PostedJournalEntries.CFLManager;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    partial class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {

        /// <summary>
        ///     It triggers MatrixLink_Pressed event in case if linked subform is opened
        /// </summary>
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // A collapse press reuses the link-press handling, so both actions take the same path.
            MatrixLink_Pressed(FormUID, ref itemEvent);
        }

        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = this.GetUserForm(FormUID);
            // Stores one less than the event row, so row 3 gives 2, before OpenForm runs, so the
            // value is already set when the form opens.
            form.GetUserDataSource().SetValue(ItemCreator.JEUDFMandatoryList.Columns.LineNumber, itemEvent.Row - 1);
            FormManager.OpenForm(FormUID);
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            MatrixLink_Pressed(FormUID, ref itemEvent);
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs after loading so the total covers the rows just loaded.
            this.UpdateTotalSum(FormUID);
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }

}
