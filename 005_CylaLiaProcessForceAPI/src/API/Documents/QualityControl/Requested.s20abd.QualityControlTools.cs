using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.API.Documents.QualityControl
{
    // Written from its caller: the QC test tools, which fill a new test's serial number lines.
    public static partial class QualityControlTools
    {
        /// <summary>The item's serial numbers (as GetSerialNumbersData) of the given system numbers.</summary>
        public static List<SerialNumberData> GetSerialNumbersData(string token, string itemCode, List<int> systemNumbers)
        {
            return GetSerialNumbersData(token, itemCode).Where(x => systemNumbers.Contains(x.SystemNumber)).ToList();
        }
    }
}
