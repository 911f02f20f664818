/*
 * Holds one property record in public fields with no checks, repeating the same five key fields as
 * OperationInputOutput alongside its own property code, condition, values and unit.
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
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemMassReplace
{
    class OperationInputOutputProperty
    {
        public string U_BomCode;
        public string U_RevCode;
        public string U_RtgCode;
        public int U_RtgOprCode;
        public string U_OprCode;

        public string U_PrpCode;
        public ConditionType U_PrpConType;
        /// <summary>
        /// Both condition values are doubles that default to 0 when unset, so an unset value cannot
        /// be told apart from an explicit zero.
        /// </summary>
        public double U_PrpConValue;
        public double U_PrpConValueTo;
        public string U_UnitOfMeasure;
    }
}
