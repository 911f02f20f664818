/*
 * Reloads the maintenance order's checklist and route grids, either resetting them or refilling
 * them from row indexes stored in the form's user data sources. The refresh path passes -1 with
 * false to the loaders, while the update path passes each valid stored row with true.
 */
using System;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrder
{
    internal partial class MaintenanceOrderUITools
    {
        internal static void RefreshCheckLists(Form form)
        {
            FormTools.SetFocusSafeOnEditTextItem(form, "MICodeTbx");
            // Both checklist grids get the same -1, false pair here, and route tasks are not
            // reloaded.
            LoadChecklist(form, -1, false);
            LoadRouteChecklist(form, -1, false);
        }

        internal static void UpdateUdoFromVirtualGrids(Form form)
        {
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;

            var tskSelRowUds = userDataSources.Item("TskSelRow");
            var rOrdSelRowUds = userDataSources.Item("ROrdSelRow");
            var rTskSelRowUds = userDataSources.Item("RTskSelRow");
            try
            {
                // A non-numeric stored value falls back to -1 so that grid is skipped, for example
                // "4" loads row 4 but "x" loads nothing.
                int tskRow = -1;
                if (!int.TryParse(tskSelRowUds.ValueEx, out tskRow))
                {
                    tskRow = -1;
                }

                int rordRow = -1;
                if (!int.TryParse(rOrdSelRowUds.ValueEx, out rordRow))
                {
                    rordRow = -1;
                }

                int rtskRow = -1;
                if (!int.TryParse(rTskSelRowUds.ValueEx, out rtskRow))
                {
                    rtskRow = -1;
                }

                if (tskRow > -1)
                {
                    LoadChecklist(form, tskRow, true);
                }

                if (rordRow > -1)
                {
                    LoadRouteTasks(form, rordRow, true);
                }

                if (rtskRow > -1)
                {
                    LoadRouteChecklist(form, rtskRow, true);
                }
            }
            finally
            {
                // Released in finally, in reverse order of acquisition, so the COM objects are
                // freed even if a loader throws.
                Memory.ReleaseComObject(rTskSelRowUds);
                Memory.ReleaseComObject(rOrdSelRowUds);
                Memory.ReleaseComObject(tskSelRowUds);

                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
            }
        }
    }
}
