using System;
using System.Collections.Generic;
using CylaLia.Core.Diagnostics;
using CylaLia.ProcessForce.UI.Forms.SAP.SalesOrder;
using Newtonsoft.Json;

namespace CylaLia.ProcessForce.Diagnostics
{
    /// <summary>
    /// The debug session's record of the sales order's scheduling board opening (written from its callers: the
    /// sales order's menu handler records it, the debug session screen replays it from BPName, List and Mode).
    /// </summary>
    public static class SalesOrderOpenSchedulingDiagnosticAction
    {
        public static DebugAction PrepareDebugAction(string parentFormUid, string businessPartner, List<RowData> rows, Tools.Schedule.Mode mode)
        {
            return new DebugAction
            {
                ActionType = nameof(SalesOrderOpenSchedulingDiagnosticAction),
                When = DateTime.Now,
                Parameter = JsonConvert.SerializeObject(new SalesOrderOpenSchedulingDiagnosticActionParameter { BPName = businessPartner, List = rows, Mode = mode }),
            };
        }
    }

    public class SalesOrderOpenSchedulingDiagnosticActionParameter
    {
        public string BPName { get; set; }

        public List<RowData> List { get; set; }

        public Tools.Schedule.Mode Mode { get; set; }

        public static SalesOrderOpenSchedulingDiagnosticActionParameter Deserialize(string parameter)
        {
            return JsonConvert.DeserializeObject<SalesOrderOpenSchedulingDiagnosticActionParameter>(parameter);
        }
    }
}
