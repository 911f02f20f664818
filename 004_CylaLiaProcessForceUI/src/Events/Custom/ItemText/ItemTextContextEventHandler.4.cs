/*
 * Handles two menu IDs in two phases: before the click it saves the current form in mForm, and
 * after the click it focuses that form's CodBox edit text.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
  using CylaLia.Core.UI.Attributes;
  using CylaLia.Core.UI.Events;
  using CylaLia.ProcessForce.API.UI.Tools;

  using PostSharp.Extensibility;
  using PostSharp.Patterns.Diagnostics;

  using SAPbouiCOM;

  [LogExceptions]
  [EnableEvent("DORBEFEN_IText")]
  class ItemTextContextEventHandler:ApplicationContextMenuEvent
  {
    public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
    {
      if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
      {
        mForm = menuEvent.CurrentForm;
      }
    }

    public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
    {
      if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
      {
        // Relies on mForm having been set by the before phase for the same menu ID.
        FormTools.SetFocusOnEditTextItem(this.mForm, "CodBox");

      }
    }
  }
}
