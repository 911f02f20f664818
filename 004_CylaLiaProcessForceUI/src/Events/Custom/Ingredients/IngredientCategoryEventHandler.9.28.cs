/*
 * Refreshes an ingredient category form after one of its tracked controls changes value. It reads
 * the form into a new category document and writes that document straight back to the form, with
 * screen updates paused.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Custom.Production;
using CylaLia.ProcessForce.Utility;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Double-click, link, collapse and matrix-load events have empty bodies, so they do
        /// nothing for this form.
        /// </summary>
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            // The refresh runs only when the item really changed and is one of the listed
            // validating controls. Any other validation passes through untouched.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                // A fresh category document is created for each validation, so no state is kept
                // between events.
                IIngredientCategory category = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Ingredients_Categories) as IIngredientCategory; ;
                try
                {
                    // Freezing stops redraws while the form is read and rewritten. The finally
                    // block unfreezes it even if loading throws.
                    form.Freeze(true);
                    (category as UIUDOBean).LoadFromForm(form);
                    (category as UIUDOBean).LoadToForm(form);

                }
                catch (Exception exc)
                {
                    // On failure the message is shown in the status bar and also registered with
                    // the exception handler; nothing is rethrown.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", exc.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

    }
}
