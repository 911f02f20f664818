/*
 * Declares an item-event handler for one form type, whose five before-event overrides all have
 * empty bodies. None of them calls the base implementation or changes the event passed by
 * reference, so these events run no code in this handler.
 */
using NLog;

using PostSharp.Patterns.Diagnostics;

using SAPbouiCOM;

using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventArguments;
using CylaLia.Core.UI.MatrixManagement;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Grids;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to item events of the form type "DORBEFEN_IdgCategory"; the overrides below
    /// only take effect for that form.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Empty body, so a collapse press on a matrix reaches no logic here.
        /// </summary>
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Validation before the event runs no check in this handler.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
