using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.Resource;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Scheduling.Gantt;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class SchedulingTools
    {
        /// <summary>
        /// The warning and planning information of the resource line's resource, from the
        /// collection (keyed by resource code); a resource not yet in it is read from the
        /// resource master data and added. The result fails when the resource cannot be read.
        /// </summary>
        public static ExctendedInformations GetExtendedInformation(string token, ManufacturingOrderRoutingOperationResources resourceLine,
            ref Dictionary<string, ExctendedInformations> extendedInformations, out Result result)
        {
            result = new Result();
            string rscCode = resourceLine.U_RscCode ?? string.Empty;
            ExctendedInformations information;
            if (extendedInformations.TryGetValue(rscCode, out information))
            {
                return information;
            }
            IResource resource = UdoFactoryClass.CreateDocument(token, ObjectTypes.Resource);
            if (!resource.GetByRscCode(rscCode))
            {
                result.Register(string.Format("The resource {0} cannot be read.", rscCode));
                return new ExctendedInformations(string.Empty, new List<AdditionalTaskDataElem>());
            }
            var additionalData = resource.PlanningInformation.Where(p => !string.IsNullOrEmpty(p.U_PlanningInfo))
                .Select(p => new AdditionalTaskDataElem
                {
                    Name = p.U_PlanningInfo,
                    Value = p.U_IsSqlQueryEnabled == YesNoType.Yes ? p.U_SqlQuery : p.U_SqlVariable
                }).ToList();
            information = new ExctendedInformations(resource.U_Wrnng, additionalData);
            extendedInformations.Add(rscCode, information);
            return information;
        }
    }
}

// Written from its callers in this repo (the team screens link a shift by its shift code).
namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class SchedulingTools
    {
        /// <summary>The key (Code) of the shift with the shift code given.</summary>
        public static string GetShiftTableCode(string token, string shiftCode)
        {
            return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OSHF", "Code", "U_ShfCode", shiftCode);
        }
    }
}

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
