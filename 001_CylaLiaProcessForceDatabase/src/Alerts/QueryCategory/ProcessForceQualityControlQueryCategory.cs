/*
 * Registers the "Process Force" query category, which ProcessForceQueryCategory sets as its
 * inherited Name. The alert queries assign the same text as their own category literal. The other
 * class has only an empty constructor.
 */
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO;

namespace CylaLia.ProcessForce.Database.Alerts.QueryCategory
{
    class ProcessForceQualityControlQueryCategory
    {
        public ProcessForceQualityControlQueryCategory()
        {
        }
    }

    [CylaLia.Core.DI.Setup.Attributes.Install]
    public class ProcessForceQueryCategory : global::CylaLia.Core.DI.Setup.UDO.Model.QueryCategory
    {
        public const string ProcessForceCategory = "Process Force";
        public ProcessForceQueryCategory()
        {
            Name = ProcessForceCategory;
        }
    }

}
