/*
 * Handles SAP item events only for forms whose FormTypeEx is "-392". Before printing, it clicks
 * item "PF_LID_3" on the active form. The print-data and right-click-after handlers only call the
 * base class inside a try block, and every exception in them goes to
 * ExceptionHandler.RegisterError instead of propagating.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Menu;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    internal partial class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Empty override: the base implementation is not called for this event, and likewise for
        /// the two validate handlers below.
        /// </summary>
        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Ordinal, case-sensitive match, so "392" without the sign returns false and the event
            // is not handled.
            return itemEvent.FormTypeEx.Equals("-392");
        }

        private void SetMatrixData(List<ChooseFromListValue> cflValues, string formUID)
        {
        }

        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                base.OnPrintBefore(FormUID, ref itemEvent);


                // Uses whichever form is active at this moment, not the form identified by
                // FormUID; any failure in the lookup or click is caught below.
                CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm.Items.Item("PF_LID_3").Click();
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the base behaviour runs, wrapped so its exceptions are registered rather
                // than thrown.
                base.OnPrintDataAfter(FormUID, ref itemEvent);



            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                base.OnPrintDataBefore(FormUID, ref itemEvent);



            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                base.OnRightClickAfter(FormUID, ref itemEvent);


            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
    }
}
