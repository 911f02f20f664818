/*
 * Declares a handler for item events on DORBEFEN_IdgCategory forms. Its five before-event
 * overrides all have empty bodies and do not call the base implementation, so this class adds no
 * work for those events.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbobsCOM;
using CylaLia.Core.Application;
using CylaLia.Core.DI;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Contract.Exceptions;
using CylaLia.ProcessForce.API.Contract.Results;
using CylaLia.ProcessForce.API.BusinessLogic;
using CylaLia.ProcessForce.API.Contract.Datatypes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// The attribute ties this handler to the form type DORBEFEN_IdgCategory; only events from forms
    /// of that type reach these overrides.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The event arrives by ref, so code added here could change or replace the PItemEvent that
        /// the caller sees; the empty body leaves it untouched.
        /// </summary>
        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
