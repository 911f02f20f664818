/*
 * Skips matrix loads on the form while a "Load" counter in a form user data source is positive,
 * cancelling one load per event and counting down.
 */
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTestPool
{
    [EnableEvent("DORBEFEN_QCPool")]
    partial class QualityControlTestPoolEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                int load = 0;
                // An empty, non-numeric, zero or negative value lets the load run; "2" cancels the
                // next two loads.
                if (int.TryParse(form.DataSources.UserDataSources.Item("Load").Value, out load) && load > 0)
                {
                    SetBubbleEvent(false);
                    // Decrementing ensures only that many loads are skipped.
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch { }
        }
    }
}
