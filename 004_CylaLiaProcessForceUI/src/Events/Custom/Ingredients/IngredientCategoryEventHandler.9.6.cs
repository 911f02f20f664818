/*
 * Handles item events for forms of the type named in the attribute, and only validation does work
 * of its own. When a tracked control's value has changed, it builds an ingredient category object,
 * reads the form into it and writes it back to the form. The other overrides just pass on to the
 * base class.
 */
using System;
using System.Linq;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.Codes.Other;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDoubleClickAfter(FormUID, ref itemEvent);
        }

        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLinkPressedAfter(FormUID, ref itemEvent);
        }

        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixCollapsePressedAfter(FormUID, ref itemEvent);
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // Acts only when the value really changed and the item is one of the inherited
            // validating controls. Otherwise the form is left untouched.
            if (itemEvent.ItemChanged && this.validatingControls.Contains(itemEvent.ItemUID))
            {
                // A new document with an empty key, so its contents come only from the form.
                IIngredientCategory cat = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.pfIngredientsCategory) as IIngredientCategory;
                try
                {
                    // Freezing hides redraws while fields are rewritten. The finally block
                    // unfreezes the form even after a failure.
                    form.Freeze(true);
                    ((UIUDOBean)cat).LoadFromForm(form);
                    ((UIUDOBean)cat).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    // Errors are shown and registered but not rethrown.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }


        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLoadAfter(FormUID, ref itemEvent);

        }

    }
}
