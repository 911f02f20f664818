/*
 * Forwards lifecycle events for this form type to the static IngredientCategoryForm.Active
 * instance, and does nothing when no instance is active. Each override reads Active, checks it for
 * null, then calls one form method: unload and close both call UnloadForm, activate and deactivate
 * call the paired SetForm and UnSetForm, and resize calls ResizeForm.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.IngredientCategory;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
  /// <summary>
  /// Binds this handler to the "DORBEFEN_IdgCategory" form type, so the overrides below run only for
  /// that screen's events.
  /// </summary>
  [EnableEvent("DORBEFEN_IdgCategory")]
  internal class IngredientCategoryEventHandler : ApplicationItemEvent
  {
    /// <summary>
    /// Runs the same teardown as the close handler below.
    /// </summary>
    public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
    {
      // A null Active means no instance is open, so the event is ignored.
      if (IngredientCategoryForm.Active != null)
        IngredientCategoryForm.Active.UnloadForm();
    }

    /// <summary>
    /// SetForm on activate is undone by UnSetForm when the form is deactivated.
    /// </summary>
    public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
    {
      if (IngredientCategoryForm.Active != null)
        IngredientCategoryForm.Active.SetForm();
    }

    public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
    {
      if (IngredientCategoryForm.Active != null)
         IngredientCategoryForm.Active.UnSetForm();
    }

    public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
    {
      if (IngredientCategoryForm.Active != null)
        IngredientCategoryForm.Active.UnloadForm();
    }

    public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
    {
      if (IngredientCategoryForm.Active != null)
        IngredientCategoryForm.Active.ResizeForm();
    }
  }
}
