/*
 * Drives a batch traceability chart form: a back button copies the item code, batch and system
 * number user data sources into the form loaded for "DORBEFEN_BTCr" and then closes this form.
 * Resizing stretches the "PertChrt" ActiveX item to the form, and both resizing and activation
 * start a delayed chart refresh on a background task. HandleEvent limits all of this to forms of
 * type "DORBEFEN_BTPert".
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.ProcessForce.Gantt.Controls.Pert;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTraceability.Pert
{
    [EnableEvent("DORBEFEN_BTPert")]
    class BatchTraceabilityPertEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the back button acts; every other pressed item passes through untouched.
                if (itemEvent.ItemUID == "BackBtn")
                {
                    var udsTh = FormDispatcher.Dispatch("DORBEFEN_BTCr").LoadForm().DataSources.UserDataSources;
                    UserDataSources uds = itemEvent.CurrentForm.DataSources.UserDataSources;

                    // The three values are read from this form before it is closed, since its data
                    // sources are the only source.
                    udsTh.Item("ItemCode").ValueEx = uds.Item("ItemCode").ValueEx;
                    udsTh.Item("Batch").ValueEx = uds.Item("Batch").ValueEx;
                    udsTh.Item("SysNumber").ValueEx = uds.Item("SysNumber").ValueEx;


                    itemEvent.CurrentForm.Close();
                }
            }
            catch
            {
                throw;
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var frm = itemEvent.CurrentForm;
                SAPbouiCOM.Item itm = frm.Items.Item("PertChrt");
                // Fixed margins keep the chart inside the form, so an 800 by 600 form gives a 765
                // by 510 chart.
                itm.Width = frm.Width - 35;
                itm.Height = frm.Height - 90;

                var ax = (ActiveX)itm.Specific;

                BatchTraceabilityHost control = (BatchTraceabilityHost)ax.Object;



                // The refresh runs on a thread pool task after a 150 millisecond pause, so the
                // resize handler returns without waiting for it.
                void a()
                {
                    System.Threading.Thread.Sleep(150);
                    control.Refresh();
                }
                var r = new System.Threading.Tasks.Task(a);
                r.Start();
            }
            catch { }
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Hidden forms are skipped.
                if (itemEvent.CurrentForm.Visible)
                {
                    Refresh(itemEvent.CurrentForm);
                }
            }
            catch { }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("DORBEFEN_BTPert");
        }

        /// <summary>
        /// Looks up the chart like the resize handler but leaves its size alone and waits 100
        /// milliseconds before refreshing.
        /// </summary>
        private void Refresh(SAPbouiCOM.Form frm)
        {
            try
            {
                SAPbouiCOM.Item itm = frm.Items.Item("PertChrt");
                var ax = (ActiveX)itm.Specific;
                BatchTraceabilityHost control = (BatchTraceabilityHost)ax.Object;


                void a()
                {
                    System.Threading.Thread.Sleep(100);
                    control.Refresh();
                }
                var task = new System.Threading.Tasks.Task(a);
                task.Start();
            }
            catch { }
        }
    }
}
