/*
 * Finds, on a manufacturing order or bill of materials object, the routing input/output line
 * matching the given routing code, operation code, direction and input/output operation code. The
 * form's MOorBOM user data source decides which collection is searched.
 */
using System;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    internal partial class ManufacturingOrderOperationBindAllOperationForComponentEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Returns the first matching line, or null if none matches. Operation codes are compared
        /// as strings, and the direction text is converted before comparing.
        /// </summary>
        private dynamic GetLineFromFormDataHolder(Form currentForm, dynamic udo, dynamic rtgcode, dynamic rtgoprcode, dynamic direction,dynamic iOOPRcode)
        {
            // Any value other than "MO" after trimming, including an empty one, falls through to
            // the bill of materials search.
            if (currentForm.DataSources.UserDataSources.Item("MOorBOM").Value.Trim() == "MO")
            {
                return (udo.RoutingOperationInputOutput as System.Collections.Generic.IEnumerable<IManufacturingOrderRoutingOperationInputOutput>)
                        .FirstOrDefault(p => (p.U_RtgCode == rtgcode && p.U_RtgOprCode.ToString().Equals(rtgoprcode))
                        && (p.U_Direction == ManufacturingOrderOperationBindEventHandler.GetItemDirectionFormString(direction))&&(p.U_IOOprCode.ToString().Equals(iOOPRcode)));
            }
            // The bill of materials lines are read from RoutingsOperationInputOutput, not the
            // collection name used for orders.
            return (udo.RoutingsOperationInputOutput as System.Collections.Generic.IEnumerable<IBillOfMaterialRoutingOperationInputOutput>)
                .FirstOrDefault(p => (p.U_RtgCode == rtgcode && p.U_RtgOprCode.ToString().Equals(rtgoprcode))
                && (p.U_Direction == ManufacturingOrderOperationBindEventHandler.GetItemDirectionFormString(direction))&&(p.U_IOOprCode.ToString().Equals(iOOPRcode)));
        }
    }
}
