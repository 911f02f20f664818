/*
 * Registers an item-event handler, bound by its attribute to the key shown, whose five overrides
 * of before-events (matrix collapse, validation, matrix load, data source load, form load) all
 * have empty bodies.
 */
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.Controls.GridViews;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events.PatternValidators;
using CylaLia.ProcessForce.BOModel.ORM.Entities;
using CylaLia.ProcessForce.BOModel.ORM.Validators;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// No override here calls base, so any base-class handling of these events does not run for
        /// this handler.
        /// </summary>
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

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
