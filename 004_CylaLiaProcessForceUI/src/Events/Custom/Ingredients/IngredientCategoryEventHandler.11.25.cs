/*
 * Binds an item-event handler to the ingredient category form and overrides five after-event
 * callbacks with empty bodies. Because none of them calls the base implementation, whatever the
 * base class does for these events is skipped for this form.
 */
using CylaLia.Core.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.Models.Logic;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI;
using SAPbouiCOM;
using CylaLia.ProcessForce.Forms.General;
using CylaLia.ProcessForce.UI.Forms.SimpleMDGridAndDetail;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.Models;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Converter;
using CylaLia.Core.UI.Events.PropertyEventHandler.SapEvents;
using CylaLia.ProcessForce.Reports;
using CylaLia.ProcessForce.Forms.ActivityTypes;
using CylaLia.ProcessForce.API.Constants;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Registers this handler for the "DORBEFEN_IdgCategory" form; the attribute string must match
    /// that form's type exactly, or none of these overrides are reached.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Left empty, so printing data starts no extra work for this form.
        /// </summary>
        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Editing a report gets no follow-up handling from this form.
        /// </summary>
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// A choose-from-list selection is not processed here after it closes.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// A right-click adds no handling here.
        /// </summary>
        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        /// <summary>
        /// A menu click adds no handling here.
        /// </summary>
        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
