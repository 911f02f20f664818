/*
 * Sets which row-related right-click menu items are enabled on the "DORBEFEN_Forecast" form,
 * depending on where the click landed and on the form mode. Before the menu opens, the Duplicate,
 * DeleteRow and CopyRow items are switched on or off. The chosen zero-based row index, or -1 when
 * no row applies, is written to the form's "DeletedRow" user data source. Each COM object obtained
 * along the way is released in finally blocks.
 */
using System;
using System.Linq;
using CylaLia.ProcessForce.BaseLayer.Tools.Caches;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.EventForms;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.Forecasts
{
    /// <summary>
    /// Adjusts the right-click menu of the "DORBEFEN_Forecast" form before it opens.
    /// </summary>
    [Log()]
    [EnableEvent("DORBEFEN_Forecast")]
    class ForecastContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            SAPbouiCOM.Form form = eventInfo.CurrentForm;
            SAPbouiCOM.Menus menus = form.Menu;
            SAPbouiCOM.MenuItem duplicateMenuItem = menus.Item("Duplicate");
            SAPbouiCOM.MenuItem duplicateRowMenuItem = menus.Item("DeleteRow");
            SAPbouiCOM.MenuItem copyRowMenuItem = menus.Item("CopyRow");
            SAPbouiCOM.DataSource userDS = form.DataSources;
            try
            {
                SAPbouiCOM.DataTables DTs = userDS.DataTables;
                SAPbouiCOM.DataTable rowsDT = DTs.Item("Rows");
                SAPbouiCOM.DataRows rows = rowsDT.Rows;
                try
                {
                    // Duplicate can be enabled only while the form is in OK mode.
                    bool isOkMode = form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    // Clicks on anything other than the "RowsMtx" matrix leave Duplicate as the
                    // only possible row action and clear the stored row.
                    if (eventInfo.ItemUID != "RowsMtx")
                    {                        
                        duplicateMenuItem.Enabled = isOkMode;
                        duplicateRowMenuItem.Enabled = false;
                        copyRowMenuItem.Enabled = false;
                        SetRowNo(userDS, -1);
                    }
                    else
                    {
                        // Accepts only matrix rows 1 to rows.Count-1. For example, with 5 data
                        // rows, a click on row 3 passes and stores index 2, while rows 0, 5 and 6
                        // and the -1 header value fall to the else branch.
                        if (eventInfo.Row != -1 && eventInfo.Row != 0 && eventInfo.Row != rows.Count && eventInfo.Row - 1 < rows.Count)
                        {
                            duplicateMenuItem.Enabled = false;
                            duplicateRowMenuItem.Enabled = true;
                            copyRowMenuItem.Enabled = true;
                            SetRowNo(userDS, eventInfo.Row - 1);
                        }
                        else
                        {
                            // Matrix clicks outside the accepted row range are handled the same
                            // way as clicks outside the matrix.
                            duplicateMenuItem.Enabled = isOkMode;
                            duplicateRowMenuItem.Enabled = false;
                            copyRowMenuItem.Enabled = false;
                            SetRowNo(userDS, -1);
                        }
                    }
                }
                finally
                {
                    // Objects are released in roughly the reverse order of how they were obtained,
                    // and this runs even if a menu update throws.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rows);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rowsDT);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(DTs);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDS);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(copyRowMenuItem);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(duplicateRowMenuItem);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(duplicateMenuItem);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(menus);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }                                
            }
            catch (Exception) { throw; }
        }
        /// <summary>
        /// Nothing is adjusted after the menu is shown.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {

        }
        /// <summary>
        /// Writes rowNo as text into "DeletedRow", where -1 means no row is selected, then releases
        /// both data source objects.
        /// </summary>
        private void SetRowNo(SAPbouiCOM.DataSource ds, int rowNo)
        {
            SAPbouiCOM.UserDataSources Uds = ds.UserDataSources;
            SAPbouiCOM.UserDataSource uDsDeletedRow = Uds.Item("DeletedRow");
            try
            {
                uDsDeletedRow.ValueEx = rowNo.ToString();
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uDsDeletedRow);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Uds);
            }
           
        }       
    }
}
