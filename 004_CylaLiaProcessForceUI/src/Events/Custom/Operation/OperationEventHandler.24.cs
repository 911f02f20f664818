/*
 * Cancels matrix loads on the operation form while its "Load" user data source holds a positive
 * count, using up one count per cancelled load.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    [EnableEvent("DORBEFEN_Operation")]
    public class OperationEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form f = ConnectionHolder.Application.Forms.Item(FormUID);
            int iLoad;

            try
            {
                // A missing or non-numeric value throws here, and the empty catch leaves the event
                // unchanged.
                iLoad = Convert.ToInt32(f.DataSources.UserDataSources.Item("Load").Value);

                if (iLoad > 0)
                {
                    SetBubbleEvent(false);
                    // The count works as a countdown: "2" cancels this load and the next one, and
                    // once it reaches "0" later loads go through.
                    f.DataSources.UserDataSources.Item("Load").Value = (iLoad - 1).ToString();
                }
            }
            catch
            {
            }
        }
    }
}
