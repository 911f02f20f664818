/*
 * Handles item events on the ingredient daily value form. A link press on the matrix code column
 * opens the nutrient form for that row. A matrix load is skipped while the "Load" counter set
 * after an update is above zero. A changed "tbxCode" reloads the form through a daily value
 * document. On form load, a resizer is sized from the form XML's default size, with 500 by 700 as
 * the fallback. A choose-from-list pick on "CFL_Nutrient" writes the nutrient's code and UoM into
 * the chosen matrix line.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using System;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;
using System.IO;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    [EnableEvent("DORBEFEN_IdgDV")]
    internal class IngredientDailyValueEventHandler : ApplicationItemEvent
    {
        public IngredientDailyValueEventHandler()
        {
            // isInitResizing, validatingControls and resizer are inherited fields. "tbxCode" is
            // the only control whose validation reloads the form.
            isInitResizing = true;
            validatingControls = new List<string>();
            validatingControls.Add("tbxCode");
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "mtxIdg" && itemEvent.ColUID == "colIgdCode")
            {
                // Matrix rows count from 1 and data source offsets from 0, so row 3 reads offset 2
                // of "@DORBEFEN_IDV1".
                var code = itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_IDV1").GetValue("U_IdgCode", itemEvent.Row - 1);
                if (!string.IsNullOrEmpty(code))
                {
                    INutrient recipeGroup =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Nutrient) as INutrient;
                    // The nutrient is looked up by the stored code, and the code of the loaded
                    // nutrient is what opens the "DORBEFEN_IDTNUT" form.
                    recipeGroup.GetByCode(code);
                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_IDTNUT", recipeGroup.Code, ObjectTypes.Nutrient, false);
                }
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var objectForm = itemEvent.CurrentForm;
            try
            {
                // If no update has created "Load" yet, Item throws, the empty catch swallows it
                // and the matrix load goes ahead.
                int load = Convert.ToInt32(objectForm.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    // Cancels this matrix load and decrements the counter, so the value set to 1
                    // after an update skips exactly one load.
                    SetBubbleEvent(false);
                    objectForm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch (Exception e)
            {
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var objectForm = itemEvent.CurrentForm;
            // The reload runs only when the value really changed and the item is in
            // validatingControls.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                var oUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValue) as IIngredientDailyValueMasterData;
                try
                {
                    objectForm.Freeze(true);
                    (oUDO as API.Core.UIUDOBean).LoadFromForm(objectForm);
                    (oUDO as API.Core.UIUDOBean).LoadToForm(objectForm);
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    objectForm.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Height and width come from the same form XML under the prefix "DORBEFEN_IdgDV_",
                // resolved against the current directory.
                int defaultHeight = RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory,"UI/Forms/Custom/Ingredients/DORBEFEN_IngredientDailyValueForm.xml"),"DORBEFEN_IdgDV_");
                int defaultWidth = RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory,"UI/Forms/Custom/Ingredients/DORBEFEN_IngredientDailyValueForm.xml"),"DORBEFEN_IdgDV_");
                // A zero for either size is treated as not found, and both fall back to the
                // default 500 height and 700 width.
                if (defaultHeight == 0 || defaultWidth == 0)
                    resizer = new RectangleResizer(500, 700);
                else
                    resizer = new RectangleResizer(defaultHeight, defaultWidth);
            }
            catch (Exception e)
            {
                // Any failure reading the XML, such as a missing file, gives the same fallback
                // size.
                resizer = new RectangleResizer(500, 700);
            }

            // Setting the flag again makes the next resize start from the initial size.
            isInitResizing = true;
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            DataTable dataTable = cflEvent.SelectedObjects;
            // A null table means nothing was selected, and other choose-from-list sources are
            // ignored.
            if (dataTable != null && cflEvent.ChooseFromListUID == "CFL_Nutrient")
                try
                {
                    itemEvent.CurrentForm.Freeze(true);
                    Form objectForm = itemEvent.CurrentForm;
                    IIngredientDailyValueMasterData ingredientDailyValue =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValue) as IIngredientDailyValueMasterData;
                    (ingredientDailyValue as API.Core.UIUDOBean).LoadFromForm(objectForm);
                    ingredientDailyValue.Ingredients.SetCurrentLine(cflEvent.Row - 1);
                    // Every selected row is written to the same current line, so if two nutrients
                    // A and B are picked, the line ends up holding only B.
                    for (int i = 0; i < dataTable.Rows.Count; i++)
                    {
                        string code = dataTable.GetValue("U_Code", i).ToString();
                        string uom = dataTable.GetValue("U_UoM", i).ToString();
                        ingredientDailyValue.Ingredients.U_IdgCode = code;
                        ingredientDailyValue.Ingredients.U_Uom = uom;
                    }

                    (ingredientDailyValue as API.Core.UIUDOBean).LoadToForm(objectForm);
                    // Outside add mode, the form is switched to update mode so the new line values
                    // can be saved. There is no catch here, so errors propagate after the finally
                    // block unfreezes the form.
                    if (objectForm.Mode != BoFormMode.fm_ADD_MODE)
                        objectForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_IdgDV";
        }
    }
}
