/*
 * Handles item events for the batch traceability PERT form. The back button opens the selection
 * criteria form, copies the item code, batch and system number into it, and then closes this form.
 * Resizing and activation both redraw the hosted chart control. Each redraw runs on a background
 * task after a short sleep, so the event handler returns without waiting for it.
 */
using System;
using System.Threading;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Gantt.Controls.Pert;
using SAPbouiCOM;
using Form = System.Windows.Forms.Form;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTraceability.Pert
{
    [EnableEvent("DORBEFEN_BTPert")]
    class BatchTraceabilityPertEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Only the "BackBtn" item is handled. Presses on any other item pass through unchanged.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "BackBtn")
            {
                // LoadForm returns the opened criteria form. Its fields are filled while this form
                // is still open, because this form is closed only after the three values are
                // copied.
                UserDataSources ds1 = FormDispatcher.Dispatch("DORBEFEN_BTCr").LoadForm().DataSources.UserDataSources;
                UserDataSources ds2 = itemEvent.CurrentForm.DataSources.UserDataSources;

                ds1.Item("ItemCode").ValueEx = ds2.Item("ItemCode").ValueEx;
                ds1.Item("Batch").ValueEx = ds2.Item("Batch").ValueEx;
                ds1.Item("SysNumber").ValueEx = ds2.Item("SysNumber").ValueEx;

                itemEvent.CurrentForm.Close();
            }
        }

        /// <summary>
        /// The chart item stays 35 pixels narrower and 90 pixels shorter than the form. For
        /// example, a 600x400 form gives a 565x310 chart.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var frm = itemEvent.CurrentForm;
                Item pertChrtItem = frm.Items.Item("PertChrt");
                pertChrtItem.Width = frm.Width - 35;
                pertChrtItem.Height = frm.Height - 90;

                ActiveX activeX = pertChrtItem.Specific;
                BatchTraceabilityHost control = (BatchTraceabilityHost)activeX.Object;
                // The try block only covers the lookup, the cast and starting the task. An
                // exception thrown later by control.Refresh inside the task is not caught by this
                // handler.
                var t = new System.Threading.Tasks.Task(() =>
                {
                    System.Threading.Thread.Sleep(150);
                    control.Refresh();

                });
                t.Start();
            }
            catch
            {
            }
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Hidden forms are skipped.
            if (itemEvent.CurrentForm.Visible)
                this.Refresh(itemEvent.CurrentForm);
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("DORBEFEN_BTPert");
        }

        /// <summary>
        /// Works like the resize path but does no sizing and sleeps 100 ms. Failures in the lookup
        /// or cast are silently ignored.
        /// </summary>
        private void Refresh(SAPbouiCOM.Form frm)
        {
            try
            {
                Item pertChrtItem = frm.Items.Item("PertChrt");
                ActiveX activeX = pertChrtItem.Specific;
                BatchTraceabilityHost control = (BatchTraceabilityHost)activeX.Object;
                var t = new System.Threading.Tasks.Task(() =>
                {
                    System.Threading.Thread.Sleep(100);
                    control.Refresh();

                });
                t.Start();
            }
            catch
            {

            }
        }
    }
}
