/*
 * Handles print, print-data and right-click item events for the form named in the class attribute,
 * through five overrides of the base event class whose try blocks are all empty. None of them
 * calls the base implementation, so any base behaviour for these events is replaced, and no
 * exception is raised or swallowed here.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Licensing;
using CylaLia.ProcessForce.Menu;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using System;


namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]   //Journal
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        #region Regular methods

        /// <summary>
        /// The try block is empty, so the handler returns at once and leaves itemEvent unchanged.
        /// </summary>
        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception Ex)
            {
                // A bare throw rethrows the caught exception with its original stack trace, so the
                // catch never hides a failure.
                throw;
            }
            finally
            {
            }
        }
        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception Ex)
            {
                throw;
            }
            finally
            {

            }
        }
        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception Ex)
            {
                throw;
            }
            finally
            {

            }
        }
        /// <summary>
        /// Both right-click handlers follow the same empty try, rethrow and finally pattern as the
        /// print handlers.
        /// </summary>
        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception Ex)
            {
                throw;
            }
            finally
            {

            }
        }
        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception Ex)
            {
                throw;
            }
            finally
            {

            }
        }
        #endregion
    }
}
