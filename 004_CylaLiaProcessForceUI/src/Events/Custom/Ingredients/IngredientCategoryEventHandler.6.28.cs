/*
 * Ties an SAP Business One item event handler, via the EnableEvent attribute, to five
 * before-events; every override has an empty body, so only PostSharp's Log aspect acts, recording
 * each call.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls the base method, so any handling the base class defines
        /// for these events does not run.
        /// </summary>
        [Log]
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        [Log]
        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        [Log]
        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        [Log]
        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        [Log]
        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
