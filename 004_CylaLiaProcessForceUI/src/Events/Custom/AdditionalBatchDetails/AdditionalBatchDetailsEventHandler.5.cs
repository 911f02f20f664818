/*
 * Handles the before-matrix-load item event for the form registered by the attribute, using the
 * numeric Load user data source as a countdown of loads to block. A helper also reads one cell of
 * the CmplsData data table.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalBatchDetails
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_AdtBtch")]
    public class AdditionalBatchDetailsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        private string GetComplaintRelatedValue(Form form, int rowNo, string columnId)
        {
            // Each COM object gets its own variable so the finally block releases all three, table
            // first, even when GetValue throws.
            SAPbouiCOM.DataSources ds = form.DataSources;
            SAPbouiCOM.DataTables dt = ds.DataTables;
            SAPbouiCOM.DataTable table = dt.Item("CmplsData");

            try
            {
                return table.GetValue(columnId, rowNo).ToString();
            }
            finally
            {
                Memory.ReleaseComObject(table);
                Memory.ReleaseComObject(dt);
                Memory.ReleaseComObject(ds);
            }
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form sboForm = itemEvent.CurrentForm;
            // A missing or non-numeric Load value throws into the empty catch, so that load is not
            // blocked.
            try
            {
                // Get the value of what load - UDS is the most reliable place to place it.
                var whatLoad = Convert.ToInt32(sboForm.DataSources.UserDataSources.Item("Load").Value);
                // Load "2" blocks this load and stores "1", the next stores "0", and later loads
                // proceed.
                if (whatLoad > 0)
                {
                    SetBubbleEvent(false);
                    sboForm.DataSources.UserDataSources.Item("Load").Value = (whatLoad - 1).ToString();
                }
            }
            catch
            {
                // problem with reading from UDS;
            }
        }
    }
}
