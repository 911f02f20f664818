using CylaLia.ProcessForce.UI.Screens.ManufacturingOrderRelations;
using CylaLia.Core.Controls.FormStates.States;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
  /// <summary>
  /// Binds this handler to screen "DORBEFEN_MORRel"; item events come entirely from
  /// ApplicationItemEvent.
  /// </summary>
  [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MORRel")]
  class ManufacturingOrderRelationsEventHandler : global::CylaLia.Core.UI.Events.ApplicationItemEvent
  {
  }
}
