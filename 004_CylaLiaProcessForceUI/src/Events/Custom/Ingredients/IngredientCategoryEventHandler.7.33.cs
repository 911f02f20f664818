/*
 * Receives five events of the form named in the class's EnableEvent attribute and answers each
 * with an empty override, so the only effect is the entry and exit tracing added by the PostSharp
 * Log aspects. No override calls its base implementation or writes to the itemEvent passed by
 * reference, so the caller gets that value back as it sent it.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// The form type string "DORBEFEN_IdgCategory" ties this handler to the host's form; if it stops
    /// matching the registered form type, none of these overrides are reached.
    /// </summary>
    [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IdgCategory")]
    [global::PostSharp.Patterns.Diagnostics.Log(AttributeTargetTypeAttributes = global::PostSharp.Extensibility.MulticastAttributes.Protected | global::PostSharp.Extensibility.MulticastAttributes.NonAbstract, AttributeTargetTypes = new string[] {
        "CylaLia.ProcessForce.UI.Events.*"}, AttributeExcludeTypes = new string[] {
        "CylaLia.ProcessForce.UI.PFForm"}, AttributeTargetMemberAttributes = global::PostSharp.Extensibility.MulticastAttributes.NonAbstract | global::PostSharp.Extensibility.MulticastAttributes.Private | global::PostSharp.Extensibility.MulticastAttributes.Protected | global::PostSharp.Extensibility.MulticastAttributes.Public, AttributePriority = 1, AttributeTargetElements = global::PostSharp.Extensibility.MulticastTargets.Method)]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        // Deleting this empty override would let the base class's OnFormDataDeleteBefore run for
        // this form again.
        [global::PostSharp.Patterns.Diagnostics.Log(AttributePriority = 1, AttributeTargetElements = global::PostSharp.Extensibility.MulticastTargets.Method)]
        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        { }
        // Nothing is checked or changed here, so a data load on this form goes on with no work
        // added by this class.
        [global::PostSharp.Patterns.Diagnostics.Log(AttributePriority = 1, AttributeTargetElements = global::PostSharp.Extensibility.MulticastTargets.Method)]
        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        { }
        // FormUID is not read, so this no-op applies alike to every open instance of the form.
        [global::PostSharp.Patterns.Diagnostics.Log(AttributePriority = 1, AttributeTargetElements = global::PostSharp.Extensibility.MulticastTargets.Method)]
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        { }
        // Empty like the others, so grid sorting gets no handling from this class.
        [global::PostSharp.Patterns.Diagnostics.Log(AttributePriority = 1, AttributeTargetElements = global::PostSharp.Extensibility.MulticastTargets.Method)]
        public override void OnGridSortBefore(string FormUID, ref PItemEvent itemEvent)
        { }
        // This is the one After event among the five, and like the Before ones it does nothing
        // beyond the logged call.
        [global::PostSharp.Patterns.Diagnostics.Log(AttributePriority = 1, AttributeTargetElements = global::PostSharp.Extensibility.MulticastTargets.Method)]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        { }
    }
}
