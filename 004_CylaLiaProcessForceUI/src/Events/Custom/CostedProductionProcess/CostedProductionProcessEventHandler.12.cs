/*
 * Handles item events of forms whose type is "DORBEFEN_CostedProductionProcess". HandleEvent
 * accepts only that form type. OnItemPressedAfter closes the form when the pressed item is the OK
 * button named in CostedRouteForm.Controls. Both methods rethrow any exception unchanged.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.SBO.Context;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.CostedRoute;
using SAPbouiCOM;
using PostSharp.Aspects;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Contracts;
using System.Windows.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom.CostedRoute.DataControl;


namespace CylaLia.ProcessForce.UI.Events.Custom.CostedProductionProcess
{
    [EnableEvent("DORBEFEN_CostedProductionProcess")]
    public class CostedProductionProcessEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the OK button's UID closes the form; presses on any other item fall through
                // to the return with no effect.
                if (itemEvent.ItemUID.Equals(CylaLia.ProcessForce.UI.Forms.Custom.CostedRoute.CostedRouteForm.Controls.OkButton))
                {
                    itemEvent.CurrentForm.Close();
                }
                return;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // The match is exact and case-sensitive; a null FormTypeEx throws a
                // NullReferenceException, which the catch below rethrows.
                bool isObsługiwana = itemEvent.FormTypeEx.Equals("DORBEFEN_CostedProductionProcess");
                return isObsługiwana;
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
