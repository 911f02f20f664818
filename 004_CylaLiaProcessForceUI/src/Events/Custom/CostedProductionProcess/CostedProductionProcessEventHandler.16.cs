/*
 * Closes forms of type DORBEFEN_CostedProductionProcess when the item whose UID equals
 * CostedRouteForm.Controls.OkButton is pressed. HandleEvent limits the handler to that form type.
 */
using System;
using System.Runtime.CompilerServices;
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

namespace CylaLia.ProcessForce.UI.Events.Custom.CostedProductionProcess
{
  [EnableEvent("DORBEFEN_CostedProductionProcess")]
  public class CostedProductionProcessEventHandler : ApplicationItemEvent
  {
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // This runs after the press has been handled, so the press itself still completes.
            // Presses on any other item are ignored.
            if (itemEvent.ItemUID.Equals(CostedRouteForm.Controls.OkButton))
            {
                itemEvent.CurrentForm.Close();
            }
        }

      public override bool HandleEvent(ref PItemEvent itemEvent)
      {
        return itemEvent.FormTypeEx.Equals("DORBEFEN_CostedProductionProcess");
      }
  }
}
