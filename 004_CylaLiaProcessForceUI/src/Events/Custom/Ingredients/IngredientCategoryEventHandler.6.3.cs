/*
 * Declares an item-event handler class tied, by the EnableEvent attribute, to the string it names.
 * Its five before-event overrides (choose-from-list, right click, menu click, data add and data
 * update) have empty bodies, so they do no work of their own.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using SAPbouiCOM;
    using CylaLia.ProcessForce;
    using PostSharp.Patterns.Diagnostics;

    /// <summary>
    /// The wildcard pattern applies the logging aspect to every type in this namespace, not only to
    /// this class.
    /// </summary>
    [LoggingAspect(AttributeTargetTypes = "CylaLia.ProcessForce.UI.Events.Custom.Ingredients.*")]
    [EnableEvent("DORBEFEN_IdgCategory")]

    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The itemEvent argument is passed by ref, but none of these empty bodies reads or changes
        /// it or FormUID.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
