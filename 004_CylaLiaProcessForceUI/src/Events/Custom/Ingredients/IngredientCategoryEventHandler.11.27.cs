/*
 * Handles the UI events for the ingredient category form, finding the form object by its UID
 * through IngredientCategoryForm.GetForm. Closing a rendered form removes it, and resizing back to
 * default size resets the grid column widths. A Tab key press moves focus into the grid, and other
 * keys go to the grid's own key handling. Highlighting a menu re-evaluates context menu access,
 * and an outer print event opens a report dialog.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menus;
using CylaLia.ProcessForce.Core.App;
using CylaLia.ProcessForce.Core.Collections;
using CylaLia.ProcessForce.Core.Collections.Sorting;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.Models.Ingredients;
using CylaLia.ProcessForce.Models.Ingredients.IngredientDefinitions;
using CylaLia.ProcessForce.UI.Controls;
using CylaLia.ProcessForce.UI.Controls.GenericGridV2;
using CylaLia.ProcessForce.UI.Enums;
using CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Menu;
using CylaLia.ProcessForce.UI.ExtensionMethods;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.IngredientCategory;
using CylaLia.ProcessForce.UI.Forms.GenericInputForm;
using CylaLia.ProcessForce.UI.Forms.PrintDialog;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using PFApp = CylaLia.ProcessForce.Core.App;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Events are routed to this handler for form type "DORBEFEN_IdgCategory".
    /// </summary>
    [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // A form that was never rendered is left alone on close, so RemoveForm runs only for
            // forms that reached some render state.
            if (FormState.RenderState == PFRenderState.NotRendered)
                return;
            // Removal uses the event's FormUID instead of the method's FormUID parameter.
            RemoveForm(itemEvent.FormUID, true);
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Base resize handling runs first, whatever the checks below decide.
            base.OnFormResizeAfter(FormUID, ref itemEvent);
            // Column widths are reset only when the form has returned to its default size and the
            // submenu entry "DORBEFEN_IdgCategory" under menu "3330" has a counter of zero; any other
            // resize keeps the user's widths.
            if (!(CommonUIHelper.IsValidForm(itemEvent.FormUID) && itemEvent.FormDefaultSize && (Application.SBO_Application.Menus.Item("3330").SubMenus.Item("DORBEFEN_IdgCategory").Counter == 0)))
                return;
            IngredientCategoryForm form = IngredientCategoryForm.GetForm(FormUID);
            // Widths are taken from the controller's visible field definitions and applied to the
            // grid's columns.
            ViewGrid.SetColumnsWidth(form.Controller.VisibleFields, form.Grid.Columns);
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormKeyDownAfter(FormUID, ref itemEvent);
            if (!CommonUIHelper.IsValidForm(itemEvent.FormUID))
                return;
            IngredientCategoryForm form = IngredientCategoryForm.GetForm(FormUID);
            // Character 9 is Tab, so a Tab that passes the modifier check on a default-rendered
            // form sends focus into the grid.
            if (form.RenderState == PFRenderState.DefaultRendered && itemEvent.CharPressed == 9 && itemEvent.Modifiers.HasFlag(SboModifiers.NoneSelected))
            {
                form.Grid.Focus();
            }
            else
            {
                // Any other key, or a Tab while the form is in another render state, goes to the
                // grid's existing key handler with the form.
                form.Grid.OldKeyDown(form, itemEvent);
            }
        }

        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = IngredientCategoryForm.GetForm(FormUID);
            if (form != null)
            {
                // Context menu access is re-checked on every highlight, so menu entries match the
                // form's current state.
                form.EvaluateContextMenuAccess();
            }
        }

        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = IngredientCategoryForm.GetForm(FormUID);
            if (form != null)
            {
                // Only outer print events open the dialog, so an inner event for the same print
                // does not open a second report window.
                if (!itemEvent.InnerEvent)
                {
                    // The report file and the source table are fixed, and print always uses this
                    // list report.
                    var printForm = new GenericReportForm(form, "RpgList.rpt", "@DORBEFEN_OIDGC");
                    printForm.DrawAndShowDialog(true);
                }
            }
        }
    }
}
