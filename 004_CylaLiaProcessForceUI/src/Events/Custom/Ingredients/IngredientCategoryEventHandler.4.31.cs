/*
 * Handles item events for the form type named on the class by overriding five before-event
 * callbacks with empty bodies, so nothing runs here for key-down, menu highlight, print,
 * print-data or edit-report events on that form.
 */
using System.Windows.Forms;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.BusinessLogic.Services;
using CylaLia.ProcessForce.ImportExport.UI.UDOForms;
using CylaLia.ProcessForce.UI.Base;
using CylaLia.ProcessForce.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.ProcessForce.Android.Settings;
using CylaLia.Core;
using CylaLia.Core.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Registers this handler for forms of type "DORBEFEN_IdgCategory", so the dispatcher routes that
    /// screen's item events here.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The itemEvent is passed by ref so an override could change it, but none of these bodies
        /// touch it.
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

        /// <summary>
        /// Print-data has its own callback, separate from print, and also takes no action.
        /// </summary>
        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
