/*
 * Handles five "before" item events (choose-from-list, right-click, menu click, data add and data
 * update) for the source registered through the EnableEvent attribute on the class. Each override
 * returns without changing the itemEvent it receives by ref, and any exception from its try block
 * reaches the caller unchanged.
 */
using CylaLia.Core.UI.Attributes;

using CylaLia.Core.UI.Events;
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// The attribute's string ties this handler to one form or event source.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch
            {
                // A bare throw rethrows with the original stack trace kept.
                throw;
            }
        }

        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }

        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }
    }
}
