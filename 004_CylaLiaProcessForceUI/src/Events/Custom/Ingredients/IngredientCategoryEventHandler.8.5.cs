using CylaLia.Core.UI.Events;
using CylaLia.Core.DI;
using NLog;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Registers this handler for the "DORBEFEN_IdgCategory" form. Every override leaves the form
    /// unchanged, so each event only produces a PostSharp [Log] trace of the call, its parameters
    /// and timing. Logic added to a body runs inside that trace.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        //OnKeyDownAfter
        [Log]
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        //OnGotFocusAfter
        [Log]
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        //OnLostFocusAfter
        [Log]
        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        //OnComboSelectAfter
        [Log]
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        //OnClickAfter
        [Log]
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
