/*
 * After either of two menu commands on the rework-reason form, moves keyboard focus to its CodBox
 * edit field: the Before handler remembers the form and the After handler focuses the field on it.
 */
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReworkReasons
{
  using CylaLia.Core.UI.Attributes;
  using CylaLia.Core.UI.Events;
  using CylaLia.ProcessForce.API.UI.Tools;
  using SAPbouiCOM;


  /// <summary>
  /// Handles menu events only for forms of type DORBEFEN_RWReasonCodes, the rework-reason form.
  /// </summary>
  [EnableEvent("DORBEFEN_RWReasonCodes")]
  internal class ReworkReasonsContextEventHandler : ApplicationContextMenuEvent
  {
    public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
    {
      if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
      {
        // Stored so the After handler for these same menu IDs focuses CodBox on the form the
        // command was issued from.
        mForm = menuEvent.CurrentForm;
      }
    }

    public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
    {
      if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
      {
        FormTools.SetFocusOnEditTextItem(mForm, "CodBox");
      }
    }
  }
}
