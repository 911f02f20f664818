/*
 * Handles item events on the ingredient category form. A double-click on the Psku field looks up a
 * category code from the typed value and pushes a message that opens IngredientCategoryDataView
 * for it. When a listed control changes and is validated, a new ingredient category document reads
 * the form's values and writes them back, with the form frozen meanwhile.
 */
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Tree;
using CylaLia.ProcessForce.Application;
using CylaLia.ProcessForce.UI.Forms.Production.UDO.IdGategory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbobsCOM;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler: ApplicationItemEvent
    {
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the Psku item leads to navigation; double-clicks on other items do nothing.
            if (itemEvent.ItemUID == "Psku")
            {
                Form form = itemEvent.CurrentForm;
                var itemCodeText = form.Items.Item("Psku").Specific as EditText;
                // If Psku is not an edit text, the handler returns without a lookup.
                if (itemCodeText == null) return;
                var id = Documents.Ingredients.GetCategoryCode(itemCodeText.Value);

                // When the lookup yields null, no message is pushed and no view opens.
                if (id != null)
                    Solution.Instance.PushMessage(new CommunicationBreakpoint(typeof(API.Resource.IngredientCategory), id, nameof(IngredientCategoryDataView)));
            }
        }

        /// <summary>
        /// Item UIDs whose validation starts the load-and-reload round trip; controls outside this
        /// set never refresh the form.
        /// </summary>
        private readonly HashSet<string> validatingControls = new HashSet<string>(new[]
        {
            CylaLia.ProcessForce.UI.Forms.Production.UDO.IdGategory.IngredientCategoryForm.Controls.ItemCode.EditId,
            CylaLia.ProcessForce.UI.Forms.Production.UDO.IdGategory.IngredientCategoryForm.Controls.ItemCode.StaticTextId,
            CylaLia.ProcessForce.UI.Forms.Production.UDO.IdGategory.IngredientCategoryForm.Controls.ItemCode.ButtonId,
            IngredientCategoryForm.Controls.IngredientGroup.ComboId,
            IngredientCategoryForm.Controls.IngredientGroup.StaticTextId,
            IngredientCategoryForm.Controls.IngredientSet.ComboId,
            IngredientCategoryForm.Controls.IngredientSet.StaticTextId,
            IngredientCategoryForm.Controls.IngredientSet.MatrixId,
            CylaLia.ProcessForce.UI.Forms.Production.UDO.IdGategory.IngredientCategoryForm.Controls.NotForecastTimePhasedDemand.CheckBoxId
        });

        /// <summary>
        /// Empty override, so a matrix link press on this form gets no handling here.
        /// </summary>
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // Items that did not change, or are not in the set, leave the form untouched.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                var formBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.INGREDIENT_CATEGORY) as IIngredientCategory;

                try
                {
                    // Freezing stops repaints during the read and write-back; the finally block
                    // unfreezes the form even when loading throws.
                    form.Freeze(true);
                    (formBean as UIUDOBean).LoadFromForm(form);
                    (formBean as UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception e)
                {
                    // Errors are shown on the status bar and registered, not rethrown, so the
                    // event still completes.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", e.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message,true, e);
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
