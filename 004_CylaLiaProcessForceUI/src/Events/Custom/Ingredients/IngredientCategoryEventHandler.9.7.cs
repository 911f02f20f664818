/*
 * Forwards item events of the ingredient category form to static helpers on
 * IngredientCategoryExtendedForm, passing the form UID with the column or item UID and row. When a
 * changed control listed in validatingControls is validated, the form contents are read into a
 * fresh ingredient category document and written straight back. Matrix loading filters the
 * ingredient groups of the current form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;
using category = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass;
using tools = CylaLia.Core.UI.Tools.StatusBarTools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            IngredientCategoryExtendedForm.ItemDoubleClick(FormUID, itemEvent.ColUID, itemEvent.Row);
        }
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            IngredientCategoryExtendedForm.LinkPressed(FormUID, itemEvent.ItemUID, itemEvent.Row);
        }
        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            IngredientCategoryExtendedForm.MatrixCollapsePressed(FormUID, itemEvent.ItemUID, itemEvent.Row);
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // Skips the reload when the user leaves a control without editing it.
            if (itemEvent.ItemChanged)
            {
                if (validatingControls.Contains(itemEvent.ItemUID))
                {
                    // The new document only carries values from form to form; it is created
                    // outside the try, so factory failures are not caught here.
                    IIngredientCategory paramCategory = category.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;

                    try
                    {
                        // Freezing suppresses redraws while the form is read and rewritten; the
                        // finally block unfreezes it even when loading fails.
                        form.Freeze(true);
                        (paramCategory as UIUDOBean).LoadFromForm(form);
                        (paramCategory as UIUDOBean).LoadToForm(form);
                    }
                    catch (System.Exception ex)
                    {
                        // Failures show a status bar message with the exception text and are also
                        // registered with the exception handler.
                        tools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
        }
        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form parentForm = itemEvent.CurrentForm;
                IngredientCategoryExtendedForm.FilterIngredientGroup(parentForm);
            }
            catch (System.Exception ex) { throw ex; }
        }
    }
}
