/*
 * Decides whether a dynamically typed value counts as filled in by dispatching on its runtime type
 * to a string or numeric check, treating every other type as empty.
 */
using CylaLia.Core.DI;
using CylaLia.Core.UI.Events; using CylaLia.Core.UI.Attributes; 
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.Queries.Models.BillOfMaterialsTechnology;
using CylaLia.ProcessForce.Queries.Models.CostingCommon;
using CylaLia.ProcessForce.Queries.Models.ObjectData;
using CylaLia.ProcessForce.Queries.Result.BillOfMaterialsTechnology;
using CylaLia.ProcessForce.UI.Connectors.BillOfMaterialsTechnology;
using CylaLia.ProcessForce.UI.Connectors.Datasource;
using CylaLia.ProcessForce.UI.Services;
using CylaLia.ProcessForce.Validation;
using System.Windows;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        private bool IsValueNotEmpty(dynamic value)
        {
            // The value must be non-null, because its runtime type is read first; matching is
            // exact, so long, float or decimal return false.
            var requestedType = value.GetType();
            if (requestedType == typeof(string))
            {
                return IsStringValueNotEmpty(value);
            }
            if (requestedType == typeof(int) || requestedType == typeof(double))
            {
                return IsNumericValueNotEmpty(value);
            }
            return false;
        }
        private bool IsNumericValueNotEmpty(dynamic value)
        {
            // Dynamic comparison makes both 0 and 0.0 empty, while 0.5 or -3 count as filled.
            if (value == 0)
            {
                return false;
            }
            return true;
        }
    }
}
