/*
 * Handles item events for the form named in the EnableEvent attribute. Each of its five
 * before-event overrides (unload, activate, deactivate, close and resize) passes its arguments
 * unchanged to the ApplicationItemEvent base, so it behaves like the base class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
  [EnableEvent("DORBEFEN_IdgCategory")]
  internal class IngredientCategoryEventHandler : ApplicationItemEvent
  {
    /// <summary>
    /// itemEvent is passed by ref, so changes the base call makes to it reach the caller. Code
    /// placed before the base call would run first.
    /// </summary>
    public override void OnFormUnLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
    {
      base.OnFormUnLoadBefore(FormUID, ref itemEvent);
    }
    public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
    {
      base.OnFormActivateBefore(FormUID, ref itemEvent);
    }
    public override void OnFormDeactivateBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
    {
      base.OnFormDeactivateBefore(FormUID, ref itemEvent);
    }
    public override void OnFormCloseBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
    {
      base.OnFormCloseBefore(FormUID, ref itemEvent);
    }
    public override void OnFormResizeBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
    {
      base.OnFormResizeBefore(FormUID, ref itemEvent);
    }
  }
}
