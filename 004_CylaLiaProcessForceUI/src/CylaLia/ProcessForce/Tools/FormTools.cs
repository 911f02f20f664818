/*
 * Applies combo-box settings on SAP Business One UI forms, either to standalone combo-box items or
 * to combo-box columns of a grid, and changes item visibility with one retry. Every COM object
 * fetched along the way is passed to Core.DI.Tools.Memory.ReleaseComObject in a finally block,
 * innermost first, so releases run even when a setter throws.
 */
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Tools
{
    partial class FormTools
    {
        public static void SetExpandType(SAPbouiCOM.Form form, SAPbouiCOM.BoExpandType expandType, List<string> ids)
        {
            SAPbouiCOM.Items items = form.Items;
            try
            {
                // Each id is looked up on the form's item collection. The item and its combo box
                // are released on every iteration, and the shared collection is released only
                // once, after the loop.
                foreach (var id in ids)
                {
                    var item = items.Item(id);
                    var combo = item.Specific as SAPbouiCOM.ComboBox;
                    try
                    {
                        combo.ExpandType = expandType;
                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(combo);
                        Core.DI.Tools.Memory.ReleaseComObject(item);
                    }
                }
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        public static void SetExpandType(SAPbouiCOM.Form form, SAPbouiCOM.BoExpandType expandType, string gridId, List<string> ids, bool changeDescription = false)
        {
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item item = items.Item(gridId);
            SAPbouiCOM.Grid grid = item.Specific as SAPbouiCOM.Grid;
            SAPbouiCOM.GridColumns gridColumns = grid.Columns;

            try
            {
                foreach (var id in ids)
                {
                    // Columns come from the grid found under gridId. The release below goes in
                    // reverse order of acquisition: columns, grid, item, items.
                    var gridColumn = gridColumns.Item(id);
                    var comboBoxColumn = gridColumn as SAPbouiCOM.ComboBoxColumn;
                    try
                    {
                        comboBoxColumn.ExpandType = expandType;
                        // With changeDescription set, the column shows each value's description
                        // instead of the value itself.
                        if (changeDescription)
                            comboBoxColumn.DisplayType = SAPbouiCOM.BoComboDisplayType.cdt_Description;
                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(comboBoxColumn);
                        Core.DI.Tools.Memory.ReleaseComObject(gridColumn);
                    }
                }
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(gridColumns);
                Core.DI.Tools.Memory.ReleaseComObject(grid);
                Core.DI.Tools.Memory.ReleaseComObject(item);
                Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }
        public static bool TrySetVisible(SAPbouiCOM.Item item, bool val, SAPbouiCOM.EditText itemToFocus = null)
        {
            try
            {
                // A first failure is swallowed. When itemToFocus is given, that edit box is made
                // active and the same visibility change is tried once more.
                item.Visible = val;
            }
            catch
            {
                if (itemToFocus != null)
                {
                    try
                    {
                        itemToFocus.Active = true;
                        item.Visible = val;
                    }
                    catch
                    {
                        // False means the retry failed or no focus item was supplied. Success on
                        // either attempt returns true.
                        return false;
                    }
                }
                else
                    return false;
            }

            return true;
        }
    }
}
