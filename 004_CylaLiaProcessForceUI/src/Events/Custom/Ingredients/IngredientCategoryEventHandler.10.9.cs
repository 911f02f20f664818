namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;


    /// <summary>
    /// The <see cref="IngredientCategoryEventHandler" /> class is used for handling events related to the IngredientCategory UDO .
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Called after print data.
        /// </summary>
        /// <param name="FormUID">The form UID.</param>
        /// <param name="itemEvent">The <see cref="PItemEvent"/>.</param>
        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Called after edit report.
        /// </summary>
        /// <param name="FormUID">The form UID.</param>
        /// <param name="itemEvent">The <see cref="PItemEvent" />.</param>
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Called after choose from list.
        /// </summary>
        /// <param name="FormUID">The form UID.</param>
        /// <param name="itemEvent">The <see cref="PItemEvent" />.</param>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Called after right click.
        /// </summary>
        /// <param name="FormUID">The form UID.</param>
        /// <param name="itemEvent">The <see cref="PItemEvent" />.</param>
        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Called after menu click.
        /// </summary>
        /// <param name="FormUID">The form UID.</param>
        /// <param name="itemEvent">The <see cref="PItemEvent" />.</param>
        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
