/*
 * Routes form events for closing, resizing, key presses, menu highlighting and printing to an
 * IngredientCategoryService. Each handler builds a new service from the current raw form and the
 * event's form mode. It calls the matching service method only when the event's form type equals
 * IngredientCategoryFormService.FormType, then disposes the service as the using block ends. No
 * state is kept between events, so every call starts from a new service.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.Ingredients;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// The EnableEvent attribute binds this handler to the given event key, and each override below
    /// follows the same create, check and dispatch pattern.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        [Log]
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The service is built before the form type is checked, so it is created and disposed
            // even for events from other form types.
            using (var service = new IngredientCategoryService(this.UIAPIRawForm, itemEvent.FormMode))
            {
                switch (itemEvent.FormType)
                {
                    case IngredientCategoryFormService.FormType:
                        service.FormCloseAfter();
                        break;
                    default:
                        // Returning from inside the using block still disposes the service, so an
                        // unmatched form type leaves nothing open.
                        return;
                }
            }
        }


        [Log]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            using (var service = new IngredientCategoryService(this.UIAPIRawForm, itemEvent.FormMode))
            {
                switch (itemEvent.FormType)
                {
                    // All five handlers use this same guard, so only events from this form type
                    // reach the service.
                    case IngredientCategoryFormService.FormType:
                        service.FormResizeAfter();
                        break;
                    default:
                        return;
                }
            }
        }

        [Log]
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            using (var service = new IngredientCategoryService(this.UIAPIRawForm, itemEvent.FormMode))
            {
                switch (itemEvent.FormType)
                {
                    case IngredientCategoryFormService.FormType:
                        service.FormKeyDownAfter();
                        break;
                    default:
                        return;
                }
            }
        }

        [Log]
        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
            using (var service = new IngredientCategoryService(this.UIAPIRawForm, itemEvent.FormMode))
            {
                switch (itemEvent.FormType)
                {
                    case IngredientCategoryFormService.FormType:
                        // The service method is spelled FormMenuHightlightAfter, and calls must
                        // use that exact name.
                        service.FormMenuHightlightAfter();
                        break;
                    default:
                        return;
                }
            }
        }
        [Log]
        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
            using (var service = new IngredientCategoryService(this.UIAPIRawForm, itemEvent.FormMode))
            {
                switch (itemEvent.FormType)
                {
                    case IngredientCategoryFormService.FormType:
                        // Printing follows the same path, passing only form types that match to
                        // the service's PrintAfter.
                        service.PrintAfter();
                        break;
                    default:
                        return;
                }
            }
        }
    }
}
