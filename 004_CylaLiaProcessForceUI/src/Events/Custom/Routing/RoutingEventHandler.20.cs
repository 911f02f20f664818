/*
 * Fills derived columns of a SAPbouiCOM DataTable from each row's resource code. Both static
 * methods walk every row, read U_RscCode, skip blank codes and query Technology with an empty
 * first argument. One writes the resource name into rscNamCol, the other writes the issue method
 * into U_IssueType. They share no state and can run in either order.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Tables;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.UI.BGTasks;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    [EnableEvent("DORBEFEN_Routing")]
    internal class RoutingEventHandler : ApplicationItemEvent
    {
        public static void FillResourceNames(DataTable DT)
        {   
            try
            {
                for (int i = 0; i < DT.Rows.Count; i++)
                {
                    string rscCode = DT.GetValue("U_RscCode", i);
                    // Rows with a null or empty code are left unchanged.
                    if (!string.IsNullOrEmpty(rscCode))
                    {
                        var resourceName = Technology.GetResourceName("",rscCode);
                        // Written even when the lookup returns empty, so any earlier value in this
                        // column is replaced.
                        DT.SetValue("rscNamCol", i, resourceName);
                    }
                }
            }
            catch (Exception ex)
            {
                // A bare throw rethrows the same exception with its original stack trace.
                throw;
            }
        }
        
        public static void FillIssueMethod(DataTable DT)
        {
            try
            {
                for (int i = 0; i < DT.Rows.Count; i++)
                {
                    string rscCode = DT.GetValue("U_RscCode", i);
                    if (!string.IsNullOrEmpty(rscCode))
                    {
                        var issueMetghod = Technology.GetIssueMethod("",rscCode);
                        // Unlike the name fill, an empty result keeps the row's current
                        // U_IssueType.
                        if (!string.IsNullOrEmpty(issueMetghod))
                        {
                            DT.SetValue("U_IssueType", i, issueMetghod);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }    
    }
}
