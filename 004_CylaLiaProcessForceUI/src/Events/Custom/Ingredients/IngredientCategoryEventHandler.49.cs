/*
 * Handles item events for ingredient-category forms; most overrides are empty, and two do real
 * work. OnValidateAfter reloads the form through a new ingredient-category object, but only when
 * the changed control's ID is in validatingControls. OnFormLoadAfter builds a RectangleResizer
 * from default sizes read from the form's XML definition and falls back to 230 by 560 when they
 * are missing. Data add, update, delete and load work for this form type is done by the
 * business-object handlers in IngredientCategoryDateEventHandler, not by the FormData item-event
 * overrides here.
 */
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System.IO;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Handles item events for forms of type "DORBEFEN_IdgCategory"; HandleEvent repeats the same type
    /// check, so both the attribute and that string must change together.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The list starts empty rather than null, so Contains in OnValidateAfter returns false
        /// instead of throwing.
        /// </summary>
        public IngredientCategoryEventHandler() : base()
        {
            isInitResizing = true;
            validatingControls = new List<string>();
        }
        #region Before Events

        /// <summary>
        /// This before override and the others in this region have empty bodies and do nothing with
        /// the event.
        /// </summary>
        public override void OnDragBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDragAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// The resizer is built in OnFormLoadAfter, not in this before event.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// The FormData item events are empty because the add, update, delete and load logic for
        /// this form runs in the ApplicationDataEvent handler for the same form type.
        /// </summary>
        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnGridSortBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        #endregion
        #region After Events

        /// <summary>
        /// Like the before region, most after overrides here are empty; only OnValidateAfter and
        /// OnFormLoadAfter act.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Two conditions must both hold: the item's value actually changed, and its ID is in
        /// validatingControls.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            if (itemEvent.ItemChanged)
                if (this.validatingControls.Contains(itemEvent.ItemUID))
                {
                    // This is created outside the try, so an exception from CreateDocument itself
                    // is not caught here. If the as cast yields null, the call inside the try
                    // throws instead, and that is caught and reported.
                    IIngredientCategory CoilLineDetails = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
                    try
                    {
                        form.Freeze(true);
                        // The round trip reads the edited form into the object and writes the
                        // object's state back, so values the object sets in LoadToForm refresh at
                        // once.
                        CoilLineDetails.LoadFromForm(form); CoilLineDetails.LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // A refresh failure is reported but does not undo the user's edit; the
                        // finally block still unfreezes the form.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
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

        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Sizes are read from the form's XML definition and are matched with the item prefix
        /// "DORBEFEN_IGDCAT_".
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The path is built from Environment.CurrentDirectory, so it depends on the
                // process's working directory. Either a zero result or an exception leads to the
                // fixed 230 by 560 sizes.
                int ItemDefaultHeight = RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                int ItemDefaultWidth = RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                // A zero in either value discards both. For example, height 400 with width 0 gives
                // 230 by 560, not 400 by 560.
                if (ItemDefaultHeight == 0 || ItemDefaultWidth == 0)
                    resizer = new RectangleResizer(230, 560);
                else
                    resizer = new RectangleResizer(ItemDefaultHeight, ItemDefaultWidth);
            }
            catch (Exception)
            {
                resizer = new RectangleResizer(230, 560);
            }
            // The flag is set back to true on every form load.
            isInitResizing = true;
        }
        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        /// <summary>
        /// Left empty, so no work runs for each item event on this form beyond the specific
        /// handlers above.
        /// </summary>
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {

        }
        #endregion
        /// <summary>
        /// Only events from forms of type "DORBEFEN_IdgCategory" reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // String == is ordinal and case-sensitive, so the form type must match
            // "DORBEFEN_IdgCategory" exactly.
            return (itemEvent.FormTypeEx == "DORBEFEN_IdgCategory");
        }

        /// <summary>
        /// Set to true in the constructor and again on each form load.
        /// </summary>
        private bool isInitResizing;

        /// <summary>
        /// The control IDs whose edits require the form to be reloaded through the business object
        /// (none until one is added). Adding a control here makes its validation trigger a full reload.
        /// </summary>
        private List<string> validatingControls;

        /// <summary>
        /// Each OnFormLoadAfter replaces this with a resizer built from the XML sizes or the 230 by
        /// 560 defaults.
        /// </summary>
        private RectangleResizer resizer;
    }
}
