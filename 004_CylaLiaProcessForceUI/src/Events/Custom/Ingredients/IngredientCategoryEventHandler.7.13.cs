using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the form type "DORBEFEN_IdgCategory"; with the Log aspect below, each
    /// empty override still logs entry, exit and exceptions, skipping types marked
    /// ExcludeFromLogging.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IdgCategory")]
    [PostSharp.Patterns.Diagnostics.Log(AttributeTargetTypeAttributesExclude = new System.Type[] { typeof(CylaLia.Core.ExcludeFromLoggingAttribute) })]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        // Overrides are empty on purpose; their presence enables event logging.
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
