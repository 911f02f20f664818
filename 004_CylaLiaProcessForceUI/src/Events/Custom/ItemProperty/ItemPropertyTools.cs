/*
 * Fills SAP Business One UI combo boxes with item property groups and their subgroups. Group codes
 * and names are read by a simple query on the "@DORBEFEN_OIPG" table into a dictionary, which then
 * replaces the combo's valid values. Subgroup values come from loading a property group document
 * by its code and adding each subgroup line. Both fill methods clear existing entries first and
 * return false without changing the combo when their input is missing.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Recordset;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.Utilities.ExportTools.Classes;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    public static class ItemPropertyTools
    {
        /// <summary>
        /// Returns a map from group code to group name, empty when the query yields no rows; a
        /// repeated code would make Add throw.
        /// </summary>
        private static Dictionary<string, string> GetItemPropertyGroupData()
        {
            var output = new Dictionary<string, string>();

            try
            {
                QueryManager qm = new QueryManager();
                qm.SimpleTableName = "@DORBEFEN_OIPG";
                qm.SetSimpleResultFields("Code", "U_GrpName");
                using (CTRecordset rs = qm.ExecuteSimpleParameters(""))
                {
                    var count = rs.RecordCount;
                    if (count == 0)
                    {
                        return output;
                    }

                    // Column 0 is Code and column 1 is U_GrpName, in the order passed to
                    // SetSimpleResultFields; MoveNext advances to the next row after each read.
                    for (int i = 0; i < count; i++)
                    {
                        output.Add(rs.Fields.Item(0).Value.ToString(), rs.Fields.Item(1).Value.ToString());
                        rs.MoveNext();
                    }
                }
                return output;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }
        public static bool SetGroupValidValues(SAPbouiCOM.ComboBox combobox)
        {
            try
            {
                if (combobox == null)
                    return false;
                var data = GetItemPropertyGroupData();

                // Removes from the last index down so the remaining indices stay valid as the list
                // shrinks; with 3 values it removes index 2, then 1, then 0.
                for (int i = combobox.ValidValues.Count; i > 0; i--)
                    combobox.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);

                foreach (var key in data.Keys)
                {
                    combobox.ValidValues.Add(key, data[key]);
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static bool SetSubgroupValidValues(string grpCode, SAPbouiCOM.ComboBox combobox)
        {
            try
            {
                if (string.IsNullOrEmpty(grpCode) || combobox == null)
                    return false;
                IItemPropertyGroup grp = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemPropertyGroup) as IItemPropertyGroup;
                // Any nonzero result from GetByKey returns false before the combo is cleared, so
                // its old values remain.
                if (grp.GetByKey(grpCode) != 0)
                    return false;
                for (int i = combobox.ValidValues.Count; i > 0; i--)
                    combobox.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);

                for (int i = 0; i < grp.Subgroups.Count; i++)
                {
                    // The line must be selected before U_LineNum and U_SubGrpName are read, since
                    // those properties return values from the current line.
                    grp.Subgroups.SetCurrentLine(i);
                    combobox.ValidValues.Add(grp.Subgroups.U_LineNum.ToString(), grp.Subgroups.U_SubGrpName);
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
