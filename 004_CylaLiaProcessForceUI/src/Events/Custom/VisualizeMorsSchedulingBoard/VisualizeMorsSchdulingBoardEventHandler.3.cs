/*
 * Keeps the chart item "PertChrt" on forms whose extended type is "DORBEFEN_VisMorSch" sized to
 * its form and redrawn. HandleEvent decides which forms this handler claims. On activation or
 * resize of a visible form, the handler fetches the item and casts its ActiveX object to
 * VisualizeMorsSchedulingBoardHost. It then starts a background task that waits briefly and calls
 * Refresh on that control.
 */
using System;
using System.Windows.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Items.Operations;
using CylaLia.ProcessForce.Events.Core;
using CylaLia.ProcessForce.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;
using Form = SAPbouiCOM.Form;
using System.Threading.Tasks;
using CylaLia.ProcessForce.Gantt.Controls.Pert;
using CylaLia.ProcessForce.Gantt.Controls;

namespace CylaLia.ProcessForce.UI.Events.Custom.VisualizeMorsSchedulingBoard
    {
    [EnableEvent("DORBEFEN_VisMorSch")]
    public class VisualizeMorsSchdulingBoardEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
        {
        [Log]
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
            {
            // Hidden forms are skipped, so no chart lookup or refresh happens until the form is
            // shown.
            if (itemEvent.CurrentForm.Visible)
                {
                    RefreshPert(itemEvent.CurrentForm);
                }
            }
        private void RefreshPert(Form frm)
            {
            // Any exception here is swallowed, for example when the form has no "PertChrt" item or
            // its object is not a VisualizeMorsSchedulingBoardHost, so activation continues
            // normally.
            try
                {
                var mopItem = frm.Items.Item("PertChrt");
                ActiveX activex = mopItem.Specific;
                VisualizeMorsSchedulingBoardHost control = activex.Object;
                // Refresh runs on a thread-pool task after a 100 ms pause, so this event handler
                // returns before the chart redraws.
                var t = new Task(() =>
                {
                System.Threading.Thread.Sleep(100);
                control.Refresh();
            });
                t.Start();
                }
            catch
                { }
            }
        [Log]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
            {
            Form frm = itemEvent.CurrentForm;
            if (frm.Visible)
                {
                try
                    {
                    var mopItem = frm.Items.Item("PertChrt");
                    // The chart fills the form minus fixed margins: an 800 by 600 form gives a 765
                    // by 500 item.
                    mopItem.Width = frm.Width - 35;
                    mopItem.Height = frm.Height - 100;
                    ActiveX activex = mopItem.Specific;
                    VisualizeMorsSchedulingBoardHost control = activex.Object;
                    // This is the same deferred refresh as RefreshPert, but with a 50 ms pause,
                    // and it runs after the new size has been applied.
                    var t = new Task(() =>
                    {
                    System.Threading.Thread.Sleep(50);
                    control.Refresh();
                });
                    t.Start();
                   
                    }
                catch { }
                }
            }

        [Log()]
        public override bool HandleEvent(ref PItemEvent itemEvent)
            {
            // Only DORBEFEN_VisMorSch forms are claimed; all others return false.
            return itemEvent.FormTypeEx == "DORBEFEN_VisMorSch";
            }
        }
    }
