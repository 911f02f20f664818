using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;


namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
        /// <summary>
        /// Binds this handler to forms of type DORBEFEN_IdgCategory; the empty overrides below take no
        /// action, so each event on that form proceeds unchanged.
        /// </summary>
        [EnableEvent("DORBEFEN_IdgCategory")]
	class IngredientCategoryEventHandler : ApplicationItemEvent
	{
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
