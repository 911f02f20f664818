/*
 * Handles five "Before" events of one form type (key down, menu highlight, print, print data and
 * edit report) with empty overrides, so no code runs here for them and the base
 * ApplicationItemEvent implementations are not called.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Args;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using SAPbouiCOM;
using KeyDownEvent = CylaLia.Core.UI.Events.KeyDownEvent;
using UIApplication = CylaLia.Core.UI.UIApplication;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.BusinessObjects.GIS;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Registers this handler for the form type "DORBEFEN_IdgCategory"; the five overrides below apply
    /// only to that form.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is passed by ref but never assigned, so the caller gets back the same event
        /// values.
        /// </summary>
        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
             
        }

        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {
             
        }
 
        /// <summary>
        /// The body is empty, so printing this form gets no extra handling here.
        /// </summary>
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
