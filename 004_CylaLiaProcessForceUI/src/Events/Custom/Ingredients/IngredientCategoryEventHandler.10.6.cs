/*
 * Handles events for the ingredient category form. After the data source loads, it locks the Code
 * and Name columns of the grid, sizes the columns and disables the grid. On form load, it builds a
 * resizer from default dimensions read from the form's XML definition, with fixed values as a
 * fallback. Activate, deactivate and unload then manage that resizer and save sizes. The shared
 * fields resizer, isInitResizing and resizerUID are inherited; they are set on load and cleared
 * only when the matching form unloads.
 */
using System;
using System.IO;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.ProcessForce.API.Accessors;
using CylaLia.ProcessForce.API.Database.Tables;
using CylaLia.ProcessForce.API.DataModel;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.Categories;
using SAPbouiCOM.Framework;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers;

using Form = SAPbouiCOM.Framework.Form;
using ItemEvent = CylaLia.Core.UI.Events.ItemEvent;
using Item = CylaLia.Core.Application.Item;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {


        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form localForm = null;
            if (SapApplication.Instance.Application != null)
            {
                try
                {
                    // Looks up the form by type and the event's type count; if the lookup throws,
                    // localForm stays null and the grid is left as it is.
                    localForm = SapApplication.Instance.Application.Forms.GetForm("DORBEFEN_IdgCategory", itemEvent.FormTypeCount);
                } catch (Exception ex) { } 
            }

            if (localForm != null)
            {
                // Only the Code and Name columns are made read-only, then the columns are fitted
                // to content before the whole grid item is disabled.
                Grid grid = (Grid)localForm.Items.Item("0_U_G").Specific;
                grid.Columns.Item("Code").Editable = false;
                grid.Columns.Item("Name").Editable = false;
                grid.AutoResizeColumns();
                grid.Item.Enabled = false;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int height = RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                int width = RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");

                // A zero from either lookup makes the default unusable, so both fall back to 230
                // high by 560 wide, the same values used when reading throws.
                if (height == 0 || width == 0)
                {
                    resizer = new RectangleResizer(230, 560);
                }
                else
                {
                    resizer = new RectangleResizer(height, width);
                }
            }
            catch (Exception ex)
            {
                resizer = new RectangleResizer(230, 560);
            }

            // Reached on both the success and fallback paths, so the flag is always set after a
            // resizer exists.
            isInitResizing = true;

        }

        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the resizer belonging to the unloading form is disposed; unloading another form
            // leaves it in place.
            if (resizer != null && resizer.FormUid == FormUID)
            {
                resizer.Dispose();
                resizer = null;
                resizerUID = "";
            }
           
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Reactivation sets the same flag as form load.
            isInitResizing = true;
        }

        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Sizes are saved each time the form loses focus, keyed by its UID.
            SaveSizeAttributes(FormUID);
        }
    }
}
