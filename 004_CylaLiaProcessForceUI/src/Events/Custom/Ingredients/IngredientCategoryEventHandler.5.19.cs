/*
 * Each override forwards its event unchanged to the ApplicationItemEvent base, so the form bound
 * by the attribute behaves as the base class defines, and the overrides are where form-specific
 * handling can be added.
 */
using CylaLia.Core.DbObjects;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Grid;
using CylaLia.Core.UI.Grid.Cells;
using CylaLia.Core.UI.Grid.Columns;
using CylaLia.Core.UI.Menus;
using CylaLia.Core.UI.Referneces;
using CylaLia.ProcessForce.UI.Forms.Custom;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients {
  /// <summary>
  /// The attribute binds this handler to the form type "DORBEFEN_IdgCategory"; changing the string
  /// detaches every override below from that screen.
  /// </summary>
  [EnableEvent("DORBEFEN_IdgCategory")]
  class IngredientCategoryEventHandler : ApplicationItemEvent
  {
    /// <summary>
    /// itemEvent is passed by ref, so any change or replacement the base makes reaches the caller;
    /// new code should keep this base call.
    /// </summary>
    public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)    {
      base.OnFormKeyDownBefore(FormUID, ref itemEvent);
    }

    public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
    {
      base.OnFormMenuHighLightBefore(FormUID, ref itemEvent);
    }

    /// <summary>
    /// Like the other overrides, only delegates to the base.
    /// </summary>
    public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
    {
      base.OnPrintBefore(FormUID, ref itemEvent);

    }

    public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent) {
      base.OnPrintDataBefore(FormUID, ref itemEvent);
    }

    /// <summary>
    /// Delegates to the base as well.
    /// </summary>
    public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
    {
      base.OnEditReportBefore(FormUID, ref itemEvent);
    }
  }
}
