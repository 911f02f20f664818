/*
 * Handles five "before" item events (print, print data, edit report, choose from list and right
 * click) by overriding them with empty bodies, so none of them runs the base ApplicationItemEvent
 * implementation.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.ArgObjects;
using CylaLia.Core.UI.UserForms.UDO;
using PostSharp.Patterns.Diagnostics;
using Newtonsoft.Json;
using System.Net.Http;
using CylaLia.ProcessForce.ProductionInProcess.Resources.Helpers;
using CylaLia.Core;
using CylaLia.ProcessForce.Database.DatabaseRecords;
using CylaLia.Core.DataBinding;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {

        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnPrintDataBefore(string FormUID,ref PItemEvent itemEvent)
        {
        }
        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        /// <summary>
        /// Each hook takes itemEvent by reference but leaves it unchanged, so callers get the event
        /// arguments back as passed in.
        /// </summary>
        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }

}
