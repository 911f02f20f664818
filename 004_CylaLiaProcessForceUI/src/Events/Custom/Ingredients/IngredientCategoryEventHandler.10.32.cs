/*
 * Handles item events on the ingredient category form. Print and edit-report events take the
 * category code from edit text "4", confirm that the category exists, look up the signed-in user's
 * manager and controller flags, and pass all three to the ingredients-by-category summary query.
 * The two report handlers differ only in where the result opens: printing embeds the report in the
 * form's container, while editing opens it in the Crystal viewer. Right-click and menu-click
 * events go to the shared standard menu logic, and each override runs its base handler first.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI.Events.Menu;
using CylaLia.ProcessForce.UI.Pickers.Texts;
using CylaLia.ProcessForce.UI.Windows;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using TMC.Ingredients.Reports;
using DataTable = System.Data.DataTable;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the form type "DORBEFEN_IdgCategory"; the methods below still check the
    /// form UID, because other instances of the type carry other UIDs.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintDataAfter(FormUID, ref itemEvent);
            // Only the form with this UID gets the report; other instances of the form type stop
            // here.
            if (FormUID != "DORBEFEN_IdgCategoryForm")
                return;
            var Code = this.Form.GetEditTextValue("4");
            var cfOBJ = new PF_TMCIngCategoryCFLExtension();
            var selectedObject = cfOBJ.GetOne(Code);
            // An empty or unknown code yields no category, so no report opens.
            if (selectedObject == null)
                return;
            // Both flags stay false when the signed-in user has no row in the user list, so the
            // report is then queried with both access levels off.
            bool isManager = false;
            bool isController = false;
            // UserSignature is the DI company's internal key for the logged-in user, which is
            // matched against each UserID below.
            int userID = DIHelper.GetDICompany().UserSignature;
            var UsrOBJ = new PF_TMCUsersCFLExtension();
            foreach (PF_TMCUsers selectedUser in UsrOBJ.GetAll())
            {
                if (selectedUser.UserID == userID)
                {
                    isManager = selectedUser.ManagerAccessLevel;
                    isController = selectedUser.ControllerAccessLevel;
                    // The loop stops at the first matching user, so any later rows with the same
                    // UserID are ignored.
                    break;
                }
            }
            var dt = Reports.GetIngredientsByCategorySummary(Code, isController, isManager);
            // Passing FormUID places the report inside this form rather than in a separate window.
            ReportHandler.Instance.OpenReportInFormContainer(dt, @"TMC\Ingredients\IngredientsByCategorySummary.rpt", @"Ingredients by Category", FormUID);
        }

        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnEditReportAfter(FormUID, ref itemEvent);
            if (FormUID != "DORBEFEN_IdgCategoryForm")
                return;
            var Code = this.Form.GetEditTextValue("4");
            var cfOBJ = new PF_TMCIngCategoryCFLExtension();
            var selectedObject = cfOBJ.GetOne(Code);
            if (selectedObject == null)
                return;
            bool isManager = false;
            bool isController = false;
            int userID = DIHelper.GetDICompany().UserSignature;
            var UsrOBJ = new PF_TMCUsersCFLExtension();
            foreach (PF_TMCUsers selectedUser in UsrOBJ.GetAll())
            {
                if (selectedUser.UserID == userID)
                {
                    isManager = selectedUser.ManagerAccessLevel;
                    isController = selectedUser.ControllerAccessLevel;
                    break;
                }
            }
            var dt = Reports.GetIngredientsByCategorySummary(Code, isController, isManager);
            // Shows the same data as printing, but in a standalone Crystal viewer.
            ReportHandler.Instance.OpenReportInCrystalViewer(dt, @"TMC\Ingredients\IngredientsByCategorySummary.rpt", @"Ingredients by Category");
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnChooseFromListAfter(FormUID, ref itemEvent);
            var Myform = new TMCIngredientCategoryModel(masterForm: this.Form);
        }

        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnRightClickAfter(FormUID, ref itemEvent);
            // The handler passes itself so the shared menu code can act on this form.
            StandardMenu.AddMenuItemsToRightClickEvent(FormUID, ref itemEvent, this);
        }

        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMenuClickAfter(FormUID, ref itemEvent);
            StandardMenu.HandleMenuEvent(FormUID, ref itemEvent, this);
        }

    }
}
