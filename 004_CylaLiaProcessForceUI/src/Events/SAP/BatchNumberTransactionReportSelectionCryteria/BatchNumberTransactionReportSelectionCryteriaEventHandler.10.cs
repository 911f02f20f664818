/*
 * Hides this type 46 selection form when a caller raises a shared flag before it opens, and keeps
 * it hidden on later activations by storing that choice as "Y" or "N" in a one-character form data
 * source named "PF".
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionReportSelectionCryteria
{
  [EnableEvent("46")]
  internal class BatchNumberTransactionReportSelectionCryteriaEventHandler : ApplicationItemEvent
  {
    public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
    {
      itemEvent.CurrentForm.DataSources.UserDataSources.Add("PF", SAPbouiCOM.BoDataType.dt_SHORT_TEXT, 1);
      if (CylaLia.ProcessForce.API.UI.FormOpener.HideSelection)
      {
        // The flag is reset at once, so it hides only this one form load.
        CylaLia.ProcessForce.API.UI.FormOpener.HideSelection = false;
        itemEvent.CurrentForm.Visible = false;
        itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "Y";
        DisableBack = true;
      }
      else
        itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "N";
    }

    public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        // Any exception from reading "PF" is ignored and leaves visibility unchanged.
        if (itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value == "Y")
          itemEvent.CurrentForm.Visible = false;
      }
      catch
      {
      }
    }

    public override bool HandleEvent(ref PItemEvent itemEvent)
    {
      // Only form type 46 is handled.
      return itemEvent.FormType == 46;
    }
  }
}
