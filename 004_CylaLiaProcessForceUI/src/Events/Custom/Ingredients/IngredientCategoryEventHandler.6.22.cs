using System;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Subscribes this handler only to events of the form type "DORBEFEN_IdgCategory"; other forms
    /// never reach these overrides.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Every override is empty, so each before-event proceeds unchanged; itemEvent is passed by
        /// ref, so a handler could alter or stop it here.
        /// </summary>
        public override void OnChooseFromListBefore(String FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnRightClickBefore(String FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnMenuClickBefore(String FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormDataAddBefore(String FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormDataUpdateBefore(String FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
