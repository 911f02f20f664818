/*
 * Decides, for a manufacturing order form, whether a routing operation falls back to the header
 * quantity, and toggles editing of the resource issue type column. Both overloads return false
 * once the header actual quantity is positive. Otherwise they return true only when no row for
 * that operation is marked for time calculation. One overload reads the order object's routing
 * input/output collection; the other scans the form's data source rows.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.Converters;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [EnableEvent("DORBEFEN_ManufacOrd")]
    class ManufacturingOrderEventHandler : ApplicationItemEvent
    {
        public static bool OperationHasHeaderQuentity(Form frm, int RtgOpr, IManufacturingOrder mor)
        {
            try
            {
                int rtgOpr = RtgOpr;
                var header = (DBDataSource)frm.DataSources.DBDataSources.Item("@DORBEFEN_OMOR");
                // A header actual quantity of 5 returns false at once; a value of 0 moves on to
                // the row check.
                if (DoubleConverter.Converter.Convert(header.GetValue("U_ActualQty", 0).Trim()) > 0)
                    return false;


                // Unfilled rows are skipped, so a blank trailing line never counts; one filled row
                // with this operation code and InTimeCalc set to yes makes the result false.
                return mor.RoutingOperationInputOutput.Count(p => (p as ManufacturingOrderRoutingOperationInputOutput).IsRowFilled() && p.U_RtgOprCode == rtgOpr && p.U_InTimeCalc == YesNoType._YES) == 0;


            }
            catch (Exception)
            {
                throw;
            }
        }
        public static bool OperationHasHeaderQuentity(Form frm, int RtgOpr)
        {
            try
            {
                DBDataSource header = (DBDataSource)frm.DataSources.DBDataSources.Item("@DORBEFEN_OMOR");
                if (DoubleConverter.Converter.Convert(header.GetValue("U_ActualQty", 0).Trim()) > 0)
                    return false;
                DBDataSource table = (DBDataSource)frm.DataSources.DBDataSources.Item("@DORBEFEN_MOR14");
                for (int i = 0; i < table.Size; i++)
                {
                    // The integer code is compared as text with the trimmed cell, so operation 3
                    // matches "3" but not "03".
                    if (table.GetValue("U_RtgOprCode", i).Trim() == RtgOpr.ToString() && table.GetValue("U_InTimeCalc", i).Trim() == "Y")
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }
        public static void EnableResourceIssueCell(Form frm, bool enable)
        {
            try
            {
                var grid = frm.Items.Item("OprRscGrd").Specific as Grid;
                var column = grid.Columns.Item("U_IssueType");
                // The setting applies to the whole column, not one row.
                column.Editable = enable;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
