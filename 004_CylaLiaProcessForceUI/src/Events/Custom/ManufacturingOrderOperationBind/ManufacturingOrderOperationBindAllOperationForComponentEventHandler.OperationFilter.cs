/*
 * Checks bill-of-materials and manufacturing order routing input/output lines against one stored
 * routing code, operation code, direction and input/output operation code; both overloads apply
 * the same four tests, and all must hold.
 */
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    internal partial class ManufacturingOrderOperationBindAllOperationForComponentEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        private sealed class OperationFilter
        {
            /// <summary>
            /// Compared with ==, which resolves at run time from the stored value's type because
            /// the field is dynamic.
            /// </summary>
            internal dynamic rtgcode;
            /// <summary>
            /// Matched through ToString().Equals, so this value only matches when it holds an equal
            /// string.
            /// </summary>
            internal dynamic rtgoprcode;
            internal dynamic iOOPRcode;
            /// <summary>
            /// Converted by GetItemDirectionFormString before each comparison with U_Direction.
            /// </summary>
            internal dynamic direction;

            internal bool MatchesOperation(IBillOfMaterialRoutingOperationInputOutput x)
            {
                return x.U_RtgCode == rtgcode && x.U_RtgOprCode.ToString().Equals(rtgoprcode) && x.U_Direction == ManufacturingOrderOperationBindEventHandler.GetItemDirectionFormString(direction) && x.U_IOOprCode.ToString().Equals(iOOPRcode);
            }

            internal bool MatchesOperation(IManufacturingOrderRoutingOperationInputOutput p)
            {
                return p.U_RtgCode == rtgcode
                    && p.U_RtgOprCode.ToString().Equals(rtgoprcode)
                    && p.U_Direction == ManufacturingOrderOperationBindEventHandler.GetItemDirectionFormString(direction)
                    && p.U_IOOprCode.ToString().Equals(iOOPRcode);
            }
        }
    }
}
