/*
 * Helpers for an item-event handler that binds manufacturing order operations. One copies quantity
 * and ratio from a bill of materials routing input/output line into a row of a grid on the parent
 * form, using the grid id, row and operation code stored per form in FormDataHolder. The other
 * finds the routing input/output line that matches a routing, operation, item type and base line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Exceptions;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [EnableEvent("DORBEFEN_MOOBREP")]
    internal partial class ManufacturingOrderOperationBindAllOperationForComponentEventHandler : ApplicationItemEvent
    {

        private void HandleAlreadyDisplayedValue(IBillOfMaterial udo, Form parentForm, string currentFormUid)
        {
            // The casts require these resources to be stored as a string and two ints for this
            // form uid.
            var gridId = (string)FormDataHolder.GetResource(currentFormUid, "gridId");
            var editedRowGrid = (int)FormDataHolder.GetResource(currentFormUid, "editedRowGrid");
            var ioOprCode = (int) FormDataHolder.GetResource(currentFormUid, "ioOprCode");
            var udoRtgOpr = udo.RoutingsOperationInputOutput.FirstOrDefault(x => x.U_IOOprCode == ioOprCode);
            // Leaves the grid unchanged when there is no grid id, the row is negative or no line
            // has the operation code.
            if (string.IsNullOrEmpty(gridId) || editedRowGrid < 0 || udoRtgOpr == null) return;
            var resourcesGrid = ((Grid)parentForm.Items.Item(gridId).Specific).DataTable;
            resourcesGrid.SetValue("U_Quantity", editedRowGrid, udoRtgOpr.U_Quantity);
            resourcesGrid.SetValue("U_Ratio", editedRowGrid, udoRtgOpr.U_Ratio);
        }

        /// <summary>
        /// Numeric fields are compared as strings, so callers pass their text form, and the result
        /// is null when nothing matches.
        /// </summary>
        private dynamic GetLineFromFormDataHolder2(Form currentForm,dynamic udo,  string rtgCode, string rtgOprCode, string componentLine, string componentType)
        {
            // Only a trimmed value of exactly "MO" searches the manufacturing order lines; any
            // other value searches the bill of materials lines.
            if (currentForm.DataSources.UserDataSources.Item("MOorBOM").Value.Trim() == "MO")
                return (udo.RoutingOperationInputOutput as IEnumerable<IManufacturingOrderRoutingOperationInputOutput>).FirstOrDefault(x =>
                       x.U_RtgCode == rtgCode
                       && x.U_RtgOprCode.ToString() == rtgOprCode
                       && x.U_ItemType.ToString() == componentType
                       && x.U_BaseLine.ToString() == componentLine);
            return (udo.RoutingsOperationInputOutput as IEnumerable<IBillOfMaterialRoutingOperationInputOutput>).FirstOrDefault(x =>
                x.U_RtgCode == rtgCode
                && x.U_RtgOprCode.ToString() == rtgOprCode
                && x.U_ItemType.ToString() == componentType
                && x.U_BaseLine.ToString() == componentLine);
        }
    }
}
