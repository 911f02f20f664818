/*
 * Gives the partial event handler class, derived from ApplicationItemEvent, its parameterless
 * constructor, which adds no setup of its own.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Gantt;
using CylaLia.ProcessForce.Gantt.Builder;
using CylaLia.ProcessForce.Gantt.Commit;
using CylaLia.ProcessForce.UDTR;
using CylaLia.ProcessForce.UI.CFLS.Custom.Enums;
using CylaLia.ProcessForce.UI.Extensions.PFApplicationExtensions;
using CylaLia.ProcessForce.UI.Util;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
    internal partial class ManufacturingOrderRelationsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Sets no state; only the implicit ApplicationItemEvent base constructor runs on creation.
        /// </summary>
        public ManufacturingOrderRelationsEventHandler()
        {
        }
    }
}
