/*
 * Closes forms of type DORBEFEN_CostedRoute once the item named by
 * CostedRouteForm.Controls.OkButton has been pressed. HandleEvent filters events to that form
 * type.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Services;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Extensions;
using CylaLia.ProcessForce.SystemForms;
using CylaLia.ProcessForce.UI.Forms.Custom.CostedRoute;
using SAP=SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostedRoute
{
  [EnableEvent("DORBEFEN_CostedRoute")]
  public class CostedRouteEventHandler : ApplicationItemEvent
  {
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the item UID is compared, and presses on any other item leave the form open.
            if (itemEvent.ItemUID.Equals(CostedRouteForm.Controls.OkButton))
            {
                itemEvent.CurrentForm.Close();
            }
        }

      public override bool HandleEvent(ref PItemEvent itemEvent)
      {
        return itemEvent.FormTypeEx.Equals("DORBEFEN_CostedRoute");
      }
  }
}
