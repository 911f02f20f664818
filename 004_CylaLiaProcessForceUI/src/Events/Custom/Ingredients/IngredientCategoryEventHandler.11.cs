/*
 * Marks the class with the EnableEvent attribute and one key string, then overrides five
 * after-event callbacks with empty bodies, so those calls reach this class and return without
 * effect.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
	[EnableEvent("DORBEFEN_IdgCategory")]
	class IngredientCategoryEventHandler : ApplicationItemEvent
	{
            /// <summary>
            /// Each override receives the form's UID and the event by reference, but none of them
            /// reads or changes either one.
            /// </summary>
            public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
            {
            }

            public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
            {
            }

            public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
            {
            }

            public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
            {
            }

            public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
            {
            }

	}
}
