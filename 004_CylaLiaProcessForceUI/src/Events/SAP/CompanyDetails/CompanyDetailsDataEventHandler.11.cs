/*
 * Handles application data events for form type "136": HandleEvent accepts only forms whose
 * FormTypeEx is "136", and nothing runs after an update.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;

using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.CompanyDetails {
  [EnableEvent("136")]
  internal class CompanyDetailsDataEventHandler : ApplicationDataEvent {
    /// <summary>
    /// Empty override, so accepted data-update events trigger no action.
    /// </summary>
    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo) { }

    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) {
      return businessObjectInfo.FormTypeEx == "136";
    }
  }
}
