using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Scheduling.Gantt;

namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class SchedulingTools
    {
        /// <summary>
        /// The warning and planning information of a manufacturing order's resource line as if the
        /// line's resource were the one given (the scheduling board asks it before it moves an
        /// allocation to another resource); none when the order has no such line.
        /// </summary>
        public static ExctendedInformations GetExtendedInformation(string token, int morDocEntry, int rscLineNum, string rscCode)
        {
            IManufacturingOrder mor = UdoFactoryClass.CreateDocument(token, ObjectTypes.ManufacturingOrder);
            var line = mor.GetByKey(morDocEntry) == 0
                ? mor.RoutingOperationResources.Cast<ManufacturingOrderRoutingOperationResources>().FirstOrDefault(p => p.IsRowFilled() && p.U_LineNum == rscLineNum)
                : null;
            if (line == null)
            {
                return new ExctendedInformations(string.Empty, new List<AdditionalTaskDataElem>());
            }
            line.U_RscCode = rscCode;
            var informations = new Dictionary<string, ExctendedInformations>();
            Result result;
            return GetExtendedInformation(token, line, ref informations, out result);
        }
    }
}
