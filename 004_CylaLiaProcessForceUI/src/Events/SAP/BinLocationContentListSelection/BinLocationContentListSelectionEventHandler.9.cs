/*
 * Hides the bin location content list selection form when a hide request is pending, and keeps it
 * hidden whenever it is activated again. On load, the static FormOpener.HideSelection flag is read
 * and cleared, and the result is stored on the form as "Y" or "N" in the one-character user data
 * source "PF". DisableBack is also set when the form is hidden. The activate handler reads "PF"
 * back, and HandleEvent limits the handler to form type 1470000169.
 */
using CylaLia.ProcessForce.Execution.Operations.UI.ServiceCalls.RoutingOperations;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.API.Security;
using CylaLia.ProcessForce.Execution.ReportingChange.UI.Forms;
using CylaLia.ProcessForce.Execution.Operations.UI.Forms;
using CylaLia.Core.UI.Menu.Security;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Items;
using CylaLia.Core.Security;
using CylaLia.ProcessForce.UI.Events;
using PostSharp.Patterns.Diagnostics;
using NLog;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.SAP.BinLocationContentListSelection
{
    [EnableEvent("1470000169")]
    class BinLocationContentListSelectionEventhandler : ApplicationItemEvent
    {
        /// <summary>
        /// Set to true whenever a hidden form loads; nothing here resets it.
        /// </summary>
        public static bool DisableBack;

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The "PF" data source must be added before either branch writes to it, because
                // the activate handler reads it later.
                itemEvent.CurrentForm.DataSources.UserDataSources.Add("PF", BoDataType.dt_SHORT_TEXT, 1);
                if (CylaLia.ProcessForce.API.UI.FormOpener.HideSelection)
                {
                    // The flag is cleared right away, so only the next form loaded after the
                    // request is hidden.
                    CylaLia.ProcessForce.API.UI.FormOpener.HideSelection = false;
                    itemEvent.CurrentForm.Visible = false;
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "Y";
                    DisableBack = true;
                }
                else
                {
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "N";
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // Any error while reading "PF" is swallowed by the empty inner catch, which
                    // leaves the form's visibility unchanged.
                    if (itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value == "Y")
                    {
                        itemEvent.CurrentForm.Visible = false;
                    }
                }
                catch { }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Uses the same form type number as the EnableEvent attribute.
                return itemEvent.FormType == 1470000169;
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
