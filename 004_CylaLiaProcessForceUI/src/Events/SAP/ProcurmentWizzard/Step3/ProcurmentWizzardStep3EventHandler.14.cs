/*
 * Handles item events for forms whose FormTypeEx is "540010007", the only type HandleEvent
 * accepts. After load, it applies an XML form update and fills the "PFSeries" matrix column and
 * "HeaderSeries" combo box with "DORBEFEN_ManufacOrd" series in add mode. A later combo selection
 * on item "540000014" switches which series controls are visible.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.ProcessForce.UI.CFL;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.ProcessForce.UI.EventsManagement;
using PostSharp.Patterns.Diagnostics;
using System.Runtime.CompilerServices;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProcurmentWizzard.Step3
{
  public class ProcurmentWizzardStep3EventHandler : ApplicationItemEvent
  {
    public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
    {
      // Runs before the series loads, which look up "PFSeries" and "HeaderSeries" by ID on the
      // updated form.
      FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "540010007", "UI/Forms/SAP/ProcurmentWizzard/procurmentWizzardForm.xml", "procWizzard");
      (itemEvent.CurrentForm.Items.Item("540000019").Specific as SAPbouiCOM.Matrix).Columns.Item("PFSeries").ValidValues.LoadSeries("DORBEFEN_ManufacOrd", SAPbouiCOM.BoSeriesMode.sf_Add);
      (itemEvent.CurrentForm.Items.Item("HeaderSeries").Specific as SAPbouiCOM.ComboBox).ValidValues.LoadSeries("DORBEFEN_ManufacOrd", SAPbouiCOM.BoSeriesMode.sf_Add);
    }

    public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
    {
      if (itemEvent.ItemUID != "540000014")
        return;
      // Only the exact text "Production Order" matches; any other value takes the else branch.
      if ((itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.ComboBox).Selected.Value == "Production Order")
      {
        itemEvent.CurrentForm.Items.Item("HeaderSeries").Visible = true;
        // Each branch shows one pair and hides the other: the header and matrix series controls
        // against items "1320000058" and "1320000129".
        itemEvent.CurrentForm.Items.Item("1320000058").Visible = false;
        (itemEvent.CurrentForm.Items.Item("540000019").Specific as SAPbouiCOM.Matrix).Columns.Item("PFSeries").Visible = true;
        (itemEvent.CurrentForm.Items.Item("540000019").Specific as SAPbouiCOM.Matrix).Columns.Item("1320000129").Visible = false;
      }
      else
      {
        // Reverses the branch above, so switching back restores the hidden items.
        itemEvent.CurrentForm.Items.Item("HeaderSeries").Visible = false;
        itemEvent.CurrentForm.Items.Item("1320000058").Visible = true;
        (itemEvent.CurrentForm.Items.Item("540000019").Specific as SAPbouiCOM.Matrix).Columns.Item("PFSeries").Visible = false;
        (itemEvent.CurrentForm.Items.Item("540000019").Specific as SAPbouiCOM.Matrix).Columns.Item("1320000129").Visible = true;
      }
    }

    public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormTypeEx == "540010007";
  }
}
