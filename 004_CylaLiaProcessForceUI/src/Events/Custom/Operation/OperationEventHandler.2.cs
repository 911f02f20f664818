/*
 * Blocks a form's matrix load while the form's "Load" user data source holds a positive count, and
 * uses up one unit of the count for each blocked load.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    [PostSharp.Patterns.Diagnostics.Log]
    [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Operation")]
    public class OperationEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var frm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID);

                try
                {
                    // If the "Load" lookup or the integer conversion fails, the empty catch
                    // swallows the error and the load goes ahead unchanged.
                    var loadCount = Convert.ToInt32(frm.DataSources.UserDataSources.Item("Load").Value);
                    if (loadCount > 0)
                    {
                        // Example: a count of 2 blocks this load and the next, storing 1 and then
                        // 0, and the third load runs.
                        base.SetBubbleEvent(false);
                        frm.DataSources.UserDataSources.Item("Load").Value = (loadCount - 1).ToString();
                    }
                }
                catch { }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
