/*
 * Relabels the rework-reason-group form as it loads by replacing the caption of each matrix column
 * and the form title with translated text; HandleEvent admits only item events whose form type
 * equals UdoCode.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ReworkReasonGroup
{
  using CylaLia.Core.Translations;
  using CylaLia.Core.UI.Events;

  using SAPbouiCOM;
  using PostSharp.Patterns.Diagnostics;

  internal class ReworkReasonGroupEventHandler : ApplicationItemEvent
  {
    public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
    {
      // Item "3" is the grid whose "Code" and "Name" headers get translated captions before the
      // form is shown.
      Matrix matrix = itemEvent.CurrentForm.Items.Item("3").Specific;
      matrix.Columns.Item("Code").TitleObject.Caption = Translation.GetTranslatedMessage("RWReasonGroup_Code_Column");
      matrix.Columns.Item("Name").TitleObject.Caption = Translation.GetTranslatedMessage("RWReasonGroup_Name_Column");
      itemEvent.CurrentForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ReworkReasonGroupTableUdoDescription");
    }

    public override bool HandleEvent(ref PItemEvent itemEvent)
    {
      return itemEvent.FormTypeEx == UdoCode;
    }
  }
}
