/*
 * Provides a filter that selects manufacturing order routing input/output entries matching stored
 * routing, operation, direction and input/output operation codes.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [EnableEvent("DORBEFEN_MOOBREP")]
    internal class ManufacturingOrderOperationBindAllOperationForComponentEventHandler : ApplicationItemEvent
    {
        private sealed class OperationFilter
        {
            /// <summary>
            /// Dynamic fields are compared at runtime using the actual types of their values.
            /// </summary>
            internal dynamic rtgcode;
            internal dynamic rtgoprcode;
            internal dynamic direction;
            internal dynamic iOOPRcode;

            internal bool MatchesOperation(IManufacturingOrderRoutingOperationInputOutput p)
            {
                // Returns true only if all four criteria match; operation codes are compared as
                // text, and the stored direction is first converted to a direction value.
                return p.U_RtgCode == rtgcode
                    && p.U_RtgOprCode.ToString().Equals(rtgoprcode)
                    && p.U_Direction == ManufacturingOrderOperationBindEventHandler.GetItemDirectionFormString(direction)
                    && p.U_IOOprCode.ToString().Equals(iOOPRcode);
            }
        }
    }
}
