/*
 * Handles the after-event of choose-from-list selections on the bill of materials form by copying
 * the chosen values into the form through a fresh bill of materials bean. Each branch reads a
 * section of the form into the bean, sets fields from the first selected row or from every
 * selected row, and writes the section back, with the form frozen while it does so. A first switch
 * on the list's UID covers single-value fields in the header and in the item, co-product, scrap
 * and phantom grids. A second switch on the item UID covers the header item, warehouse, resource
 * and the grid item-code and warehouse columns, where several selections can fill several rows and
 * register them with BillOfMaterialsSequenceManager. At the end a form in OK mode is moved to
 * update mode.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.DistributionRules;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Handlers;
using CylaLia.ProcessForce.API.Master;
using CylaLia.ProcessForce.API.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using CylaLia.Core.UI.Events.ItemEvent;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OBOMCode")]
    internal partial class BillOfMaterialsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Runs after the user closes a choose-from-list on this form. Both switches below are
        /// evaluated on every call, so one event can take a branch in each when its list UID and
        /// its item UID both match a case.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var time1 = DateTime.Now;

            var oForm = itemEvent.CurrentForm;
            // Stores the form and the new bean in the form and bomUDO fields before any early
            // return. The grid branches further down read the form's UniqueID through this field
            // rather than through oForm.
            form = itemEvent.CurrentForm;
            // A new, empty bean is created on every event. It holds no data until a LoadFromForm
            // call copies part of the form into it, and each branch writes back with LoadToForm
            // only the sections it loaded.
            bomUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MkBillOfMaterials) as IBillOfMaterial;
            // SelectedObjects is null when the list is closed without a choice. It is kept in a
            // local because the grid branches loop over its rows.
            DataTable selectedObjects = itemEvent.CFL_Event.SelectedObjects;
            if (selectedObjects == null)
            {
                return;
            }

            // In find mode the form holds search criteria, so nothing is copied in. This return
            // also skips the switch from OK to update mode at the end.
            if (oForm.Mode == BoFormMode.fm_FIND_MODE)
            {
                return;
            }

            // Freezing stops the form from redrawing while the bean is copied back and forth. The
            // outer finally near the end unfreezes it whichever branch runs, and also when a
            // branch throws.
            oForm.Freeze(true);
            try
            {
            ChooseFromListEvent cfl_Event = itemEvent.CFL_Event;
            string chooseFromListUID = cfl_Event.ChooseFromListUID;
            // Dispatches on the UID of the list that was closed. Each case copies one column of
            // the first selected row into one bean field. The cases ending in H, I, C and S load
            // the header, Items, CoProducts and Scraps sections respectively.
            switch (chooseFromListUID)
            {
                case "CFLProjectH":
                    try
                    {
                        // Each case freezes the form again and unfreezes it in its own finally.
                        // The form is therefore already redrawing when the second switch runs, and
                        // the outer finally unfreezes it once more.
                        oForm.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(oForm, "header");
                        // Only row 0 of the selection is read, so even a multi-select list sets a
                        // single project. The header is loaded first because the bean starts
                        // empty. LoadToForm then writes the header back with only the project
                        // changed.
                        bomUDO.U_Project = cfl_Event.SelectedObjects.GetValue("PrjCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(oForm, "header");
                    }

                    finally
                    {
                        oForm.Freeze(false);
                    }


                    break;

                #region header
                case "CFL_BpCode":
                    try
                    {
                        oForm.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(oForm, "header");
                        // The CardCode of the first selected row becomes the header business
                        // partner code, using the same load, set and write-back order as the
                        // project case.
                        bomUDO.U_BpCode = cfl_Event.SelectedObjects.GetValue("CardCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(oForm, "header");

                    }

                    finally
                    {
                        oForm.Freeze(false);
                    }

                    break;

                case "CFLOcrCodeH":

                    // The header distribution rule is applied only when
                    // DistributionRules.UseMultiDimensions() returns 1. For any other value the
                    // selection is dropped and the form is left as it was.
                    if (DistributionRules.UseMultiDimensions() == 1)
                    {
                        try
                        {
                            oForm.Freeze(true);
                            (bomUDO as UIUDOBean).LoadFromForm(oForm, "header");
                            bomUDO.U_OcrCode = cfl_Event.SelectedObjects.GetValue("OcrCode", 0).ToString();
                            (bomUDO as UIUDOBean).LoadToForm(oForm, "header");

                        }

                        finally
                        {
                            oForm.Freeze(false);

                        }
                    }

                    break;

                #endregion
                #region Items

                case "CFLOcrCodeI1":
                    try
                    {
                        oForm.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(oForm, "Items");
                        // itemEvent.Row counts matrix rows from 1, while the bean's lines count
                        // from 0. A pick on row 3 therefore edits line index 2 before the OcrCode
                        // column is copied into it.
                        bomUDO.Items.SetCurrentLine(itemEvent.Row - 1);
                        bomUDO.Items.U_OcrCode = cfl_Event.SelectedObjects.GetValue("OcrCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(oForm, "Items");

                    }

                    finally
                    {
                        oForm.Freeze(false);
                    }

                    break;
                // The five CFLOcrCodeI cases differ only in their target field. I1 sets U_OcrCode,
                // and I2 to I5 set U_OcrCode2 to U_OcrCode5 of the clicked item line, each from
                // the OcrCode column of the first selected row.
                case "CFLOcrCodeI2":
                    try
                    {
                        oForm.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(oForm, "Items");
                        bomUDO.Items.SetCurrentLine(itemEvent.Row - 1);
                        bomUDO.Items.U_OcrCode2 = cfl_Event.SelectedObjects.GetValue("OcrCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(oForm, "Items");

                    }

                    finally
                    {
                        oForm.Freeze(false);
                    }


                    break;
                case "CFLOcrCodeI3":
                    try
                    {
                        oForm.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(oForm, "Items");
                        bomUDO.Items.SetCurrentLine(itemEvent.Row - 1);
                        bomUDO.Items.U_OcrCode3 = cfl_Event.SelectedObjects.GetValue("OcrCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(oForm, "Items");

                    }

                    finally
                    {
                        oForm.Freeze(false);
                    }

                    break;
                case "CFLOcrCodeI4":
                    try
                    {
                        oForm.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(oForm, "Items");
                        bomUDO.Items.SetCurrentLine(itemEvent.Row - 1);
                        bomUDO.Items.U_OcrCode4 = cfl_Event.SelectedObjects.GetValue("OcrCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(oForm, "Items");

                    }

                    finally
                    {
                        oForm.Freeze(false);
                    }

                    break;
                case "CFLOcrCodeI5":
                    try
                    {
                        oForm.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(oForm, "Items");
                        bomUDO.Items.SetCurrentLine(itemEvent.Row - 1);
                        bomUDO.Items.U_OcrCode5 = cfl_Event.SelectedObjects.GetValue("OcrCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(oForm, "Items");

                    }

                    finally
                    {
                        oForm.Freeze(false);
                    }


                    break;

                // Sets the project of the clicked item line from the PrjCode column. The header
                // project set by CFLProjectH is not changed.
                case "CFLProjectI":
                    try
                    {
                        oForm.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(oForm, "Items");
                        bomUDO.Items.SetCurrentLine(itemEvent.Row - 1);
                        bomUDO.Items.U_Project = cfl_Event.SelectedObjects.GetValue("PrjCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(oForm, "Items");
                    }

                    finally
                    {
                        oForm.Freeze(false);
                    }

                    break;

                case "CFL_Bin":
                    try
                    {
                        oForm.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(oForm, "Items");
                        bomUDO.Items.SetCurrentLine(itemEvent.Row - 1);
                        // Sets the bin code of the clicked item line from the BinCode column. The
                        // line's warehouse is not changed in this case.
                        bomUDO.Items.U_BinCode = cfl_Event.SelectedObjects.GetValue("BinCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(oForm, "Items");

                    }

                    finally
                    {
                        oForm.Freeze(false);
                    }



                    break;
                #endregion

                #region CoProducts

                // The co-product cases mirror the item cases. C1 to C5 set the distribution rule
                // fields of the clicked co-product line, and CFLProjectC sets its project, with
                // the same Row - 1 line index.
                case "CFLOcrCodeC1":
                    try
                    {
                        oForm.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(oForm, "CoProducts");
                        bomUDO.CoProducts.SetCurrentLine(itemEvent.Row - 1);
                        bomUDO.CoProducts.U_OcrCode = cfl_Event.SelectedObjects.GetValue("OcrCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(oForm, "CoProducts");

                    }

                    finally
                    {
                        oForm.Freeze(false);
                    }

                    break;

                case "CFLOcrCodeC2":
                    try
                    {
                        oForm.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(oForm, "CoProducts");
                        bomUDO.CoProducts.SetCurrentLine(itemEvent.Row - 1);
                        bomUDO.CoProducts.U_OcrCode2 = cfl_Event.SelectedObjects.GetValue("OcrCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(oForm, "CoProducts");

                    }

                    finally
                    {
                        oForm.Freeze(false);
                    }

                    break;

                case "CFLOcrCodeC3":
                    try
                    {
                        oForm.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(oForm, "CoProducts");
                        bomUDO.CoProducts.SetCurrentLine(itemEvent.Row - 1);
                        bomUDO.CoProducts.U_OcrCode3 = cfl_Event.SelectedObjects.GetValue("OcrCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(oForm, "CoProducts");

                    }

                    finally
                    {
                        oForm.Freeze(false);
                    }

                    break;

                case "CFLOcrCodeC4":
                    try
                    {
                        oForm.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(oForm, "CoProducts");
                        bomUDO.CoProducts.SetCurrentLine(itemEvent.Row - 1);
                        bomUDO.CoProducts.U_OcrCode4 = cfl_Event.SelectedObjects.GetValue("OcrCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(oForm, "CoProducts");

                    }

                    finally
                    {
                        oForm.Freeze(false);
                    }

                    break;

                case "CFLOcrCodeC5":
                    try
                    {
                        oForm.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(oForm, "CoProducts");
                        bomUDO.CoProducts.SetCurrentLine(itemEvent.Row - 1);
                        bomUDO.CoProducts.U_OcrCode5 = cfl_Event.SelectedObjects.GetValue("OcrCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(oForm, "CoProducts");

                    }

                    finally
                    {
                        oForm.Freeze(false);
                    }

                    break;

                case "CFLProjectC":
                    try
                    {
                        oForm.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(oForm, "CoProducts");
                        bomUDO.CoProducts.SetCurrentLine(itemEvent.Row - 1);
                        // Writes to the CoProducts section only. Header and item lines stay as
                        // they were on the form.
                        bomUDO.CoProducts.U_Project = cfl_Event.SelectedObjects.GetValue("PrjCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(oForm, "CoProducts");
                    }

                    finally
                    {
                        oForm.Freeze(false);
                    }

                    break;

                #endregion

                #region Scraps

                // The scrap cases follow the same pattern on the Scraps section. S1 to S5 fill
                // U_OcrCode to U_OcrCode5, and CFLProjectS fills the project.
                case "CFLOcrCodeS1":
                    try
                    {
                        oForm.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(oForm, "Scraps");
                        bomUDO.Scraps.SetCurrentLine(itemEvent.Row - 1);
                        bomUDO.Scraps.U_OcrCode = cfl_Event.SelectedObjects.GetValue("OcrCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(oForm, "Scraps");

                    }

                    finally
                    {
                        oForm.Freeze(false);
                    }


                    break;

                case "CFLOcrCodeS2":
                    try
                    {
                        oForm.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(oForm, "Scraps");
                        bomUDO.Scraps.SetCurrentLine(itemEvent.Row - 1);
                        bomUDO.Scraps.U_OcrCode2 = cfl_Event.SelectedObjects.GetValue("OcrCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(oForm, "Scraps");

                    }

                    finally
                    {
                        oForm.Freeze(false);
                    }


                    break;

                case "CFLOcrCodeS3":
                    try
                    {
                        oForm.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(oForm, "Scraps");
                        bomUDO.Scraps.SetCurrentLine(itemEvent.Row - 1);
                        bomUDO.Scraps.U_OcrCode3 = cfl_Event.SelectedObjects.GetValue("OcrCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(oForm, "Scraps");

                    }

                    finally
                    {
                        oForm.Freeze(false);
                    }


                    break;

                case "CFLOcrCodeS4":
                    try
                    {
                        oForm.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(oForm, "Scraps");
                        bomUDO.Scraps.SetCurrentLine(itemEvent.Row - 1);
                        bomUDO.Scraps.U_OcrCode4 = cfl_Event.SelectedObjects.GetValue("OcrCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(oForm, "Scraps");

                    }

                    finally
                    {
                        oForm.Freeze(false);
                    }


                    break;

                case "CFLOcrCodeS5":
                    try
                    {
                        oForm.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(oForm, "Scraps");
                        bomUDO.Scraps.SetCurrentLine(itemEvent.Row - 1);
                        bomUDO.Scraps.U_OcrCode5 = cfl_Event.SelectedObjects.GetValue("OcrCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(oForm, "Scraps");

                    }

                    finally
                    {
                        oForm.Freeze(false);
                    }


                    break;

                case "CFLProjectS":
                    try
                    {
                        oForm.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(oForm, "Scraps");
                        bomUDO.Scraps.SetCurrentLine(itemEvent.Row - 1);
                        bomUDO.Scraps.U_Project = cfl_Event.SelectedObjects.GetValue("PrjCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(oForm, "Scraps");
                    }

                    finally
                    {
                        oForm.Freeze(false);
                    }

                    break;

                #endregion

                #region Revisions

                case "CFL_ItmRev":
                    // The revision lists check that at least one row was selected before reading
                    // it. The U_Code column goes into U_Revision, and U_Description goes into
                    // RevisionName, which is set through the concrete BillOfMaterialItems type.
                    if (cfl_Event.SelectedObjects.Rows.Count > 0)
                    {
                        try
                        {
                            // Both values are read before this case freezes the form. If a column
                            // is missing, the exception is therefore thrown before the freeze.
                            string itemCode = cfl_Event.SelectedObjects.GetValue("U_Code", 0).ToString();
                            string revision = cfl_Event.SelectedObjects.GetValue("U_Description", 0).ToString();
                            oForm.Freeze(true);
                            (bomUDO as UIUDOBean).LoadFromForm(oForm, "Items");
                            bomUDO.Items.SetCurrentLine(itemEvent.Row - 1);
                            bomUDO.Items.U_Revision = itemCode;
                            ((BillOfMaterialItems)bomUDO.Items).RevisionName = revision;
                            (bomUDO as UIUDOBean).LoadToForm(oForm, "Items");
                        }

                        finally
                        {
                            oForm.Freeze(false);
                        }
                    }

                    break;
                // Same as CFL_ItmRev, but for the clicked scrap line and the BillOfMaterialScraps
                // type.
                case "CFL_ScrRev":
                    if (cfl_Event.SelectedObjects.Rows.Count > 0)
                    {
                        try
                        {
                            string itemCode = cfl_Event.SelectedObjects.GetValue("U_Code", 0).ToString();
                            string revisionName = cfl_Event.SelectedObjects.GetValue("U_Description", 0).ToString();
                            oForm.Freeze(true);
                            (bomUDO as UIUDOBean).LoadFromForm(oForm, "Scraps");
                            bomUDO.Scraps.SetCurrentLine(itemEvent.Row - 1);
                            bomUDO.Scraps.U_Revision = itemCode;
                            ((BillOfMaterialScraps)bomUDO.Scraps).RevisionName = revisionName;
                            (bomUDO as UIUDOBean).LoadToForm(oForm, "Scraps");

                        }

                        finally
                        {
                            oForm.Freeze(false);
                        }
                    }

                    break;

                // Same as CFL_ItmRev, but for the clicked co-product line and the
                // BillOfMaterialCoProducts type.
                case "CFL_CopRev":
                    if (cfl_Event.SelectedObjects.Rows.Count > 0)
                    {
                        try
                        {
                            string itemCode = cfl_Event.SelectedObjects.GetValue("U_Code", 0).ToString();
                            string revisionName = cfl_Event.SelectedObjects.GetValue("U_Description", 0).ToString();
                            oForm.Freeze(true);
                            (bomUDO as UIUDOBean).LoadFromForm(oForm, "CoProducts");
                            bomUDO.CoProducts.SetCurrentLine(itemEvent.Row - 1);
                            bomUDO.CoProducts.U_Revision = itemCode;
                            ((BillOfMaterialCoProducts)bomUDO.CoProducts).RevisionName = revisionName;
                            (bomUDO as UIUDOBean).LoadToForm(oForm, "CoProducts");

                        }

                        finally
                        {
                            oForm.Freeze(false);
                        }
                    }

                    break;

                // Same as CFL_ItmRev, but for the clicked phantom line. This is the only case in
                // the first switch that touches the Phantoms section.
                case "CFL_PhaRev":
                    if (cfl_Event.SelectedObjects.Rows.Count > 0)
                    {
                        try
                        {
                            string itemCode = cfl_Event.SelectedObjects.GetValue("U_Code", 0).ToString();
                            string revision = cfl_Event.SelectedObjects.GetValue("U_Description", 0).ToString();
                            oForm.Freeze(true);
                            (bomUDO as UIUDOBean).LoadFromForm(oForm, "Phantoms");
                            bomUDO.Phantoms.SetCurrentLine(itemEvent.Row - 1);
                            bomUDO.Phantoms.U_Revision = itemCode;
                            ((BillOfMaterialPhantoms)bomUDO.Phantoms).RevisionName = revision;
                            (bomUDO as UIUDOBean).LoadToForm(oForm, "Phantoms");

                        }

                        finally
                        {
                            oForm.Freeze(false);
                        }
                    }

                    break;

                #endregion
            }

            // Second dispatch, on the UID of the form item that opened the list. It runs whether
            // or not the first switch matched a case.
            switch (itemEvent.ItemUID)
            {
                // Items 7 and 9 both set the header item code. LoadFromForm and LoadToForm are
                // called here without section names, unlike in every other branch.
                case "7":
                case "9":
                    try
                    {
                        string itemCode = cfl_Event.SelectedObjects.GetValue("ItemCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadFromForm(oForm);
                        // The item code is first cleared and then set to the chosen code. Every
                        // item code assignment in this handler uses this same two-step order.
                        bomUDO.U_ItemCode = string.Empty;
                        bomUDO.U_ItemCode = itemCode;

                        // BillOfMaterialsSequenceManager.StoreSequenceNumbers receives the form
                        // UID and the updated bean after the item code is set and before the bean
                        // is written back.
                        BillOfMaterialsSequenceManager.StoreSequenceNumbers(oForm.UniqueID, bomUDO);

                        (bomUDO as UIUDOBean).LoadToForm(oForm);
                    }

                    catch (Exception ex)
                    {
                        (bomUDO as UIUDOBean).LoadToForm(oForm);
                        // Any exception in this branch still writes the bean back, so the form
                        // shows the bean's state. The message is then shown on the status bar as
                        // an error instead of being rethrown.
                        ConnectionHolder.Application.SetStatusBarMessage(ex.Message, BoMessageTime.bmt_Medium, true);
                    }


                    break;
                case "90":
                    // Reads column 0 of the first selected row by position rather than by name,
                    // and stores it as the header warehouse.
                    string whscode = cfl_Event.SelectedObjects.GetValue(0, 0).ToString();
                    (bomUDO as UIUDOBean).LoadFromForm(oForm, "header");
                    bomUDO.U_WhsCode = whscode;
                    (bomUDO as UIUDOBean).LoadToForm(oForm, "header");
                    break;

                case "190":
                    // Works like the warehouse case: column 0 of the first row goes into the
                    // header's U_OccrCode.
                    string occrCode = cfl_Event.SelectedObjects.GetValue(0, 0).ToString();
                    (bomUDO as UIUDOBean).LoadFromForm(oForm, "header");
                    bomUDO.U_OccrCode = occrCode;
                    (bomUDO as UIUDOBean).LoadToForm(oForm, "header");
                    break;

                case "602":
                    // The resource branch does not use the bean. The name goes into the user data
                    // source DefResName, and the code is written into edit text 602 through its
                    // String property.
                    string resCode = cfl_Event.SelectedObjects.GetValue("U_ResCode", 0).ToString();
                    string resName = cfl_Event.SelectedObjects.GetValue("U_ResName", 0).ToString();
                    oForm.DataSources.UserDataSources.Item("DefResName").ValueEx = resName;
                    ((EditText)oForm.Items.Item("602").Specific).String = resCode;
                    break;

                #region items
                // Handles the Items grid. Only columns col_122, col_1 and col_2 do anything; any
                // other column falls to default. Only ArgumentException is caught.
                case "Items":
                    try
                    {
                        switch (itemEvent.ColUID)
                        {
                            #region Items


                            // All five sections are loaded, not only Items, before the lines are
                            // edited. Only the header and Items are written back afterwards.
                            case "col_122":
                            case "col_1":
                            case "col_2":

                                (bomUDO as UIUDOBean).LoadFromForm(oForm, "header", "Items", "Scraps", "Phantoms", "CoProducts");
                                // The number of item lines as loaded. It is used both to find the
                                // last line and to choose between inserting and appending lines.
                                var numberOfRows = bomUDO.Items.Count();

                                // True when the clicked row is at least two rows above the end.
                                // With 5 lines, a pick on row 3 gives 3 <= 3, which is true. A
                                // pick on row 4 or 5, or any pick when there are 0 or 1 lines,
                                // gives false.
                                var isLastLineInGrid = itemEvent.Row <= numberOfRows - 2;
                                if (isLastLineInGrid)
                                {
                                    // When true, the last line (index 4 when there are 5 lines) is
                                    // checked, and it is removed if IsRowFilled returns false.
                                    bomUDO.Items.SetCurrentLine(numberOfRows - 1);
                                    if ((bomUDO.Items as ChildBeans).IsRowFilled() == false)
                                    {
                                        bomUDO.Items.DelRowAtPos(numberOfRows - 1);
                                    }
                                }

                                // Each selected row fills one grid line. For i = 0 the clicked
                                // line is written; for each later i a line is created first, and
                                // then line Row - 1 + i is written.
                                for (var i = 0; i < selectedObjects.Rows.Count; i++)
                                {
                                    if (i > 0)
                                    {
                                        if (isLastLineInGrid)
                                        {
                                            bomUDO.Items.AddRowAtPos(itemEvent.Row - 1 + i);
                                        }
                                        else
                                        {
                                            // Otherwise a line is appended at the end, while the
                                            // write that follows still targets index Row - 1 + i.
                                            bomUDO.Items.Add();
                                        }
                                    }

                                    bomUDO.Items.SetCurrentLine(itemEvent.Row - 1 + i);
                                    // The item code columns set the item and its details. The
                                    // col_122 column sets only the line's warehouse.
                                    if (itemEvent.ColUID == "col_1" || itemEvent.ColUID == "col_2")
                                    {
                                        string itemCode = selectedObjects.GetValue("ItemCode", i).ToString();
                                        var itemName = selectedObjects.GetValue("ItemName", i).ToString();
                                        // The procurement method and inventory unit of the
                                        // selected item are stored below as ItemType and ItemUOM
                                        // on the line.
                                        string type = selectedObjects.GetValue("PrcrmntMtd", i);
                                        string uom = selectedObjects.GetValue("InvntryUom", i);

                                        var substituteItems = new List<Tuple<string, string>>();
                                        // A non-empty Code means the bill of materials already has
                                        // a key. In that case substitutes are read from
                                        // DORBEFEN_BomSubstituteIndicator by BomCode; otherwise
                                        // they are read from DORBEFEN_SubstituteIndicator by the
                                        // chosen item code, each table with its own column names.
                                        bool isSaved = !string.IsNullOrEmpty(bomUDO.Code);
                                        var itemOnFoundId = isSaved ? "U_ItemCodeIT" : "ItemCode";
                                        var revisionOnFoundId = isSaved ? "U_RevisionIT" : "Revision";
                                        var substTableName = isSaved ? "DORBEFEN_BomSubstituteIndicator" : "DORBEFEN_SubstituteIndicator";
                                        var keyName = isSaved ? "BomCode" : "ItemCode";
                                        var keyValue = isSaved ? bomUDO.Code : itemCode;
                                        var qManager = new QueryManager();

                                        // Single quotes in the key value are doubled, so the value
                                        // stays inside the N'...' literal.
                                        qManager.CommandText = 
                                            "SELECT \""+ itemOnFoundId + "\", \"" + revisionOnFoundId + "\" FROM \"" + substTableName + "\" WHERE \"" + keyName + "\" = N'" + keyValue.Replace("'", "''") + "'" ;

                                        // The record set is read up to RecordCount, with MoveNext
                                        // advancing after each row. Each row becomes an item code
                                        // and revision pair.
                                        using (var recordSet = qManager.Execute(string.Empty))
                                        {
                                            for (int j = 0; j < recordSet.RecordCount; j++)
                                            {
                                                substituteItems.Add(new Tuple<string, string>(recordSet.Fields.Item(itemOnFoundId).Value, recordSet.Fields.Item(revisionOnFoundId).Value));
                                                recordSet.MoveNext();
                                            }
                                        }

                                        // The item code is cleared and then set. The name, type
                                        // and unit are then copied onto the line through
                                        // BillOfMaterialItems.
                                        bomUDO.Items.U_ItemCode = string.Empty;
                                        bomUDO.Items.U_ItemCode = itemCode;
                                        ((BillOfMaterialItems)bomUDO.Items).ItemName = itemName;
                                        ((BillOfMaterialItems)bomUDO.Items).ItemType = type;
                                        ((BillOfMaterialItems)bomUDO.Items).ItemUOM = uom;
                                        // An item without a default warehouse only triggers a
                                        // status bar message. The item stays assigned and
                                        // processing goes on.
                                        if (!ItemUtils.CheckDefaultWarehouse(string.Empty, itemCode))
                                        {
                                            StatusBarTools.DisplayMessage("DORBEFEN_BillOfMaterials_CannotAssignItemWithoutDefaultWarehouse");
                                        }

                                        // HasSubstitute is set to Y when some pair matches both
                                        // the chosen item code and the line's current revision,
                                        // ignoring case. When no pair matches, the flag is left
                                        // unchanged.
                                        if (substituteItems.Any(p => p.Item1.Equals(itemCode, StringComparison.InvariantCultureIgnoreCase) &
                                            p.Item2.Equals(bomUDO.Items.U_Revision, StringComparison.InvariantCultureIgnoreCase)))
                                        {
                                            ((BillOfMaterialItems)bomUDO.Items).HasSubstitute = "Y";
                                        }

                                        // Registers the line's LineNum and Sequence with
                                        // BillOfMaterialsSequenceManager under the form UID and
                                        // the grid UID Items.
                                        BillOfMaterialsSequenceManager.AddRow(form.UniqueID, itemEvent.ItemUID, bomUDO.Items.U_LineNum, bomUDO.Items.U_Sequence);

                                    }
                                    else if (itemEvent.ColUID == "col_122")
                                    {

                                        // The warehouse column copies the selected WhsCode for
                                        // each row, and the line's bin code is emptied together
                                        // with the warehouse change.
                                        bomUDO.Items.U_WhsCode = selectedObjects.GetValue("WhsCode", i).ToString();
                                        bomUDO.Items.U_BinCode = string.Empty;
                                    }
                                }

                                // Formulas are recalculated only when RecalcRequired reports it.
                                // The header and Items are then written back through
                                // LoadToFormWithoutUIOperations, not through LoadToForm.
                                if ((bomUDO as IExtendedUDO).RecalcRequired())
                                {
                                    (bomUDO as IExtendedUDO).RecalcFormulasNew();
                                }

                                (bomUDO as IUIBillOfMaterial).LoadToFormWithoutUIOperations(oForm, "header", "Items");
                                break;

                            #endregion
                            default:
                                break;
                        }
                    }
                    catch (ArgumentException argumentException)
                    {
                        // An ArgumentException is shown here as an error on the status bar. Any
                        // other exception leaves the method after the outer finally unfreezes the
                        // form.
                        ConnectionHolder.Application.StatusBar.SetText(argumentException.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    }


                    break;
                #endregion
                #region CoProducts

                // Co-products use the same row logic as Items. There is no substitute lookup and
                // no name, type or unit, and the warehouse column leaves the bin code as it was.
                case "CoProducts":
                    try
                    {
                        switch (itemEvent.ColUID)
                        {
                            #region Co-Product

                            case "col_1":
                            case "col_2":
                            case "col_122":

                                (bomUDO as UIUDOBean).LoadFromForm(oForm, "header", "Items", "Scraps", "Phantoms", "CoProducts");
                                var numberOfRows = bomUDO.CoProducts.Count();

                                // Same test as for Items: the clicked row must be at least two
                                // rows above the end of CoProducts.
                                var isLastLineInGrid = itemEvent.Row <= numberOfRows - 2;
                                if (isLastLineInGrid)
                                {
                                    bomUDO.CoProducts.SetCurrentLine(numberOfRows - 1);
                                    if ((bomUDO.CoProducts as ChildBeans).IsRowFilled() == false)
                                    {
                                        bomUDO.CoProducts.DelRowAtPos(numberOfRows - 1);
                                    }
                                }

                                // The inclusive bound Rows.Count - 1 covers the same range as i <
                                // Rows.Count in the Items loop.
                                for (var i = 0; i <= selectedObjects.Rows.Count - 1; i++)
                                {
                                    if (i > 0)
                                    {
                                        if (isLastLineInGrid)
                                        {
                                            bomUDO.CoProducts.AddRowAtPos(itemEvent.Row - 1 + i);
                                        }
                                        else
                                        {
                                            bomUDO.CoProducts.Add();
                                        }
                                    }

                                    bomUDO.CoProducts.SetCurrentLine(itemEvent.Row - 1 + i);
                                    if (itemEvent.ColUID == "col_1" || itemEvent.ColUID == "col_2")
                                    {
                                        var itemCode = selectedObjects.GetValue("ItemCode", i).ToString();
                                        bomUDO.CoProducts.U_ItemCode = string.Empty;
                                        bomUDO.CoProducts.U_ItemCode = itemCode;
                                        if (!ItemUtils.CheckDefaultWarehouse(string.Empty, itemCode))
                                        {
                                            StatusBarTools.DisplayMessage("DORBEFEN_BillOfMaterials_CannotAssignItemWithoutDefaultWarehouse");
                                        }

                                        // Registers the line under the grid UID CoProducts.
                                        BillOfMaterialsSequenceManager.AddRow(form.UniqueID, itemEvent.ItemUID, bomUDO.CoProducts.U_LineNum, bomUDO.CoProducts.U_Sequence);
                                    }
                                    else if (itemEvent.ColUID == "col_122")
                                    {

                                        bomUDO.CoProducts.U_WhsCode = selectedObjects.GetValue("WhsCode", i).ToString();
                                    }
                                }

                                if ((bomUDO as IExtendedUDO).RecalcRequired())
                                {
                                    (bomUDO as IExtendedUDO).RecalcFormulasNew();
                                }

                                (bomUDO as IUIBillOfMaterial).LoadToFormWithoutUIOperations(oForm, "header", "CoProducts");
                                break;
                            #endregion
                            default:
                                break;
                        }
                    }


                    catch (NotValidItemException notValidItemException)
                    {
                        // A NotValidItemException unfreezes the form at once and shows its message
                        // as an error. The outer finally unfreezes the form again later.
                        oForm.Freeze(false);
                        ConnectionHolder.Application.SetStatusBarMessage(notValidItemException.Message, BoMessageTime.bmt_Medium, true);
                    }

                    catch (ArgumentException argumentException)
                    {
                        // An ArgumentException is reported the same way as in the Items grid.
                        ConnectionHolder.Application.StatusBar.SetText(argumentException.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    }


                    break;
                #endregion
                #region Phantoms

                // Phantoms handle only the item code columns. There is no warehouse case and no
                // default warehouse check.
                case "Phantoms":
                    try
                    {
                        switch (itemEvent.ColUID)
                        {
                            #region Phantoms

                            case "col_1":
                            case "col_2":
                                (bomUDO as UIUDOBean).LoadFromForm(oForm, "header", "Items", "Scraps", "Phantoms", "CoProducts");
                                var numberOfRows = bomUDO.Phantoms.Count();

                                var isLastLineInGrid = itemEvent.Row <= numberOfRows - 2;
                                if (isLastLineInGrid)
                                {
                                    bomUDO.Phantoms.SetCurrentLine(numberOfRows - 1);
                                    if ((bomUDO.Phantoms as ChildBeans).IsRowFilled() == false)
                                    {
                                        bomUDO.Phantoms.DelRowAtPos(numberOfRows - 1);
                                    }
                                }

                                for (var i = 0; i <= selectedObjects.Rows.Count - 1; i++)
                                {
                                    if (i > 0)
                                    {
                                        if (isLastLineInGrid)
                                        {
                                            bomUDO.Phantoms.AddRowAtPos(itemEvent.Row - 1 + i);
                                        }
                                        else
                                        {
                                            bomUDO.Phantoms.Add();
                                        }
                                    }

                                    bomUDO.Phantoms.SetCurrentLine(itemEvent.Row - 1 + i);
                                    // Each selected row sets only the item code and registers the
                                    // line under the grid UID Phantoms.
                                    bomUDO.Phantoms.U_ItemCode = string.Empty;
                                    bomUDO.Phantoms.U_ItemCode = selectedObjects.GetValue("ItemCode", i).ToString();
                                    BillOfMaterialsSequenceManager.AddRow(form.UniqueID, itemEvent.ItemUID, bomUDO.Phantoms.U_LineNum, bomUDO.Phantoms.U_Sequence);
                                }

                                if ((bomUDO as IExtendedUDO).RecalcRequired())
                                {
                                    (bomUDO as IExtendedUDO).RecalcFormulasNew();
                                }

                                (bomUDO as IUIBillOfMaterial).LoadToFormWithoutUIOperations(oForm, "header", "Phantoms");
                                break;
                            #endregion
                            default:
                                break;
                        }
                    }

                    catch (ArgumentException argumentException)
                    {
                        // Only ArgumentException is caught for phantoms.
                        ConnectionHolder.Application.StatusBar.SetText(argumentException.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    }

                    break;

                #endregion
                #region Scraps

                // Scraps mirror co-products: the item code columns set the item, check for a
                // default warehouse and register the sequence, while col_122 sets only the
                // warehouse.
                case "Scraps":
                    try
                    {
                        switch (itemEvent.ColUID)
                        {
                            #region Scrap

                            case "col_122":
                            case "col_1":
                            case "col_2":
                                (bomUDO as UIUDOBean).LoadFromForm(oForm, "header", "Items", "Scraps", "Phantoms", "CoProducts");
                                var numberOfRows = bomUDO.Scraps.Count();

                                // Same test as in the other grids: the clicked row must be at
                                // least two rows above the end of Scraps.
                                var isLastLineInGrid = itemEvent.Row <= numberOfRows - 2;
                                if (isLastLineInGrid)
                                {
                                    bomUDO.Scraps.SetCurrentLine(numberOfRows - 1);
                                    if ((bomUDO.Scraps as ChildBeans).IsRowFilled() == false)
                                    {
                                        bomUDO.Scraps.DelRowAtPos(numberOfRows - 1);
                                    }
                                }

                                for (var i = 0; i <= selectedObjects.Rows.Count - 1; i++)
                                {
                                    if (i > 0)
                                    {
                                        if (isLastLineInGrid)
                                        {
                                            bomUDO.Scraps.AddRowAtPos(itemEvent.Row - 1 + i);
                                        }
                                        else
                                        {
                                            bomUDO.Scraps.Add();
                                        }
                                    }

                                    bomUDO.Scraps.SetCurrentLine(itemEvent.Row - 1 + i);
                                    if (itemEvent.ColUID == "col_1" || itemEvent.ColUID == "col_2")
                                    {
                                        var itemCode = selectedObjects.GetValue("ItemCode", i).ToString();

                                        bomUDO.Scraps.U_ItemCode = string.Empty;
                                        bomUDO.Scraps.U_ItemCode = itemCode;
                                        if (!ItemUtils.CheckDefaultWarehouse(string.Empty, itemCode))
                                        {
                                            StatusBarTools.DisplayMessage("DORBEFEN_BillOfMaterials_CannotAssignItemWithoutDefaultWarehouse");
                                        }

                                        BillOfMaterialsSequenceManager.AddRow(form.UniqueID, itemEvent.ItemUID, bomUDO.Scraps.U_LineNum, bomUDO.Scraps.U_Sequence);
                                    }
                                    else if (itemEvent.ColUID == "col_122")
                                    {
                                        // Only the warehouse changes; the bin code and item data
                                        // of the scrap line are left as they were.
                                        bomUDO.Scraps.U_WhsCode = selectedObjects.GetValue("WhsCode", i).ToString();
                                    }
                                }

                                if ((bomUDO as IExtendedUDO).RecalcRequired())
                                {
                                    (bomUDO as IExtendedUDO).RecalcFormulasNew();
                                }

                                (bomUDO as IUIBillOfMaterial).LoadToFormWithoutUIOperations(oForm, "header", "Scraps");
                                break;

                            #endregion
                            default:
                                break;
                        }
                    }


                    catch (NotValidItemException notValidItemException)
                    {
                        // Same handling as in CoProducts: the form is unfrozen at once and the
                        // message is shown as an error.
                        oForm.Freeze(false);
                        ConnectionHolder.Application.SetStatusBarMessage(notValidItemException.Message, BoMessageTime.bmt_Medium, true);
                    }

                    catch (ArgumentException argumentException)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(argumentException.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    }


                    break;

                #endregion
            }
            }
            finally
            {
            // The final unfreeze for every path through the try, including exceptions that escape
            // the inner catch blocks.
            oForm.Freeze(false);
            }
            // Reached only when no exception escaped and neither early return was taken. A form
            // still in OK mode is moved to update mode, so the copied values count as unsaved
            // changes.
            if (oForm.Mode.Equals(BoFormMode.fm_OK_MODE))
            {
                oForm.Mode = BoFormMode.fm_UPDATE_MODE;
            }
        }
    }
}
