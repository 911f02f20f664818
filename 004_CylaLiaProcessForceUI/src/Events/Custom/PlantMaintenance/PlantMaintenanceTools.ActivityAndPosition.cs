/*
 * Looks up one activity row in the OCLG table by its ClgCode and returns six of its columns as
 * strings under fixed dictionary keys, falling back to empty strings when there is no ID or no
 * match. Two overloads then place a SAPbouiCOM item on a form, one moving it and one also resizing
 * it.
 */
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Forms.Implementations;
using NLog;
using System;
using System.Collections.Generic;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance
{
    internal partial class PlantMaintenanceTools
    {
        public static Dictionary<string, string> GetActivityData(string activityId)
        {
            // All six keys are added before any lookup, so callers can index every key without
            // checking whether it exists.
            var returnValue = new Dictionary<string, string>(1);
            returnValue.Add("CardCode", "");
            returnValue.Add("ActionType", "");
            returnValue.Add("ContactType", "");
            returnValue.Add("ContactSubject", "");
            returnValue.Add("Priority", "");
            returnValue.Add("Details", "");

            // A null or empty ID returns the blank defaults without running a query.
            if (string.IsNullOrEmpty(activityId))
                return returnValue;
            Core.DI.Database.QueryManager qm = new Core.DI.Database.QueryManager();
            qm.SimpleTableName = "OCLG";
            qm.SetSimpleResultFields(new string[] { "CardCode", "Action", "CntctType", "CntctSbjct", "Priority", "Details" });
            qm.SetSimpleWhereFields(new string[] { "ClgCode" });
            // The ID is passed as the only parameter, matching the single ClgCode where-field.
            using (var rs = qm.ExecuteSimpleParameters("", new object[] { activityId }))
            {
                if (rs.RecordCount == 0)
                    return returnValue;
                // Database column names differ from the returned keys; for example, Action is
                // stored under ActionType.
                returnValue["CardCode"] = rs.Fields.Item("CardCode").Value.ToString();
                returnValue["ActionType"] = rs.Fields.Item("Action").Value.ToString();
                returnValue["ContactType"] = rs.Fields.Item("CntctType").Value.ToString();
                returnValue["ContactSubject"] = rs.Fields.Item("CntctSbjct").Value.ToString();
                returnValue["Priority"] = rs.Fields.Item("Priority").Value.ToString();
                returnValue["Details"] = rs.Fields.Item("Details").Value.ToString();
                return returnValue;
            }
        }

        /// <summary>
        /// Changes only the position and keeps the item's current width and height.
        /// </summary>
        public static void SetItemPosition(SAPbouiCOM.Item item, int left, int top)
        {
            item.Left = left;
            item.Top = top;
        }

        public static void SetItemPosition(SAPbouiCOM.Item item, int left, int top, int width, int height)
        {
            item.Left = left;
            item.Top = top;
            item.Width = width;
            item.Height = height;
        }
    }
}
