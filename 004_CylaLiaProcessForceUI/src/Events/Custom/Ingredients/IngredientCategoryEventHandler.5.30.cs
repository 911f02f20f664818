using CylaLia.Core.UI.Events;
using SboForm_UDO = CylaLia.ProcessForce.UI.Forms.UserDefined.IngredientsCategoryForm;
using CylaLia.Core.UI.Attributes;
using _Q = CylaLia.Core.DI.Database._Dev.Queries.UserParameters.GetUserParameterById;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds these handlers to the form registered as "DORBEFEN_IdgCategory"; the string must match
    /// that form's type for any of them to be called. Every override below is left empty and never
    /// touches the ref itemEvent, so each key-press, menu-highlight, print, print-data and
    /// edit-report event passes through unchanged and the screen keeps its standard behaviour. Code
    /// added to a handler here runs before the event itself.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        #region FormEvents
        /// <summary>
        /// Events before key down on form
        /// </summary>
        /// <param name="FormUID">UID Form</param>
        /// <param name="itemEvent">Structura zdarzeń form</param>
        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Events before menu highlight
        /// </summary>
        /// <param name="FormUID">UID Form</param>
        /// <param name="itemEvent">Structura zdarzeń form</param>
        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        #endregion

        #region ReportsEvents

        /// <summary>
        /// Events before print report
        /// </summary>
        /// <param name="FormUID">UID Form</param>
        /// <param name="itemEvent">Structura zdarzeń form</param>
        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Events before load data to report
        /// </summary>
        /// <param name="FormUID">UID Form</param>
        /// <param name="itemEvent">Structura zdarzeń form</param>
        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Events before open edit report window
        /// </summary>
        /// <param name="FormUID">UID Form</param>
        /// <param name="itemEvent">Structura zdarzeń form</param>
        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        #endregion
    }
}
