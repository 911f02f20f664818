/*
 * Moves focus to the "grpCodBox" edit field after menu commands 1281 or 1282 on forms matching the
 * attribute. The before-click step stores the current form in mForm and the after-click step
 * reuses it, so the two must run in that order for the same command.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Custom;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using ApplicationContextMenuEvent = CylaLia.Core.UI.Events.ApplicationContextMenuEvent;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    [EnableEvent("DORBEFEN_ResourceGroup")]
    internal class ResourceGroupContextHandler : ApplicationContextMenuEvent
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Kept for the after-click step, which reads this field rather than its own
                    // event's form.
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (Exception e)
            {
                logger.Error(e.Message,e);
                
                // Logs first, then rethrows so the failure still reaches the caller.
                throw;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    FormTools.SetFocusOnEditTextItem(mForm,"grpCodBox");
                }
            }
            catch (Exception e)
            {
                logger.Error(e.Message,e);
                
                throw;
            }
        }
    }
}
