/*
 * Overrides five before-event hooks of ApplicationItemEvent for the ingredient category form, and
 * none of them reads or changes the passed item event or the form. The key-down hook rethrows any
 * caught exception, while the menu, print and report hooks catch and drop theirs.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.WinForm;
using System.Windows.Forms;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.Services.Data.DTO;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Menus;
using CylaLia.Core.Services.Saft;
using CylaLia.Core.DataBinding;
using SAPbouiCOM;
using CylaLia.Core.UI.Events.EventParameters;
using SAPbouiCOM.Framework;
using CylaLia.Core.UI.Attributes;
using static CylaLia.ProcessForce.DICommon.ExceptionHelper;
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the screen whose form type is "DORBEFEN_IdgCategory"; events from other
    /// forms never reach these overrides.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        #region IApplicationItemEvents Members

        /// <summary>
        /// The bare throw keeps the original stack trace, so any failure here still reaches the
        /// caller.
        /// </summary>
        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception e) { throw; }
            finally { }
        }

        /// <summary>
        /// Any exception is caught and ignored, so no exception leaves this hook.
        /// </summary>
        public override void OnFormMenuHighLightBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception Ex)
            {

            }

        }

        /// <summary>
        /// Like the hooks below, itemEvent is passed by ref but never written, so the event goes
        /// back as received.
        /// </summary>
        public override void OnPrintBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception Ex)
            {

            }
        }
        /// <summary>
        /// Same pattern for print data, and no exception escapes.
        /// </summary>
        public override void OnPrintDataBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception Ex)
            {

            }
        }
        /// <summary>
        /// Same pattern for report editing, and itemEvent is left unchanged.
        /// </summary>
        public override void OnEditReportBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception Ex)
            {

            }
        }

        #endregion
    }
}
