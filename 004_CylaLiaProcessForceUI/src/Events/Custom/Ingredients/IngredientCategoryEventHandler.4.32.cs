/*
 * Writes one debug log line for each of five before-phase form events (unload, activate,
 * deactivate, close, resize), and none of the handlers changes the event it receives.
 */
using CylaLia.Core.Logging;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Because the field is static, all instances of this handler share this one logger.
        /// </summary>
        private static CTLogger logging = new CTLogger();

        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The message is the fixed prefix followed by the name the helper reports for the
            // running method, so that name is the only thing that tells the five handlers' log
            // lines apart.
            logging.LogDebug("IdgCategory : " + Common.Logging.Helpers.Extensions.GetCurrentMethod());
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            logging.LogDebug("IdgCategory : " + Common.Logging.Helpers.Extensions.GetCurrentMethod());
        }

        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            logging.LogDebug("IdgCategory : " + Common.Logging.Helpers.Extensions.GetCurrentMethod());
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            logging.LogDebug("IdgCategory : " + Common.Logging.Helpers.Extensions.GetCurrentMethod());
        }
        /// <summary>
        /// itemEvent is passed by ref but left unchanged here, as in the other handlers.
        /// </summary>
        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {
            logging.LogDebug("IdgCategory : " + Common.Logging.Helpers.Extensions.GetCurrentMethod());
        }

    }
}
