/*
 * Opens a new bill of materials report form after a click on the menu event named in the
 * attribute, and does nothing before the click.
 */
using CylaLia.ProcessForce.UI.Events.Custom.Reports.BillOfMaterialsReport.Services;

namespace CylaLia.ProcessForce.UI.Events.Custom.Reports.BillOfMaterialsReport {
  [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_BOMREP")]
  internal class BillOfMaterialsReportMenuEventHandler : global::CylaLia.Core.UI.Events.ApplicationContextMenuEvent {
    public override void OnMenuClickBefore(ref global::CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent) {
    }

    public override void OnMenuClickAfter(ref global::CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent) {
      // Each click takes a fresh random value as the form's unique id for the new form.
      var formUID = Core.RandomValueGenerator.Instance.GetValue().ToString();
      new BillOfMaterialsReportForm(formUID).Show();
    }
  }
}
