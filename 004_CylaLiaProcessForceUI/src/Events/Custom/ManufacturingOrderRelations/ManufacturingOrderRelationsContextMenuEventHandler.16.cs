using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Models;
using SAPbouiCOM;
using SAPApplication = CylaLia.Core.DI.Database.B1;
using CylaLia.Core;
using CylaLia.ProcessForce.UI.Events.Custom.Items;
using CylaLia.ProcessForce.API.Global;
using CylaLia.ProcessForce.API;
using CylaLia.Core.Models;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
    using BusinessLogic.Models;
    #region Attributes
    // The attribute's string ties this handler to the "DORBEFEN_MORRel" menu entry; renaming it
    // detaches the handler without any compile error.
    [EnableEvent("DORBEFEN_MORRel")]
    #endregion
    internal class ManufacturingOrderRelationsContextMenuEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        /// <summary>
        /// Adds no behaviour, so the menu event runs only what ApplicationContextMenuEvent defines.
        /// </summary>
        public ManufacturingOrderRelationsContextMenuEventHandler(){}
    }
}
