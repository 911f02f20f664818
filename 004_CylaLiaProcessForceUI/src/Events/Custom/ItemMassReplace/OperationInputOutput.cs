/*
 * Holds one record of key codes, an item code, its direction and type, a base line number and its
 * attached property records, all as public fields with no behavior or checks.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Misc;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.BOM;
using CylaLia.ProcessForce.Codes;
using CylaLia.ProcessForce.UI;
using CylaLia.ProcessForce.UI.Forms.Custom;
using CylaLia.ProcessForce.UI.Helpers;
using CylaLia.ProcessForce.UI.Helpers.DBOExecutors;
using CylaLia.ProcessForce.UI.Helpers.MatrixCopyFormController;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemMassReplace
{
    class OperationInputOutput
    {
        public string U_BomCode;
        public string U_RevCode;
        public string U_RtgCode;
        public int U_RtgOprCode;
        public string U_OprCode;
        public string U_ItemCode;
        public ItemDirection U_Direction;
        public ManufacturingComponentType U_ItemType;
        public int U_BaseLine;
        /// <summary>
        /// Starts as an empty list, so a new instance never has a null collection and properties
        /// can be added at once.
        /// </summary>
        public List<OperationInputOutputProperty> Properties = new List<OperationInputOutputProperty>();
    }
}
