namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using PostSharp.Patterns.Diagnostics;
    using PostSharp.Patterns.Diagnostics.Custom;

    /// <summary>
    /// This class sets the message flag only in the five event overrides below; no other event on
    /// this form sets it here.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// AttributeExclude drops any LogIfFailed applied to this method from assembly or type
        /// level, so the aspect does not log a failure here. The same holds for every override
        /// below.
        /// </summary>
        [LogIfFailed(AttributeExclude = true, AttributePriority = 1)]
        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Do not remove this line - no ProcessForce messages will currently be shown if PItemEvent.ErrorMessage is assigned
            HandleMarketingDocumentErrorMessages = true;
        }


        [LogIfFailed(AttributeExclude = true, AttributePriority = 1)]
        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Do not remove this line - no ProcessForce messages will currently be shown if PItemEvent.ErrorMessage is assigned
            HandleMarketingDocumentErrorMessages = true;
        }

        [LogIfFailed(AttributeExclude = true, AttributePriority = 1)]
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Do not remove this line - no ProcessForce messages will currently be shown if PItemEvent.ErrorMessage is assigned
            HandleMarketingDocumentErrorMessages = true;
        }

        [LogIfFailed(AttributeExclude = true, AttributePriority = 1)]
        public override void OnGridSortBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Do not remove this line - no ProcessForce messages will currently be shown if PItemEvent.ErrorMessage is assigned
            HandleMarketingDocumentErrorMessages = true;
        }

        /// <summary>
        /// This is the only After handler, so the flag is set after the press has run rather than
        /// before it.
        /// </summary>
        [LogIfFailed(AttributeExclude = true, AttributePriority = 1)]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Do not remove this line - no ProcessForce messages will currently be shown if PItemEvent.ErrorMessage is assigned
            HandleMarketingDocumentErrorMessages = true;
        }
    }
}
