/*
 * Declares an item-event handler for one form type that overrides five hooks: four "Before" hooks
 * and one "After" hook. Since none of the overrides calls base, the ApplicationItemEvent
 * implementations of these hooks do not run for that form.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Args;
using CylaLia.ProcessForce.API.Accessors;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.SaleOrders;
using CylaLia.ProcessForce.Application.Managers.DataTemplateProviders.Ingredients;
using CylaLia.ProcessForce.Application.Managers.DataTemplates.AddOns;
using CylaLia.ProcessForce.Application.Managers.DataTemplates.Ingredients;
using CylaLia.ProcessForce.Application.Managers.SAPBusinessObjects;
using CylaLia.ProcessForce.Application.Managers.UI.Constants;
using CylaLia.ProcessForce.Application.Managements.ManagementHelpers;
using CylaLia.ProcessForce.DataTypes;
using CylaLia.ProcessForce.UI.AddOns.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Custom.BOMs;
using CylaLia.ProcessForce.UI.Events.Custom.SalesOrders;
using PostSharp.Extensibility;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the form type "DORBEFEN_IdgCategory"; every override below is empty, so
    /// each hooked event falls through to the standard screen behaviour.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Left empty without calling base, so no work is done in this hook. Code added here runs
        /// for this form only.
        /// </summary>
        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Also empty. Any picker handling for this form must be added here or it is not done.
        /// </summary>
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnGridSortBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// This is the only "After" hook overridden. It runs when the event has already been
        /// handled, so code placed here cannot act before the press.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }

}
