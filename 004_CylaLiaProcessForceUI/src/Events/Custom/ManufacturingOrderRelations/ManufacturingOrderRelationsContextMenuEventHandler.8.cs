using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
    /// <summary>
    /// Ties this handler to the DORBEFEN_MORRel form, so base context menu handling fires only for
    /// that screen.
    /// </summary>
    [EnableEvent("DORBEFEN_MORRel")]
    internal class ManufacturingOrderRelationsContextMenuEventHandler : Core.UI.Events.ApplicationContextMenuEvent
    {
        /// <summary>
        /// Adds no behaviour; all menu handling is inherited from ApplicationContextMenuEvent.
        /// </summary>
        public ManufacturingOrderRelationsContextMenuEventHandler()
            : base()
        {
        }
    }
}
