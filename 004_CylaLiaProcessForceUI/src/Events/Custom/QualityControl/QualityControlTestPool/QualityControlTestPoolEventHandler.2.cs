/*
 * Cancels matrix loads on the form while a "Load" counter in a user data source is positive, using
 * up one count per cancelled load.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTestPool {
    [EnableEvent("DORBEFEN_QCPool")]
    internal class QualityControlTestPoolEventHandler: ApplicationItemEvent {

        // This event is fired just before matrix load is complete
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent) {
            var form = itemEvent.CurrentForm;

            try
            {
                int load = 0;
                // Empty or non-numeric text, zero or a negative count lets the load run; "2"
                // cancels the next two loads.
                if (int.TryParse(
                        form.DataSources.UserDataSources.Item("Load").Value,
                        out load)
                    && load > 0) 
                {
                    // The load is cancelled before the count drops, so each count blocks one load.
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            } catch { }

        }
    }
}
