/*
 * Handles SAP Business One item events for forms of type "DORBEFEN_IdgDV", which HandleEvent
 * checks. On a link press in a matrix row it opens that row's nutrient master data form. While the
 * "Load" user data source holds a positive count, it cancels matrix loads. After a watched control
 * changes, or a choose-from-list returns, it loads the form into an ingredient daily value object
 * and writes that object back to the form, with the form frozen meanwhile.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System.IO;
using CylaLia.Core.Exceptions;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    [EnableEvent("DORBEFEN_IdgDV")]
    class IngredientDailyValueEventHandler : ApplicationItemEvent
    {
        public IngredientDailyValueEventHandler()
        {
            // The flag is set here and again after each form load so the resizer built in
            // OnFormLoadAfter is applied.
            isInitResizing = true;
            // Only controls in this list trigger the reload in OnValidateAfter.
            validatingControls = new List<string>();
            validatingControls.Add("tbxCode");
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "mtxIdg")
            {
                if (itemEvent.ColUID == "colIgdCode")
                {

                    // Matrix rows count from 1 and data source offsets from 0, so a click on row 1
                    // reads offset 0.
                    string ItemCode = itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_IDV1").GetValue("U_IdgCode", itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(ItemCode))
                    {
                        INutrient nutrient = UdoFactoryClass.CreateDocument(string.Empty,
                            ObjectTypes.UDT_IngredientNutrients) as INutrient;
                        // The form opens with the code returned by the lookup, not the raw cell
                        // value.
                        nutrient.GetByCode(ItemCode);

                        FormOpener.OpenMasterDataForm("DORBEFEN_IDTNUT", nutrient.Code, ObjectTypes.UDT_IngredientNutrients, false);
                    }
                }
            }
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;
            try
            {
                // A missing or non-numeric "Load" value throws, and the empty catch lets the load
                // go ahead.
                int loadCounter = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                if (loadCounter > 0)
                {
                    // With a counter of 2, this load and the next are cancelled, and the one after
                    // proceeds once the counter reaches 0.
                    SetBubbleEvent(false);
                    oForm.DataSources.UserDataSources.Item("Load").Value = (loadCounter - 1).ToString();
                }
            }
            catch (Exception)
            {
            }
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;

            // ItemChanged limits the reload to real edits of a watched control.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                IIngredientDailyValueMasterData ingDailyValue = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_IngredientDailyValueMasterData) as IIngredientDailyValueMasterData;
                try
                {
                    // Freezing stops visible redraws during the reload, and the finally block
                    // always unfreezes the form, even after an error.
                    oForm.Freeze(true);
                    ((UIUDOBean)ingDailyValue).LoadFromForm(oForm);
                    ((UIUDOBean)ingDailyValue).LoadToForm(oForm);

                }
                catch (Exception e)
                {
                    // The error is shown on the status bar and also passed to the exception
                    // handler.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError",
                        new object[] { e.Message });
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Height and width are read from the form XML, relative to the current directory,
                // using the form's item prefix.
                int height = RectangleResizer.GetDefaultHeight(Path.Combine(System.Environment.CurrentDirectory, @"UI/Forms/Custom/Ingredients/DORBEFEN_IngredientDailyValueForm.xml"), "DORBEFEN_IdgDV_");
                int width = RectangleResizer.GetDefaultWidth(Path.Combine(System.Environment.CurrentDirectory, @"UI/Forms/Custom/Ingredients/DORBEFEN_IngredientDailyValueForm.xml"), "DORBEFEN_IdgDV_");

                // If either size is 0, or reading fails, the resizer falls back to 500 by 700.
                if (height == 0 || width == 0)
                {
                    resizer = new RectangleResizer(500, 700);
                }
                else
                    resizer = new RectangleResizer(height, width);


            }
            catch (Exception)
            {
                resizer = new RectangleResizer(500, 700);
            }
            isInitResizing = true;
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent pCFLEvento = (SAPbouiCOM.ChooseFromListEvent)itemEvent.CFL_Event;
            DataTable oCFLDataTable = pCFLEvento.SelectedObjects;

            // When the selection table is null, the event is ignored.
            if (!(oCFLDataTable == null))
            {
                if (pCFLEvento.ChooseFromListUID == "CFL_Nutrient")
                {
                    try
                    {
                        itemEvent.CurrentForm.Freeze(true);

                        var form = itemEvent.CurrentForm;
                        var pfController = UdoFactoryClass.CreateDocument(string.Empty,
                            ObjectTypes.UDO_IngredientDailyValueMasterData) as IIngredientDailyValueMasterData;
                        ((UIUDOBean)pfController).LoadFromForm(form);

                        ((IUDOChildBean)pfController.Ingredients).SetCurrentLine(pCFLEvento.Row - 1);
                        // Every selected row writes to the same current line, so with three
                        // selections only the third one's code and UoM remain.
                        for (int row = 0; row < oCFLDataTable.Rows.Count; row++)
                        {
                            string idgCode = oCFLDataTable.GetValue("U_Code", row).ToString();
                            string uomCode = oCFLDataTable.GetValue("U_UoM", row).ToString();
                            pfController.Ingredients.U_IdgCode = idgCode;
                            pfController.Ingredients.U_Uom = uomCode;
                        }

                        ((UIUDOBean)pfController).LoadToForm(form);
                        // Add mode is kept so a new record still saves as an add, and any other
                        // mode becomes update mode so the change can be saved.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        // There is no catch block, so errors propagate after the form is unfrozen.
                        itemEvent.CurrentForm.Freeze(false);
                    }
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The form type here matches the EnableEvent attribute on the class.
            var handled = itemEvent.FormTypeEx == "DORBEFEN_IdgDV";
            return handled;
        }
    }
}
