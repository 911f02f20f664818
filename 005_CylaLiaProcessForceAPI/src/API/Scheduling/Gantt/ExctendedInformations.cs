using System.Collections.Generic;

namespace CylaLia.ProcessForce.API.Scheduling.Gantt
{
    /// <summary>
    /// What the chart shows beside a resource's allocations: the resource's warning text and its
    /// planning information values (keyed by resource code by the callers).
    /// </summary>
    public class ExctendedInformations
    {
        public ExctendedInformations(string warning, List<AdditionalTaskDataElem> additionalTaskData)
        {
            Warning = warning;
            AdditionalTaskData = additionalTaskData;
        }

        public string Warning { get; set; }

        public List<AdditionalTaskDataElem> AdditionalTaskData { get; set; }
    }
}
