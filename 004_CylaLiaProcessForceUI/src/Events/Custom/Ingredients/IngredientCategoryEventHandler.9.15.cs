/*
 * Refreshes the ingredient category form after one of its validated controls changes. The refresh
 * loads a new ingredient category document from the form's current values and writes it straight
 * back. The other after-events are overridden with empty bodies, so they do nothing here. Errors
 * during the refresh are reported to the user and logged instead of being thrown.
 */
using System;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;

using PostSharp.Patterns.Diagnostics;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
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
            Form form = null;
            try
            {
                form = itemEvent.CurrentForm;
                // Unchanged items, and items not listed in validatingControls, skip the reload, so
                // leaving a control without editing it costs nothing.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    // The `as` cast gives null if the factory returns an object that is not an
                    // IIngredientCategory.
                    var udoSoln = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
                    try
                    {
                        // Freezing hides the redraws while the form is read and rewritten; the
                        // finally block unfreezes it even if the load fails.
                        form.Freeze(true);
                        (udoSoln as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        (udoSoln as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // Refresh failures are shown in the status bar and registered here rather
                        // than rethrown, so validation of the item still completes.
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally { form.Freeze(false); }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
