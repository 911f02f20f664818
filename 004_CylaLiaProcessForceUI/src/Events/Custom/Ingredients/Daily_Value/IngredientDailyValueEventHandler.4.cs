/*
 * Handles UI events for forms of type "DORBEFEN_IdgDV", which list ingredient daily values in a
 * matrix. A link press on the ingredient code column opens that nutrient's master data form. A
 * validated code change or a nutrient choose-from-list selection goes through a master-data object
 * from the factory: it reads the form, is edited where needed, and writes back while the form is
 * frozen. A "Load" user data source counts down matrix loads to suppress, and each form load
 * rebuilds the resizer from the form XML's default size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Forms;

using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using System.IO;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.TransactionNotification;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.Database;
using PostSharp.Patterns.Diagnostics;
using SapEvents = SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Documents.LaborTimes;
using CylaLia.ProcessForce.API.UI;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IdgDV")]
    class IngredientDailyValueEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        // Resizes the form's areas from its base size; armed again for each form loaded.
        private RectangleResizer resizer;
        private bool isInitResizing;

        public IngredientDailyValueEventHandler()
        {
            isInitResizing = true;
            // Only a changed "tbxCode" makes OnValidateAfter reload the whole form through the
            // master-data object.
            validatingControls = new List<string>();
            validatingControls.Add("tbxCode");
        }

        [Log]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "mtxIdg" && itemEvent.ColUID == "colIgdCode")
                {
                    // The event row is 1-based and the data source offset is 0-based, so clicking
                    // row 1 reads offset 0; an empty code opens nothing.
                    string igdcode = itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_IDV1").GetValue("U_IdgCode", itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(igdcode))
                    {
                        var nut =
                            API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IdgNu)
                                as INutrient;
                        // The nutrient is looked up by the row's code, and the form is opened with
                        // the Code of the loaded nutrient.
                        nut.GetByCode(igdcode);
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_IDTNUT", nut.Code, API.Core.ObjectTypes.IdgNu,false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                var currentForm = itemEvent.CurrentForm;
                try
                {
                    // A non-numeric or missing "Load" value throws here; the inner catch swallows
                    // it, so the matrix load goes ahead as normal.
                    var load = Convert.ToInt32(currentForm.DataSources.UserDataSources.Item("Load").Value);
                    if (load > 0)
                    {
                        // Setting bubble to false stops the default matrix load. With "Load" at 2,
                        // this load and the next are blocked as the value drops to 1 and then 0;
                        // after that, loads pass through.
                        base.SetBubbleEvent(false);
                        currentForm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString(); ;
                    }
                }
                catch (Exception ex)
                {

                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }


        [Log]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var currentForm = itemEvent.CurrentForm;
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    var bean = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_IDGDV)
                               as IIngredientDailyValueMasterData;
                    try
                    {
                        // The form is frozen while the object reads the form and writes it back,
                        // so it is not redrawn halfway. The finally block unfreezes it even after
                        // an error.
                        currentForm.Freeze(true);
                        bean.LoadFromForm(currentForm, true);
                        bean.LoadToForm(currentForm);
                    }
                    catch (Exception ex)
                    {
                        // A refresh error is shown on the status bar and registered, but it is not
                        // rethrown, so the validate event still completes.
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        currentForm.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // Both default sizes are read from the form XML under the current directory,
                    // using the "DORBEFEN_IdgDV_" prefix.
                    var defaultHeight = RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, @"UI/Forms/Custom/Ingredients/DORBEFEN_IngredientDailyValueForm.xml"), @"DORBEFEN_IdgDV_");
                    var defaultWidth = RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory, @"UI/Forms/Custom/Ingredients/DORBEFEN_IngredientDailyValueForm.xml"), @"DORBEFEN_IdgDV_");
                    // If either size is 0, or reading throws, the resizer falls back to a height
                    // of 500 and a width of 700.
                    if (defaultHeight == 0 || defaultWidth == 0)
                        resizer = new RectangleResizer(500, 700);
                    else
                        resizer = new RectangleResizer(defaultHeight, defaultWidth);



                }
                catch (Exception ex)
                {
                    resizer = new RectangleResizer(500, 700);
                }
                isInitResizing = true;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var evt = itemEvent.CFL_Event;
                var table = evt.SelectedObjects;
                // Nothing happens when SelectedObjects is null or when the event comes from a
                // choose-from-list other than "CFL_Nutrient".
                if (table != null && evt.ChooseFromListUID == "CFL_Nutrient")
                {
                    try
                    {
                        itemEvent.CurrentForm.Freeze(true);
                        var form = itemEvent.CurrentForm;
                        var bean = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_IDGDV)
                               as IIngredientDailyValueMasterData;
                        bean.LoadFromForm(form, true);
                        // The line the list was opened from, again shifted from a 1-based to a
                        // 0-based row, receives the chosen values.
                        bean.Ingredients.SetCurrentLine(evt.Row - 1);
                        // Each selected row writes to the same current line, so with several
                        // selections, the code and UoM of the last one are kept.
                        for (var i = 0; i < table.Rows.Count; i++)
                         {
                            string ingreidentDailyValueCode = table.GetValue("U_Code", i).ToString();
                            string uom = table.GetValue("U_UoM", i).ToString();
                            bean.Ingredients.U_IdgCode = ingreidentDailyValueCode;
                            bean.Ingredients.U_Uom = uom;
                        }
                        bean.LoadToForm(form);

                        // Outside add mode, the form is put into update mode so the new code and
                        // UoM count as unsaved changes.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;



                    }
                    finally
                    {
                        // This unfreeze runs even if loading or writing back throws, and the
                        // exception then reaches the outer rethrow.
                        itemEvent.CurrentForm.Freeze(false);
                    }
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }


        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            var handled = false;
            // Only events for form type "DORBEFEN_IdgDV" are handled; all others are passed over.
            handled = (itemEvent.FormTypeEx == "DORBEFEN_IdgDV");
            return handled;
        }

    }
}
