/*
 * Ties the ApplicationItemEvent item-event hooks to one user table's forms by overriding the
 * before-event hooks for lost focus, combo selection, click, double-click and matrix link presses.
 */
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.ProcessForce.API.Documents.CatchWeight;
using CylaLia.ProcessForce.UI.StandardItemManagers.FormActivations;
using CylaLia.Core.UI.Controls.General;
using CylaLia.Core.UI.Events.Args;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.StandardItemManagers;
using CylaLia.ProcessForce.UI.StandardItemManagers.General;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
  /// <summary>
  /// Registers this handler for forms of the DORBEFEN_IdgCategory table only; every override below is
  /// an empty before-event handler for that table's forms.
  /// </summary>
  [EnableEvent("DORBEFEN_IdgCategory")]
  internal class IngredientCategoryEventHandler : ApplicationItemEvent
  {
    /// <summary>
    /// The event arrives by ref, so a body here could replace the caller's PItemEvent; left empty,
    /// it stays unchanged.
    /// </summary>
    public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
    {
      
    }

    /// <summary>
    /// The body is empty, so the base class's combo-select handling is not called from here.
    /// </summary>
    public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
    {
      
    }

    public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
    {
      
    }

    public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
    {
    }

    /// <summary>
    /// Like the other overrides, this one does not call the base implementation.
    /// </summary>
    public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
    {
    }
  }
}
