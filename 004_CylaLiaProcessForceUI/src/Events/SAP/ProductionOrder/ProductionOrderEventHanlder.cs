/*
 * Hides forms of type "65211" while they load whenever the standard production setting, checked
 * for the current company user's signature, is off. HandleEvent accepts only events whose
 * FormTypeEx matches that type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Queries;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
  [EnableEvent("65211")]
  internal class ProductionOrderEventHanlder : ApplicationItemEvent
  {
    public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
    {
      if (!Query.Queries.IsStandardProductionEnabledSettingFromThreeLevels("", ConnectionHolder.GetCompany("").UserSignature))
      {
        itemEvent.CurrentForm.Visible = false;
        itemEvent.CurrentForm.VisibleEx = false;
      }
    }

    public override bool HandleEvent(ref PItemEvent itemEvent)
    {
      return itemEvent.FormTypeEx == "65211";
    }
  }
}
