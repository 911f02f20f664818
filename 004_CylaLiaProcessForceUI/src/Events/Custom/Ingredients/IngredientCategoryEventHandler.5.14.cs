/*
 * Attaches to the form identified as DORBEFEN_IdgCategory through the EnableEvent attribute and
 * overrides five "Before" hooks of ApplicationItemEvent. Each override has an empty body and never
 * touches the event passed by reference, so these events on that form go ahead unchanged.
 */
using System;
using System.Xml.XPath;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms.Forms.Custom.Queries.CostAccounting;
using CylaLia.Core.UI.CflWrapping;
using CylaLia.ProcessForce.API.General.Errors;
using CylaLia.ProcessForce.API.Calculations;
using CylaLia.ProcessForce.API.Documents.Databases;
using CylaLia.Core.Exceptions.Aspects;
using CylaLia.Core.Exceptions.PF.API;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// EventHandler for Ingredient Category
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        #region Event methods

        #region OnFormKeyDownBefore
        /// <summary>
        /// The empty body adds no handling and never changes itemEvent, so a key press on the
        /// DORBEFEN_IdgCategory form goes on exactly as it arrived.
        /// </summary>
        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        #endregion

        #region OnFormMenuHighLightBefore

        /// <summary>
        /// Menu highlights on this form pass through untouched, because the body is empty and never
        /// changes itemEvent.
        /// </summary>
        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        #endregion

        #region OnPrintBefore
        /// <summary>
        /// Print requests go on as they arrived, since nothing here reads or alters itemEvent.
        /// </summary>
        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        #endregion

        #region OnPrintDataBefore
        /// <summary>
        /// Printing of data proceeds with the original itemEvent, which this empty body never
        /// modifies.
        /// </summary>
        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        #endregion

        #region OnEditReportBefore
        /// <summary>
        /// The empty body leaves itemEvent unchanged, so report editing continues as requested.
        /// </summary>
        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        #endregion
        #endregion
    }
}
