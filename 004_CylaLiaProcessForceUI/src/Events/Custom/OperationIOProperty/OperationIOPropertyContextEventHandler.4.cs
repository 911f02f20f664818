/*
 * Handles clicks on menu entries 1281 and 1282. Before the click is processed, it saves the
 * current form. After processing, it moves focus to the "oprCodBox" edit text on that saved form.
 * The two handlers share state through mForm, so the after-handler depends on the before-handler
 * having run first for the same click. Each handler logs any exception with its own method name
 * and then rethrows it.
 */
using System;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Catalogs;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    [EnableEvent("DORBEFEN_OIOP_CODE")]
    class OperationIOPropertyContextEventHandler: ApplicationContextMenuEvent
    {

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281"
                    || menuEvent.MenuUID == "1282")
                {
                    // The form is saved here because the after-handler uses mForm instead of
                    // reading menuEvent.CurrentForm itself.
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (Exception exc)
            {
                #region Log And Throw
                {
                    Logging.CTExceptions.LogThrowedException(
              new Logging.CTExceptionDetails
              {
                  Module = Logging.CTModules.UI,
                  ExceptionType = exc.GetType(),
                  SourceType = typeof(OperationIOPropertyContextEventHandler),
                  MethodName = "OnMenuClickBefore",
                  ErrorContent = exc
              });
                    // Using a bare throw after logging keeps the original stack trace for the
                    // caller.
                    throw;
                }
                #endregion
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281"
                    || menuEvent.MenuUID == "1282")
                {
                    // mForm holds whatever form the before-handler last stored for a matching
                    // MenuUID.
                    FormTools.SetFocusOnEditTextItem(mForm, "oprCodBox");
                }
              
            }
            catch (Exception exc)
            {
                #region Log And Throw
                {
                    Logging.CTExceptions.LogThrowedException(
              new Logging.CTExceptionDetails
              {
                  Module = Logging.CTModules.UI,
                  ExceptionType = exc.GetType(),
                  SourceType = typeof(OperationIOPropertyContextEventHandler),
                  MethodName = "OnMenuClickAfter",
                  ErrorContent = exc
              });
                    throw;
                }
                #endregion
            }
        }
    }
}
