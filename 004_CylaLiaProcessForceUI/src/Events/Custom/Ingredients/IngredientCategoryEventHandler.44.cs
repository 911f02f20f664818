/*
 * Handles item events for the ingredient category form. Losing focus and selecting in a combo both
 * hand the item ID to the IngredientsManager singleton to set the category value. Double-clicking
 * the open-recipe button reads a recipe code from the button grid and reloads the form model with
 * it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Exceptions;
using System;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
            IngredientsManager.Instance.FormSetCategoryValue(FormUID, itemEvent.ItemUID);
        }

        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            IngredientsManager.Instance.FormSetCategoryValue(FormUID, itemEvent.ItemUID);
        }

        public override void OnClickBefore(String FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID != Code.Forms.IdgCategory.Items.OpenReceipeBtn)
                return;
            // Only acts when an ingredient category form is registered under this form UID; otherwise
            // the double-click is ignored.
            var Model = FormsBase.GetBaseFormBy(FormUID, Code.Forms.IdgCategory.Type) as Forms.IdgCategory.IdgCategory;
            if (Model == null)
                return;

            string reciptNumCode = string.Concat(Code.Forms.IdgCategory.Items.BtnGrid, "R1C1");
            string reciptVal = string.Concat(Code.Forms.IdgCategory.Items.BtnGrid, "R1C2");

            // The row index comes from the shared Utilities.BaseForm.ActionRow, not from this
            // event, so it reflects whatever row that state last held.
            var reciptCode = Model.UIAPIRawForm.DataSources.DataTables.Item(Code.Forms.IdgCategory.Tables.BtnGrid).GetValue(reciptNumCode, Utilities.BaseForm.ActionRow);

            // A null, empty or whitespace-only code throws FormException and nothing is loaded.
            if (!string.IsNullOrWhiteSpace((string)reciptCode))
            {
                // DocEntry is assigned first and LoadData is called after, so the reload sees the
                // new code.
                Model.DocEntry = (string)reciptCode;
                Model.LoadData();
            }
            else
                throw new FormException("Recipt code must be specified to open Recipt form");
        }

        public override void OnMatrixLinkPressedBefore(String FormUID, ref PItemEvent itemEvent)
        {

        }
    }
}
