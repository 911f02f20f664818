/*
 * Overrides five after-event hooks of ApplicationItemEvent: report edit, choose from list, right
 * click, menu click and form data add. Each override hands the form ID and the event, by
 * reference, to the base handler.
 */
using CylaLia.Core.UI.Events;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The base call sits outside the try, so an exception it throws never reaches this
            // catch.
            base.OnEditReportAfter(FormUID, ref itemEvent);
            try
            {
                
            }
            catch (Exception ex)
            {
                // A bare throw rethrows with the original stack trace kept.
                throw;
            }
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The event is passed by reference, so changes the base makes to it remain visible
            // here.
            base.OnChooseFromListAfter(FormUID, ref itemEvent);
            try
            {                
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnRightClickAfter(FormUID, ref itemEvent);
            try
            {                
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMenuClickAfter(FormUID, ref itemEvent);
            try
            {
                
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Same pattern: base first, then the guarded block.
            base.OnFormDataAddAfter(FormUID, ref itemEvent);
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
