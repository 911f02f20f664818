/*
 * Handles SAP Business One item events for the form type "DORBEFEN_IdgDV", with HandleEvent
 * letting only that form's events through. Several handlers share one pattern: create an
 * ingredient daily value document from the factory, fill it from the form with LoadFromForm,
 * change it, then write it back with LoadToForm while the form is frozen. Shared inherited state
 * is the validatingControls list, the resizer and the isInitResizing flag, set in the constructor
 * and on form load. The "Load" user data source works as a counter of matrix load events to
 * cancel.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Data;
using System.IO;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    [EnableEvent("DORBEFEN_IdgDV")]
    internal class IngredientDailyValueEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Only tbxCode is registered, so OnValidateAfter refreshes the form only when that field
        /// changes.
        /// </summary>
        public IngredientDailyValueEventHandler()
        {
            this.isInitResizing = true;
            this.validatingControls = new System.Collections.Generic.List<string>();
            this.validatingControls.Add("tbxCode");
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only link presses on the ingredient code column of mtxIdg are handled.
                if (itemEvent.ItemUID == "mtxIdg" && itemEvent.ColUID == "colIgdCode")
                {
                    // Matrix rows are 1-based and data source offsets are 0-based, so clicking row
                    // 3 reads offset 2.
                    var code = itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_IDV1").GetValue("U_IdgCode", itemEvent.Row - 1);
                    // A blank code, such as on an empty trailing row, opens nothing.
                    if (!string.IsNullOrEmpty(code))
                    {
                        // The nutrient is fetched by the row's code, and its Code is what is
                        // passed to open the nutrient master data form.
                        INutrient doc = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes._Nutrient) as INutrient;
                        doc.GetByCode(code);
                        FormOpener.OpenMasterDataForm("DORBEFEN_IDTNUT", doc.Code, ObjectTypes._Nutrient);
                    }
                }
            }
            catch (Exception exception)
            {
              
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // Each load event seen while the counter is positive is cancelled and the
                    // counter is decremented, so a value of 2 blocks the next two loads and leaves
                    // 0. If the value cannot be parsed, the inner catch discards the error and the
                    // load goes ahead.
                    int num = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (num > 0)
                    {
                        base.SetBubbleEvent(false);
                        UserDataSource item = form.DataSources.UserDataSources.Item("Load");
                        int num2 = num - 1;
                        item.Value = num2.ToString();
                    }
                }
                catch (Exception ex)
                {

                }
            }
            catch (Exception exception)
            {
              
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                // The refresh runs only when the value actually changed and the item is one of
                // validatingControls.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    var idgDV = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes._IdgDV) as IIngredientDailyValueMasterData;
                    try
                    {
                        // Loading the form into the document and straight back re-renders the form
                        // from the document; the freeze hides the intermediate redraws and the
                        // finally block unfreezes even when loading fails. Such failures are shown
                        // on the status bar and registered instead of being rethrown.
                        form.Freeze(true);
                        (idgDV as UIUDOBean).LoadFromForm(form);
                        (idgDV as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception RefreshEx)
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", RefreshEx.Message);
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(RefreshEx.Message, true, RefreshEx);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception exception)
            {
               
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // The default size is read from the form XML under the current directory,
                    // using the "DORBEFEN_IdgDV_" prefix.
                    var defaultHeight = RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, @"UI/Forms/Custom/Ingredients/DORBEFEN_IngredientDailyValueForm.xml"), "DORBEFEN_IdgDV_");
                    var defaultWidth = RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory, @"UI/Forms/Custom/Ingredients/DORBEFEN_IngredientDailyValueForm.xml"), "DORBEFEN_IdgDV_");
                    // If either dimension comes back as 0, or reading throws, the resizer falls
                    // back to height 500 and width 700.
                    if (defaultHeight == 0 || defaultWidth == 0)
                    {
                        this.resizer = new RectangleResizer(500, 700);
                    }
                    else
                    {
                        this.resizer = new RectangleResizer(defaultHeight, defaultWidth);
                    }
                }
                catch (Exception ex)
                {
                    this.resizer = new RectangleResizer(500, 700);
                }

                // The flag is set again on every form load, not just in the constructor.
                isInitResizing = true;
            }
            catch (Exception exception)
            {
              
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent choose = itemEvent.CFL_Event;
                var table = choose.SelectedObjects;

                // Nothing happens when the list returns no selection table.
                if (table != null)
                {
                    if (choose.ChooseFromListUID == "CFL_Nutrient")
                    {
                        try
                        {
                            itemEvent.CurrentForm.Freeze(true);
                            Form form = itemEvent.CurrentForm;
                            var idgdv = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes._IdgDV) as IIngredientDailyValueMasterData;
                            (idgdv as UIUDOBean).LoadFromForm(form);

                            // Positions the document's Ingredients line on the matrix row that
                            // opened the list, converted to a 0-based index.
                            idgdv.Ingredients.SetCurrentLine(choose.Row - 1);

                            // Every selected row writes into the same current line, so when
                            // several rows are chosen only the last one's code and unit remain.
                            for (int i = 0; i < table.Rows.Count; i++)
                            {
                                string idgCode = table.GetValue("U_Code", i).ToString();

                                string Uom = table.GetValue("U_UoM", i).ToString();

                                idgdv.Ingredients.U_IdgCode = idgCode;
                                idgdv.Ingredients.U_Uom = Uom;
                            }
                            (idgdv as UIUDOBean).LoadToForm(form);


                            // Add mode is left as is; any other mode is switched to update mode so
                            // the change is treated as an edit.
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        finally
                        {

                            itemEvent.CurrentForm.Freeze(false);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
               
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Events from any other form type are not handled here.
                return itemEvent.FormTypeEx == "DORBEFEN_IdgDV";
            }
            catch (Exception exception)
            {
               
                throw;
            }
        }
    }
}
