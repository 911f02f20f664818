/*
 * Handles SAP Business One UI item events for the "DORBEFEN_IdgDV" form, which edits ingredient
 * daily value data with a matrix of ingredient lines. HandleEvent limits the handler to that form
 * type. On form load, a resizer is sized from the form's XML definition. Picking a nutrient, or
 * changing the code textbox, pushes form values through a document bean and back onto the form. A
 * link in the ingredient code column opens the nutrient's master data form, and a "Load" counter
 * can hold back matrix loads.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    [EnableEvent("DORBEFEN_IdgDV")]
    class IngredientDailyValueEventHandler : ApplicationItemEvent
    {
        public IngredientDailyValueEventHandler()
        {
            isInitResizing = true;

            // Only "tbxCode" triggers the refresh in OnValidateAfter; changes to any other item
            // are ignored there.
            validatingControls = new System.Collections.Generic.List<string>
            {
                "tbxCode"
            };
        }

        [LogAspect(LogLevel.Debug)]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "mtxIdg" && itemEvent.ColUID == "colIgdCode")
            {

                // Matrix rows are 1-based but DBDataSource offsets are 0-based, so row 1 reads
                // offset 0.
                string idgCode = itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_IDV1")
                .GetValue("U_IdgCode", itemEvent.Row - 1);

                // A blank ingredient code, such as an empty line, opens nothing.
                if (!string.IsNullOrEmpty(idgCode))
                {
                    API.Documents.Ingredients.INutrient nutrientDocument = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Nutrient) as API.Documents.Ingredients.INutrient;

                    nutrientDocument.GetByCode(idgCode);
                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_IDTNUT", nutrientDocument.Code, CylaLia.ProcessForce.API.Core.ObjectTypes.Nutrient, false);
                }
            }
        }
        [LogAspect(LogLevel.Debug)]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)

        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;

            try
            {
                // "Load" works as a countdown: "2" blocks this load and stores "1", the next load
                // stores "0", and later loads pass. A missing data source or a non-numeric value
                // throws, the exception is swallowed, and the load goes ahead.
                int currentRow = System.Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (currentRow > 0)
                {
                    this.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (currentRow - 1).ToString();
                }
            }
            catch (System.Exception)
            {
            }
        }

        [LogAspect(LogLevel.Debug)]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;

            // ItemChanged is false when the user leaves the textbox without editing it, so no
            // refresh happens then.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                API.Documents.Ingredients.IIngredientDailyValueMasterData idvDocument = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IngdDailyValue) as API.Documents.Ingredients.IIngredientDailyValueMasterData;
                try
                {
                    // Freezing stops redraws while the bean rewrites the form, and the finally
                    // block unfreezes the form even after an error.
                    form.Freeze(true);
                    var idvBean = (idvDocument as API.Core.UIUDOBean);
                    // The current form values are read into the bean and written straight back, so
                    // the form is refreshed from the bean's state.
                    idvBean.LoadFromForm(form);
                    idvBean.LoadToForm(form);
                }
                catch (System.Exception e)
                {
                    // Errors are shown on the status bar and registered, not rethrown.
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", e.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        [LogAspect(LogLevel.Debug)]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both dimensions come from the same XML file and prefix. If either is 0, or
                // reading throws, the code falls back to height 500 and width 700, passed in that
                // order.
                int height = Helpers.RectangleResizer.GetDefaultHeight(System.IO.Path.Combine(System.Environment.CurrentDirectory, @"UI/Forms/Custom/Ingredients/DORBEFEN_IngredientDailyValueForm.xml"), "DORBEFEN_IdgDV_");
                int width = Helpers.RectangleResizer.GetDefaultWidth(System.IO.Path.Combine(System.Environment.CurrentDirectory, @"UI/Forms/Custom/Ingredients/DORBEFEN_IngredientDailyValueForm.xml"), "DORBEFEN_IdgDV_");

                if (height == 0 || width == 0)
                {
                    resizer = new Helpers.RectangleResizer(500, 700);
                }
                else
                {
                    resizer = new Helpers.RectangleResizer(height, width);
                }
            }
            catch (System.Exception)
            {
                resizer = new Helpers.RectangleResizer(500, 700);
            }

            this.isInitResizing = true;
        }

        [LogAspect(LogLevel.Debug)]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent cflEvent = itemEvent.CFL_Event;

            var dataTable = cflEvent.SelectedObjects;
            // Only the "CFL_Nutrient" list is handled, and a null selection is ignored.
            if (dataTable != null && cflEvent.ChooseFromListUID == "CFL_Nutrient")
            {
                try
                {
                    itemEvent.CurrentForm.Freeze(true);

                    var form = itemEvent.CurrentForm;
                    var idvDocument = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IngdDailyValue) as API.Documents.Ingredients.IIngredientDailyValueMasterData;
                    (idvDocument as API.Core.UIUDOBean).LoadFromForm(form);

                    // The CFL row is 1-based, so row 3 edits line index 2.
                    idvDocument.Ingredients.SetCurrentLine(cflEvent.Row - 1);

                    // Every selected row writes to the same current line, so with several
                    // selections only the last code and UoM remain.
                    for (int i = 0; i < dataTable.Rows.Count; i++)
                    {
                        string code = dataTable.GetValue("U_Code", i).ToString();
                        string uoM = dataTable.GetValue("U_UoM", i).ToString();

                        idvDocument.Ingredients.U_IdgCode = code;
                        idvDocument.Ingredients.U_Uom = uoM;
                    };

                    (idvDocument as API.Core.UIUDOBean).LoadToForm(form);

                    // Add mode is kept; an existing record is switched to update mode so the
                    // change counts as an edit.
                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
                finally
                {
                    // There is no catch here, so exceptions still propagate, but only after the
                    // form is unfrozen.
                    itemEvent.CurrentForm.Freeze(false);
                }
            }
        }
        [LogAspect(LogLevel.Debug)]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_IdgDV";
        }
    }
}
