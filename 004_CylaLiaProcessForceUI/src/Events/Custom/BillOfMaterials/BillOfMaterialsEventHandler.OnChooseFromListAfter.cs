/*
 * Handles the after-event of a choose-from-list pick on the bill-of-materials form by copying the
 * picked values into the form through a bill-of-materials document object. On each call the code
 * asks the factory for a document, reads the affected form sections into it, sets the picked
 * fields and writes those sections back to the form. Two switches run in turn. The first keys on
 * the choose-from-list UID and fills one header or line field from the first picked row. The
 * second keys on the item UID and handles the header item, warehouse, distribution rule and
 * resource, plus multi-row picks in the Items, CoProducts, Phantoms and Scraps grids. All of this
 * runs with the form frozen, and a form left in OK mode is moved to update mode afterwards.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Interfaces;
using CylaLia.Core.UI.Events.ItemEvents;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.DistributionRules;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
    [EnableEvent("DORBEFEN_OBOMCode")]
    internal partial class BillOfMaterialsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs after the user confirms a choose-from-list. It turns the picked rows into field
        /// values on the current form. Nothing happens when no selection table arrives or the form
        /// is in find mode. Otherwise both switches below are checked for the same event, so one
        /// pick can match a case in each.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form currentForm = itemEvent.CurrentForm;
            IChooseFromListEvent provider = itemEvent.CFL_Event;
            // The document only carries data for this one event. Every case first fills it from
            // the form with LoadFromForm before changing a field, and then pushes it back with
            // LoadToForm. Without the read, the write-back would put the document's own values
            // over what the form shows.
            IBillOfMaterial bomUDO = (IBillOfMaterial)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial);

            // The same table is read again below through provider.SelectedObjects. Most cases take
            // row 0 directly, so a pick always uses its first selected row unless a grid case
            // loops over all rows.
            DataTable selectedRows = provider.SelectedObjects;

            // In find mode nothing in this method runs, and that includes the switch to update
            // mode at the end.
            if (selectedRows != null && currentForm.Mode != BoFormMode.fm_FIND_MODE)
            {
                // This outer freeze covers both switches. The finally below releases it even when
                // a case throws. The inner Freeze(true)/Freeze(false) pairs in each case are
                // balanced by their own finally blocks.
                currentForm.Freeze(true);
                try
                {

                // The cases in this switch each update exactly one field. A header field uses the
                // "header" section. A line field uses its grid's section, and the event row
                // selects the line.
                switch (itemEvent.CFL_Event.ChooseFromListUID)
                {
                    case "CFLProjectH":
                        try
                        {
                            currentForm.Freeze(true);
                            // Only the "header" section is read and written back, so grid lines on
                            // the form are not touched by this pick.
                            bomUDO.LoadFromForm(currentForm, "header");
                            // PrjCode is read by column name from the first picked row.
                            bomUDO.U_Project = Convert.ToString(provider.SelectedObjects.GetValue("PrjCode", 0));
                            bomUDO.LoadToForm(currentForm, "header");
                        }
                        finally
                        {
                            currentForm.Freeze(false);
                        }
                        break;
                    // Same read-set-write pattern as the project case. Here the business partner
                    // code from the CardCode column goes into U_BpCode.
                    case "CFL_BpCode":
                        try
                        {
                            currentForm.Freeze(true);
                            bomUDO.LoadFromForm(currentForm, "header");
                            bomUDO.U_BpCode = Convert.ToString(provider.SelectedObjects.GetValue("CardCode", 0));
                            bomUDO.LoadToForm(currentForm, "header");
                        }
                        finally
                        {
                            currentForm.Freeze(false);
                        }
                        break;
                    case "CFLOcrCodeH":
                        // The header distribution rule is only copied when UseMultiDimensions()
                        // returns 1. For any other value the pick falls through to break and
                        // leaves the field as it was.
                        if (CylaLia.ProcessForce.API.Documents.DistributionRules.DistributionRules.UseMultiDimensions() == 1)
                        {
                            try
                            {
                                currentForm.Freeze(true);
                                bomUDO.LoadFromForm(currentForm, "header");
                                bomUDO.U_OcrCode = Convert.ToString(provider.SelectedObjects.GetValue("OcrCode", 0));
                                bomUDO.LoadToForm(currentForm, "header");
                            }
                            finally
                            {
                                currentForm.Freeze(false);
                            }
                        }
                        break;
                    case "CFLOcrCodeI1":
                        try
                        {
                            currentForm.Freeze(true);
                            // Line-level picks load the "Items" section so that SetCurrentLine can
                            // address the line the user was on.
                            bomUDO.LoadFromForm(currentForm, "Items");
                            // The event row is converted to a line index by subtracting one. For
                            // example, a pick on row 3 edits line index 2.
                            bomUDO.Items.SetCurrentLine(itemEvent.Row - 1);
                            bomUDO.Items.U_OcrCode = Convert.ToString(provider.SelectedObjects.GetValue("OcrCode", 0));
                            bomUDO.LoadToForm(currentForm, "Items");
                        }
                        finally
                        {
                            currentForm.Freeze(false);
                        }
                        break;
                    // CFLOcrCodeI2 to I5 repeat the I1 case. Each takes the same OcrCode column
                    // but stores it in its own field, U_OcrCode2 to U_OcrCode5, for the selected
                    // Items line.
                    case "CFLOcrCodeI2":
                        try
                        {
                            currentForm.Freeze(true);
                            bomUDO.LoadFromForm(currentForm, "Items");
                            bomUDO.Items.SetCurrentLine(itemEvent.Row - 1);
                            bomUDO.Items.U_OcrCode2 = Convert.ToString(provider.SelectedObjects.GetValue("OcrCode", 0));
                            bomUDO.LoadToForm(currentForm, "Items");
                        }
                        finally
                        {
                            currentForm.Freeze(false);
                        }
                        break;
                    case "CFLOcrCodeI3":
                        try
                        {
                            currentForm.Freeze(true);
                            bomUDO.LoadFromForm(currentForm, "Items");
                            bomUDO.Items.SetCurrentLine(itemEvent.Row - 1);
                            bomUDO.Items.U_OcrCode3 = Convert.ToString(provider.SelectedObjects.GetValue("OcrCode", 0));
                            bomUDO.LoadToForm(currentForm, "Items");
                        }
                        finally
                        {
                            currentForm.Freeze(false);
                        }
                        break;
                    case "CFLOcrCodeI4":
                        try
                        {
                            currentForm.Freeze(true);
                            bomUDO.LoadFromForm(currentForm, "Items");
                            bomUDO.Items.SetCurrentLine(itemEvent.Row - 1);
                            bomUDO.Items.U_OcrCode4 = Convert.ToString(provider.SelectedObjects.GetValue("OcrCode", 0));
                            bomUDO.LoadToForm(currentForm, "Items");
                        }
                        finally
                        {
                            currentForm.Freeze(false);
                        }
                        break;
                    case "CFLOcrCodeI5":
                        try
                        {
                            currentForm.Freeze(true);
                            bomUDO.LoadFromForm(currentForm, "Items");
                            bomUDO.Items.SetCurrentLine(itemEvent.Row - 1);
                            bomUDO.Items.U_OcrCode5 = Convert.ToString(provider.SelectedObjects.GetValue("OcrCode", 0));
                            bomUDO.LoadToForm(currentForm, "Items");
                        }
                        finally
                        {
                            currentForm.Freeze(false);
                        }
                        break;
                    // The line project comes from the PrjCode column, like the header project, but
                    // is stored on the Items line chosen by the event row.
                    case "CFLProjectI":
                        try
                        {
                            currentForm.Freeze(true);
                            bomUDO.LoadFromForm(currentForm, "Items");
                            bomUDO.Items.SetCurrentLine(itemEvent.Row - 1);
                            bomUDO.Items.U_Project = Convert.ToString(provider.SelectedObjects.GetValue("PrjCode", 0));
                            bomUDO.LoadToForm(currentForm, "Items");
                        }
                        finally
                        {
                            currentForm.Freeze(false);
                        }
                        break;
                    // The bin code is written to the Items line only. The warehouse pick further
                    // down clears this field on Items lines.
                    case "CFL_Bin":
                        try
                        {
                            currentForm.Freeze(true);
                            bomUDO.LoadFromForm(currentForm, "Items");
                            bomUDO.Items.SetCurrentLine(itemEvent.Row - 1);
                            bomUDO.Items.U_BinCode = Convert.ToString(provider.SelectedObjects.GetValue("BinCode", 0));
                            bomUDO.LoadToForm(currentForm, "Items");
                        }
                        finally
                        {
                            currentForm.Freeze(false);
                        }
                        break;
                    // The CFLOcrCodeC cases mirror the Items distribution rule cases. They work on
                    // the "CoProducts" section and its selected line, with C1 to C5 writing
                    // U_OcrCode to U_OcrCode5.
                    case "CFLOcrCodeC1":
                        try
                        {
                            currentForm.Freeze(true);
                            bomUDO.LoadFromForm(currentForm, "CoProducts");
                            bomUDO.CoProducts.SetCurrentLine(itemEvent.Row - 1);
                            bomUDO.CoProducts.U_OcrCode = Convert.ToString(provider.SelectedObjects.GetValue("OcrCode", 0));
                            bomUDO.LoadToForm(currentForm, "CoProducts");
                        }
                        finally
                        {
                            currentForm.Freeze(false);
                        }
                        break;
                    case "CFLOcrCodeC2":
                        try
                        {
                            currentForm.Freeze(true);
                            bomUDO.LoadFromForm(currentForm, "CoProducts");
                            bomUDO.CoProducts.SetCurrentLine(itemEvent.Row - 1);
                            bomUDO.CoProducts.U_OcrCode2 = Convert.ToString(provider.SelectedObjects.GetValue("OcrCode", 0));
                            bomUDO.LoadToForm(currentForm, "CoProducts");
                        }
                        finally
                        {
                            currentForm.Freeze(false);
                        }
                        break;
                    case "CFLOcrCodeC3":
                        try
                        {
                            currentForm.Freeze(true);
                            bomUDO.LoadFromForm(currentForm, "CoProducts");
                            bomUDO.CoProducts.SetCurrentLine(itemEvent.Row - 1);
                            bomUDO.CoProducts.U_OcrCode3 = Convert.ToString(provider.SelectedObjects.GetValue("OcrCode", 0));
                            bomUDO.LoadToForm(currentForm, "CoProducts");
                        }
                        finally
                        {
                            currentForm.Freeze(false);
                        }
                        break;
                    case "CFLOcrCodeC4":
                        try
                        {
                            currentForm.Freeze(true);
                            bomUDO.LoadFromForm(currentForm, "CoProducts");
                            bomUDO.CoProducts.SetCurrentLine(itemEvent.Row - 1);
                            bomUDO.CoProducts.U_OcrCode4 = Convert.ToString(provider.SelectedObjects.GetValue("OcrCode", 0));
                            bomUDO.LoadToForm(currentForm, "CoProducts");
                        }
                        finally
                        {
                            currentForm.Freeze(false);
                        }
                        break;
                    case "CFLOcrCodeC5":
                        try
                        {
                            currentForm.Freeze(true);
                            bomUDO.LoadFromForm(currentForm, "CoProducts");
                            bomUDO.CoProducts.SetCurrentLine(itemEvent.Row - 1);
                            bomUDO.CoProducts.U_OcrCode5 = Convert.ToString(provider.SelectedObjects.GetValue("OcrCode", 0));
                            bomUDO.LoadToForm(currentForm, "CoProducts");
                        }
                        finally
                        {
                            currentForm.Freeze(false);
                        }
                        break;
                    // Project for a co-product line, read from PrjCode and written back through
                    // the "CoProducts" section only.
                    case "CFLProjectC":
                        try
                        {
                            currentForm.Freeze(true);
                            bomUDO.LoadFromForm(currentForm, "CoProducts");
                            bomUDO.CoProducts.SetCurrentLine(itemEvent.Row - 1);
                            bomUDO.CoProducts.U_Project = Convert.ToString(provider.SelectedObjects.GetValue("PrjCode", 0));
                            bomUDO.LoadToForm(currentForm, "CoProducts");
                        }
                        finally
                        {
                            currentForm.Freeze(false);
                        }
                        break;
                    // The CFLOcrCodeS cases do the same for the "Scraps" section. S1 to S5 write
                    // to U_OcrCode to U_OcrCode5 of the scrap line at the event row.
                    case "CFLOcrCodeS1":
                        try
                        {
                            currentForm.Freeze(true);
                            bomUDO.LoadFromForm(currentForm, "Scraps");
                            bomUDO.Scraps.SetCurrentLine(itemEvent.Row - 1);
                            bomUDO.Scraps.U_OcrCode = Convert.ToString(provider.SelectedObjects.GetValue("OcrCode", 0));
                            bomUDO.LoadToForm(currentForm, "Scraps");
                        }
                        finally
                        {
                            currentForm.Freeze(false);
                        }
                        break;
                    case "CFLOcrCodeS2":
                        try
                        {
                            currentForm.Freeze(true);
                            bomUDO.LoadFromForm(currentForm, "Scraps");
                            bomUDO.Scraps.SetCurrentLine(itemEvent.Row - 1);
                            bomUDO.Scraps.U_OcrCode2 = Convert.ToString(provider.SelectedObjects.GetValue("OcrCode", 0));
                            bomUDO.LoadToForm(currentForm, "Scraps");
                        }
                        finally
                        {
                            currentForm.Freeze(false);
                        }
                        break;
                    case "CFLOcrCodeS3":
                        try
                        {
                            currentForm.Freeze(true);
                            bomUDO.LoadFromForm(currentForm, "Scraps");
                            bomUDO.Scraps.SetCurrentLine(itemEvent.Row - 1);
                            bomUDO.Scraps.U_OcrCode3 = Convert.ToString(provider.SelectedObjects.GetValue("OcrCode", 0));
                            bomUDO.LoadToForm(currentForm, "Scraps");
                        }
                        finally
                        {
                            currentForm.Freeze(false);
                        }
                        break;
                    case "CFLOcrCodeS4":
                        try
                        {
                            currentForm.Freeze(true);
                            bomUDO.LoadFromForm(currentForm, "Scraps");
                            bomUDO.Scraps.SetCurrentLine(itemEvent.Row - 1);
                            bomUDO.Scraps.U_OcrCode4 = Convert.ToString(provider.SelectedObjects.GetValue("OcrCode", 0));
                            bomUDO.LoadToForm(currentForm, "Scraps");
                        }
                        finally
                        {
                            currentForm.Freeze(false);
                        }
                        break;
                    case "CFLOcrCodeS5":
                        try
                        {
                            currentForm.Freeze(true);
                            bomUDO.LoadFromForm(currentForm, "Scraps");
                            bomUDO.Scraps.SetCurrentLine(itemEvent.Row - 1);
                            bomUDO.Scraps.U_OcrCode5 = Convert.ToString(provider.SelectedObjects.GetValue("OcrCode", 0));
                            bomUDO.LoadToForm(currentForm, "Scraps");
                        }
                        finally
                        {
                            currentForm.Freeze(false);
                        }
                        break;
                    // Project for a scrap line, following the same read, set and write-back steps
                    // as the other line cases.
                    case "CFLProjectS":
                        try
                        {
                            currentForm.Freeze(true);
                            bomUDO.LoadFromForm(currentForm, "Scraps");
                            bomUDO.Scraps.SetCurrentLine(itemEvent.Row - 1);
                            bomUDO.Scraps.U_Project = Convert.ToString(provider.SelectedObjects.GetValue("PrjCode", 0));
                            bomUDO.LoadToForm(currentForm, "Scraps");
                        }
                        finally
                        {
                            currentForm.Freeze(false);
                        }
                        break;
                    // The revision cases are the only ones in this switch that check the picked
                    // table has rows before reading row 0. With an empty selection they do
                    // nothing.
                    case "CFL_ItmRev":
                        if (provider.SelectedObjects.Rows.Count > 0)
                        {
                            try
                            {
                                // Code and description are read before the freeze, so a failed
                                // read leaves the freeze count untouched. The finally below still
                                // runs, because these reads are inside the try.
                                var itemCode = Convert.ToString(provider.SelectedObjects.GetValue("U_Code", 0));
                                var itemDescription = Convert.ToString(provider.SelectedObjects.GetValue("U_Description", 0));
                                currentForm.Freeze(true);
                                bomUDO.LoadFromForm(currentForm, "Items");
                                bomUDO.Items.SetCurrentLine(itemEvent.Row - 1);
                                bomUDO.Items.U_Revision = itemCode;
                                // RevisionName is set through the concrete line type
                                // BillOfMaterialItems. The revision code and the shown name
                                // therefore go to the same current line.
                                var bomItem = bomUDO.Items as BillOfMaterialItems;
                                bomItem.RevisionName = itemDescription;
                                bomUDO.LoadToForm(currentForm, "Items");
                            }

                            finally
                            {
                                currentForm.Freeze(false);
                            }
                        }
                        break;
                    // Scrap revision pick. The code goes into U_Revision and the description into
                    // RevisionName of the scrap line at the event row.
                    case "CFL_ScrRev":
                        if (provider.SelectedObjects.Rows.Count > 0)
                        {
                            try
                            {
                                var itemCode = Convert.ToString(provider.SelectedObjects.GetValue("U_Code", 0));
                                var itemDescription = Convert.ToString(provider.SelectedObjects.GetValue("U_Description", 0));
                                currentForm.Freeze(true);
                                bomUDO.LoadFromForm(currentForm, "Scraps");
                                bomUDO.Scraps.SetCurrentLine(itemEvent.Row - 1);
                                bomUDO.Scraps.U_Revision = itemCode;
                                var bomItem = bomUDO.Scraps as BillOfMaterialScraps;
                                bomItem.RevisionName = itemDescription;
                                bomUDO.LoadToForm(currentForm, "Scraps");
                            }

                            finally
                            {
                                currentForm.Freeze(false);
                            }
                        }
                        break;
                    // Co-product revision pick, handled like the item revision case but on the
                    // "CoProducts" section.
                    case "CFL_CopRev":
                        if (provider.SelectedObjects.Rows.Count > 0)
                        {
                            try
                            {
                                var itemCode = Convert.ToString(provider.SelectedObjects.GetValue("U_Code", 0));
                                var itemDescription = Convert.ToString(provider.SelectedObjects.GetValue("U_Description", 0));
                                currentForm.Freeze(true);
                                bomUDO.LoadFromForm(currentForm, "CoProducts");
                                bomUDO.CoProducts.SetCurrentLine(itemEvent.Row - 1);
                                bomUDO.CoProducts.U_Revision = itemCode;
                                var bomItem = (bomUDO.CoProducts as BillOfMaterialCoProducts);
                                bomItem.RevisionName = itemDescription;
                                bomUDO.LoadToForm(currentForm, "CoProducts");
                            }

                            finally
                            {
                                currentForm.Freeze(false);
                            }
                        }
                        break;
                    // Phantom revision pick. This is the only place in the first switch that works
                    // on the "Phantoms" section.
                    case "CFL_PhaRev":
                        if (provider.SelectedObjects.Rows.Count > 0)
                        {
                            try
                            {
                                var itemCode = Convert.ToString(provider.SelectedObjects.GetValue("U_Code", 0));
                                var itemDescription = Convert.ToString(provider.SelectedObjects.GetValue("U_Description", 0));
                                currentForm.Freeze(true);
                                bomUDO.LoadFromForm(currentForm, "Phantoms");
                                bomUDO.Phantoms.SetCurrentLine(itemEvent.Row - 1);
                                bomUDO.Phantoms.U_Revision = itemCode;
                                var bomItem = (bomUDO.Phantoms as BillOfMaterialPhantoms);
                                bomItem.RevisionName = itemDescription;
                                bomUDO.LoadToForm(currentForm, "Phantoms");
                            }

                            finally
                            {
                                currentForm.Freeze(false);
                            }
                        }
                        break;
                }

                // This switch runs after the first one for the same event. It keys on the form
                // item that raised the pick, not on the choose-from-list UID.
                switch (itemEvent.ItemUID)
                {
                    // Items "7" and "9" share one branch. Both set the header item code from the
                    // ItemCode column of the first picked row.
                    case "7":
                    case "9":
                        try
                        {
                            var itemCode = Convert.ToString(provider.SelectedObjects.GetValue("ItemCode", 0));
                            // No section names are passed here, unlike the other cases. The
                            // matching LoadToForm calls below also take no section names.
                            bomUDO.LoadFromForm(currentForm);
                            // Clearing the code first means the next assignment always changes the
                            // value from empty, even when the same item is picked again.
                            bomUDO.U_ItemCode = string.Empty;
                            bomUDO.U_ItemCode = itemCode;
                            // Sequence numbers are handed to BillOfMaterialsSequenceManager under
                            // the form's UniqueID after the item code is set and before the
                            // document is written back.
                            BillOfMaterialsSequenceManager.StoreSequenceNumbers(currentForm.UniqueID, bomUDO);
                            bomUDO.LoadToForm(currentForm);
                        }
                        catch (Exception ex)
                        {
                            // On any failure the document is still written back, so the form shows
                            // the state the document reached before the exception. The message
                            // then goes to the status bar with the error flag set.
                            bomUDO.LoadToForm(currentForm);
                            CylaLia.Core.Connection.ConnectionHolder.Application.SetStatusBarMessage(ex.Message, BoMessageTime.bmt_Medium, true);
                        }
                        break;
                    case "90":
                        // Unlike the other cases, the warehouse is read by column index 0 rather
                        // than by a column name.
                        var headerWarehouseCode = Convert.ToString(provider.SelectedObjects.GetValue(0, 0));
                        bomUDO.LoadFromForm(currentForm, "header");
                        bomUDO.U_WhsCode = headerWarehouseCode;
                        bomUDO.LoadToForm(currentForm, "header");
                        break;
                    case "190":
                        // Also read by column index 0. The value goes to U_OccrCode, a different
                        // header field from U_OcrCode, which the CFLOcrCodeH case fills.
                        var distributionRuleCode = Convert.ToString(provider.SelectedObjects.GetValue(0, 0));
                        bomUDO.LoadFromForm(currentForm, "header");
                        bomUDO.U_OccrCode = distributionRuleCode;
                        bomUDO.LoadToForm(currentForm, "header");
                        break;
                    case "602":
                        // The resource case does not use the document at all. The name goes
                        // straight into the DefResName user data source, and the code into the
                        // String of edit text item "602".
                        var resourceCode = Convert.ToString(provider.SelectedObjects.GetValue("U_ResCode", 0));
                        var resourceName = Convert.ToString(provider.SelectedObjects.GetValue("U_ResName", 0));
                        currentForm.DataSources.UserDataSources.Item("DefResName").ValueEx = resourceName;
                        ((EditText)currentForm.Items.Item("602").Specific).String = resourceCode;
                        break;
                    case "Items":
                        // Only ArgumentException is caught for the Items grid. Any other exception
                        // leaves this method through the outer finally, which unfreezes the form,
                        // and the mode change at the end is skipped.
                        try
                        {
                            var colUID = itemEvent.ColUID;
                            // Only these three columns are handled. A pick from any other Items
                            // column does nothing in this switch.
                            switch (colUID)
                            {
                                case "col_122":
                                case "col_1":
                                case "col_2":
                                    // All five sections are loaded, although only "header" and
                                    // "Items" are written back at the end of this branch.
                                    bomUDO.LoadFromForm(currentForm, "header", "Items", "Scraps", "Phantoms", "CoProducts");
                                    {
                                        // The line count is taken after loading, so it includes
                                        // the trailing line that the code below may delete.
                                        int nLastRow = bomUDO.Items.Count();
                                        // The row the pick was made on counts as inside the filled
                                        // grid only when it lies above the last row.
                                        // Example: with 6 rows, a pick on row 5 gives 5 <= 5, so
                                        // the rows after it are inserted in place; a pick on row 6
                                        // appends them to the end instead.
                                        bool boolFullGridIsOccupied = (itemEvent.Row <= nLastRow - 1);

                                        // When the pick is inside the grid, the last line is
                                        // removed if it is not filled. This keeps the empty last
                                        // line from being pushed down when new lines are inserted
                                        // in the middle.
                                        if (boolFullGridIsOccupied)
                                        {
                                            bomUDO.Items.SetCurrentLine(nLastRow - 1);
                                            if (!(bomUDO.Items as ChildBeans).IsRowFilled())
                                            {
                                                bomUDO.Items.DelRowAtPos(nLastRow - 1);
                                            }
                                        }

                                        // Each picked row j fills one line, starting at the line
                                        // the user picked on. Selecting 3 items on row 2 fills
                                        // line indexes 1, 2 and 3.
                                        for (int j = 0; j <= provider.SelectedObjects.Rows.Count - 1; j++)
                                        {
                                            // Row j = 0 overwrites the picked line itself. Only
                                            // later rows need a new line.
                                            if (j > 0)
                                            {
                                                if (boolFullGridIsOccupied)
                                                {
                                                    // Inserting at Row - 1 + j places the new line right
                                                    // after the one filled in the previous pass.
                                                    // Existing lines below shift down.
                                                    bomUDO.Items.AddRowAtPos(itemEvent.Row - 1 + j);
                                                }
                                                else
                                                {
                                                    // With the pick on the last row, each extra selected
                                                    // item gets a line from Add. Index Row - 1 + j then
                                                    // moves one step past the previous line.
                                                    bomUDO.Items.Add();
                                                }
                                            }

                                            bomUDO.Items.SetCurrentLine(itemEvent.Row - 1 + j);

                                            if ((colUID == "col_1") | (colUID == "col_2"))
                                            {
                                                // All four values come from row j of the picked
                                                // table, so every new line gets its own item's name,
                                                // procurement method and inventory unit.
                                                string itemCode = Convert.ToString(provider.SelectedObjects.GetValue("ItemCode", j));
                                                string ItemName = Convert.ToString(provider.SelectedObjects.GetValue("ItemName", j));
                                                string ItemType = Convert.ToString(provider.SelectedObjects.GetValue("PrcrmntMtd", j));
                                                string ItemUOM = Convert.ToString(provider.SelectedObjects.GetValue("InvntryUom", j));

                                                List<Tuple<string, string>> revisions = new List<Tuple<string, string>>();

                                                // A non-empty document Code is taken as an existing
                                                // bill of materials. That choice decides which
                                                // substitute table and filter the query below uses.
                                                bool boolEditMode = !String.IsNullOrEmpty(bomUDO.Code);

                                                string DBColItemCode = boolEditMode ? "U_ItemCodeIT" : "ItemCode";
                                                string DBColRevision = boolEditMode ? "U_RevisionIT" : "Revision";
                                                string DBTable = boolEditMode ? "DORBEFEN_BomSubstituteIndicator" : "DORBEFEN_SubstituteIndicator";
                                                string DBWhereCol = boolEditMode ? "BomCode" : "ItemCode";
                                                string DBWhereValue = boolEditMode ? bomUDO.Code : itemCode;

                                                // Either mode returns pairs of item code and
                                                // revision. The where value has its single quotes
                                                // doubled and sits in an N'' literal, and a null
                                                // value is queried as an empty string.
                                                string strSelectSubstitutes = "SELECT \"" + DBColItemCode + "\", \"" + DBColRevision + "\" FROM \"" + DBTable + "\" WHERE \"" + DBWhereCol + "\" = N'" + (DBWhereValue ?? string.Empty).Replace("'", "''") + "'";

                                                CylaLia.Core.DI.Database.QueryManager queryManager = new CylaLia.Core.DI.Database.QueryManager();
                                                queryManager.CommandText = strSelectSubstitutes;
                                                // The record set is disposed when the block ends.
                                                // Its rows are copied into the revisions list first,
                                                // one MoveNext per row, so they stay usable
                                                // afterwards.
                                                using (CylaLia.Core.DI.Database.CTRecordset recordSet = queryManager.Execute(string.Empty))
                                                {
                                                    for (int k = 0; k < recordSet.RecordCount; k++)
                                                    {
                                                        revisions.Add(new Tuple<string, string>(recordSet.Fields.Item(DBColItemCode).Value, recordSet.Fields.Item(DBColRevision).Value));
                                                        recordSet.MoveNext();
                                                    }
                                                }

                                                // Cleared first so that the setter always sees a
                                                // change from empty, including when the same item is
                                                // picked again on this line.
                                                bomUDO.Items.U_ItemCode = string.Empty;
                                                bomUDO.Items.U_ItemCode = itemCode;
                                                (bomUDO.Items as BillOfMaterialItems).ItemName = ItemName;
                                                (bomUDO.Items as BillOfMaterialItems).ItemType = ItemType;
                                                (bomUDO.Items as BillOfMaterialItems).ItemUOM = ItemUOM;
                                                // A missing default warehouse only produces a status
                                                // bar message. The item stays on the line and the
                                                // loop goes on.
                                                if (!ItemUtils.CheckDefaultWarehouse(string.Empty, itemCode))
                                                {
                                                    StatusBarTools.DisplayMessage("DORBEFEN_BillOfMaterials_CannotAssignItemWithoutDefaultWarehouse");
                                                }
                                                // The comparison uses the line's U_Revision as it
                                                // stands after the item code was set. HasSubstitute
                                                // becomes "Y" only when an item code and revision
                                                // pair from the query matches both, ignoring case.
                                                if (revisions.Any(p => p.Item1.Equals(itemCode, StringComparison.InvariantCultureIgnoreCase) & p.Item2.Equals(bomUDO.Items.U_Revision, StringComparison.InvariantCultureIgnoreCase)))
                                                {
                                                    (bomUDO.Items as BillOfMaterialItems).HasSubstitute = "Y";
                                                }
                                                // Each filled line is registered with
                                                // BillOfMaterialsSequenceManager under the form UID
                                                // and the grid UID "Items", together with its line
                                                // number and sequence.
                                                BillOfMaterialsSequenceManager.AddRow(currentForm.UniqueID, itemEvent.ItemUID, bomUDO.Items.U_LineNum, bomUDO.Items.U_Sequence);
                                            }
                                            else if (colUID == "col_122")
                                            {
                                                // A warehouse pick writes row j's WhsCode to line
                                                // Row - 1 + j. Several picked warehouses therefore
                                                // spread over consecutive lines, the same way
                                                // several items do.
                                                var warehouseCode = Convert.ToString(provider.SelectedObjects.GetValue("WhsCode", j));
                                                bomUDO.Items.U_WhsCode = warehouseCode;
                                                // On Items lines, replacing the warehouse always
                                                // clears the bin code, so a bin picked earlier does
                                                // not stay with the new warehouse.
                                                bomUDO.Items.U_BinCode = string.Empty;
                                            }
                                        }
                                    }

                                    // Formulas are recalculated only when the document reports
                                    // that recalculation is needed. This happens after all picked
                                    // rows are in place, not once per row.
                                    if (((IExtendedUDO)bomUDO).RecalcRequired())
                                    {
                                        ((IExtendedUDO)bomUDO).RecalcFormulasNew();
                                    }
                                    (bomUDO as IUIBillOfMaterial).LoadToFormWithoutUIOperations(currentForm, "header", "Items");
                                    // This break ends the column switch. The break after the catch
                                    // ends the Items case of the outer switch.
                                    break;
                            }
                        }
                        catch (System.ArgumentException ex)
                        {
                            // An ArgumentException from the grid work is shown as an error in the
                            // status bar, and the method continues to the mode change.
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                        }
                        break;
                    case "CoProducts":
                        try
                        {
                            var colUID = itemEvent.ColUID;
                            switch (colUID)
                            {
                                case "col_1":
                                case "col_2":
                                case "col_122":

                                    // Same flow as Items, but there is no substitute lookup, no
                                    // item name, type or unit, and no bin clearing.
                                    bomUDO.LoadFromForm(currentForm, "header", "Items", "Scraps", "Phantoms", "CoProducts");
                                    {
                                        int nLastRow = bomUDO.CoProducts.Count();
                                        // The in-grid test here uses the last line minus 2. With 6
                                        // lines, rows 1 to 4 insert in place, and rows 5 and 6
                                        // take the append path.
                                        bool boolFullGridIsOccupied = (itemEvent.Row <= nLastRow - 2);

                                        if (boolFullGridIsOccupied)
                                        {
                                            bomUDO.CoProducts.SetCurrentLine(nLastRow - 1);
                                            if (!(bomUDO.CoProducts as ChildBeans).IsRowFilled())
                                            {
                                                bomUDO.CoProducts.DelRowAtPos(nLastRow - 1);

                                            }
                                        }

                                        // Each picked row fills the co-product line at Row - 1 +
                                        // j, adding a line for every row after the first.
                                        for (int j = 0; j <= provider.SelectedObjects.Rows.Count - 1; j++)
                                        {
                                            if (j > 0)
                                            {
                                                if (boolFullGridIsOccupied)
                                                {
                                                    bomUDO.CoProducts.AddRowAtPos(itemEvent.Row - 1 + j);
                                                }
                                                else
                                                {
                                                    bomUDO.CoProducts.Add();
                                                }
                                            }

                                            bomUDO.CoProducts.SetCurrentLine(itemEvent.Row - 1 + j);

                                            // An item pick sets the co-product item code, warns
                                            // when the item has no default warehouse, and
                                            // registers the line with the sequence manager.
                                            if ((colUID == "col_1") | (colUID == "col_2"))
                                            {
                                                var itemCode = Convert.ToString(provider.SelectedObjects.GetValue("ItemCode", j));
                                                bomUDO.CoProducts.U_ItemCode = string.Empty;
                                                bomUDO.CoProducts.U_ItemCode = itemCode;
                                                if (!ItemUtils.CheckDefaultWarehouse(string.Empty, itemCode))
                                                {
                                                    StatusBarTools.DisplayMessage("DORBEFEN_BillOfMaterials_CannotAssignItemWithoutDefaultWarehouse");
                                                }
                                                // The grid UID passed here is "CoProducts", taken
                                                // from the event, so sequence rows are kept apart
                                                // per grid.
                                                BillOfMaterialsSequenceManager.AddRow(currentForm.UniqueID, itemEvent.ItemUID, bomUDO.CoProducts.U_LineNum, bomUDO.CoProducts.U_Sequence);
                                            }
                                            else if (colUID == "col_122")
                                            {
                                                var warehouseCode = Convert.ToString(provider.SelectedObjects.GetValue("WhsCode", j));
                                                // The co-product warehouse is set without touching
                                                // any bin field.
                                                bomUDO.CoProducts.U_WhsCode = warehouseCode;
                                            }
                                        }
                                    }

                                    // Only "header" and "CoProducts" are written back after the
                                    // optional recalculation.
                                    if (((IExtendedUDO)bomUDO).RecalcRequired())
                                    {
                                        ((IExtendedUDO)bomUDO).RecalcFormulasNew();
                                    }
                                    (bomUDO as IUIBillOfMaterial).LoadToFormWithoutUIOperations(currentForm, "header", "CoProducts");
                                    break;
                            }
                        }
                        catch (NotValidItemException ex)
                        {
                            // A NotValidItemException from this grid calls Freeze(false) here as
                            // well as in the outer finally, and then shows its message in the
                            // status bar with the error flag set.
                            currentForm.Freeze(false);
                            CylaLia.Core.Connection.ConnectionHolder.Application.SetStatusBarMessage(
                                ex.Message,
                                BoMessageTime.bmt_Medium, true);
                        }
                        catch (System.ArgumentException ex)
                        {
                            // Other argument errors from the co-product grid are shown as status
                            // bar errors.
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                        }
                        break;
                    case "Phantoms":
                        {
                            try
                            {
                                var colUID = itemEvent.ColUID;
                                switch (colUID)
                                {
                                    // Phantoms handle only the two item columns. There is no
                                    // warehouse column case and no default warehouse check.
                                    case "col_1":
                                    case "col_2":
                                        bomUDO.LoadFromForm(currentForm, "header", "Items", "Scraps", "Phantoms", "CoProducts");
                                        {
                                            int nLastRow = bomUDO.Phantoms.Count();
                                            // Same threshold as co-products and scraps. With 5
                                            // lines, rows 1 to 3 insert picked items in place, and
                                            // rows 4 and 5 append them.
                                            bool boolFullGridIsOccupied = (itemEvent.Row <= nLastRow - 2);

                                            if (boolFullGridIsOccupied)
                                            {
                                                bomUDO.Phantoms.SetCurrentLine(nLastRow - 1);
                                                if (!(bomUDO.Phantoms as ChildBeans).IsRowFilled())
                                                {
                                                    bomUDO.Phantoms.DelRowAtPos(nLastRow - 1);

                                                }
                                            }

                                            for (int j = 0; j <= provider.SelectedObjects.Rows.Count - 1; j++)
                                            {
                                                if (j > 0)
                                                {
                                                    if (boolFullGridIsOccupied)
                                                    {
                                                        bomUDO.Phantoms.AddRowAtPos(itemEvent.Row - 1 + j);
                                                    }
                                                    else
                                                    {
                                                        bomUDO.Phantoms.Add();
                                                    }
                                                }

                                                bomUDO.Phantoms.SetCurrentLine(itemEvent.Row - 1 + j);

                                                // Every picked row sets an item code on a phantom
                                                // line, because only item columns reach this loop.
                                                var itemCode = Convert.ToString(provider.SelectedObjects.GetValue("ItemCode", j));
                                                bomUDO.Phantoms.U_ItemCode = string.Empty;
                                                bomUDO.Phantoms.U_ItemCode = itemCode;
                                                // Phantom lines are registered with the sequence
                                                // manager under the grid UID "Phantoms".
                                                BillOfMaterialsSequenceManager.AddRow(currentForm.UniqueID, itemEvent.ItemUID, bomUDO.Phantoms.U_LineNum, bomUDO.Phantoms.U_Sequence);
                                            }
                                        }

                                        // After the phantom lines are filled, formulas are
                                        // recalculated if needed, and only "header" and "Phantoms"
                                        // are written back.
                                        if (((IExtendedUDO)bomUDO).RecalcRequired())
                                        {
                                            ((IExtendedUDO)bomUDO).RecalcFormulasNew();
                                        }
                                        (bomUDO as IUIBillOfMaterial).LoadToFormWithoutUIOperations(currentForm, "header", "Phantoms");
                                        break;
                                }
                            }
                            catch (System.ArgumentException ex)
                            {
                                // Only ArgumentException is caught for phantoms. A
                                // NotValidItemException here leaves the method through the outer
                                // finally.
                                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                            }
                            break;
                        }
                    case "Scraps":
                        try
                        {
                            var colUID = itemEvent.ColUID;
                            switch (colUID)
                            {
                                case "col_122":
                                case "col_1":
                                case "col_2":

                                    // Scraps follow the co-product flow: item columns set the code
                                    // and check the default warehouse, and col_122 sets the
                                    // warehouse.
                                    bomUDO.LoadFromForm(currentForm, "header", "Items", "Scraps", "Phantoms", "CoProducts");
                                    {
                                        int nLastRow = bomUDO.Scraps.Count();
                                        // Same in-grid test as co-products: the picked row must be
                                        // at least two rows above the line count.
                                        bool boolFullGridIsOccupied = (itemEvent.Row <= nLastRow - 2);

                                        if (boolFullGridIsOccupied)
                                        {
                                            bomUDO.Scraps.SetCurrentLine(nLastRow - 1);
                                            if (!(bomUDO.Scraps as ChildBeans).IsRowFilled())
                                            {
                                                bomUDO.Scraps.DelRowAtPos(nLastRow - 1);
                                            }
                                        }

                                        for (int j = 0; j <= provider.SelectedObjects.Rows.Count - 1; j++)
                                        {
                                            if (j > 0)
                                            {
                                                if (boolFullGridIsOccupied)
                                                {
                                                    bomUDO.Scraps.AddRowAtPos(itemEvent.Row - 1 + j);
                                                }
                                                else
                                                {
                                                    bomUDO.Scraps.Add();
                                                }
                                            }

                                            bomUDO.Scraps.SetCurrentLine(itemEvent.Row - 1 + j);

                                            if ((colUID == "col_1") | (colUID == "col_2"))
                                            {
                                                var itemCode = Convert.ToString(provider.SelectedObjects.GetValue("ItemCode", j));
                                                bomUDO.Scraps.U_ItemCode = string.Empty;
                                                bomUDO.Scraps.U_ItemCode = itemCode;
                                                if (!ItemUtils.CheckDefaultWarehouse(string.Empty, itemCode))
                                                {
                                                    StatusBarTools.DisplayMessage("DORBEFEN_BillOfMaterials_CannotAssignItemWithoutDefaultWarehouse");
                                                }
                                                BillOfMaterialsSequenceManager.AddRow(currentForm.UniqueID, itemEvent.ItemUID, bomUDO.Scraps.U_LineNum, bomUDO.Scraps.U_Sequence);
                                            }
                                            else if (itemEvent.ColUID == "col_122")
                                            {
                                                // The scrap line's warehouse comes from row j's
                                                // WhsCode, and the scrap bin is left as it was.
                                                var warehouseCode = Convert.ToString(provider.SelectedObjects.GetValue("WhsCode", j));
                                                bomUDO.Scraps.U_WhsCode = warehouseCode;
                                            }
                                        }
                                    }

                                    // After recalculation, only the "header" and "Scraps" sections
                                    // go back to the form.
                                    if (((IExtendedUDO)bomUDO).RecalcRequired())
                                    {
                                        ((IExtendedUDO)bomUDO).RecalcFormulasNew();
                                    }
                                    (bomUDO as IUIBillOfMaterial).LoadToFormWithoutUIOperations(currentForm, "header", "Scraps");
                                    break;
                            }
                        }
                        catch (NotValidItemException ex)
                        {
                            // As for co-products, an invalid item unfreezes the form here and
                            // reports the message in the status bar.
                            currentForm.Freeze(false);
                            CylaLia.Core.Connection.ConnectionHolder.Application.SetStatusBarMessage(
                                ex.Message,
                                BoMessageTime.bmt_Medium, true);
                        }
                        catch (System.ArgumentException ex)
                        {
                            // Remaining argument errors for scraps are shown as status bar errors
                            // before the outer finally runs.
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                        }
                        break;
                }
                }
                finally
                {
                // Releases the outer freeze from the start of the method, whichever case ran and
                // whether or not it threw.
                currentForm.Freeze(false);
                }

                var mode = currentForm.Mode;
                // This runs only if no exception left the switches. A form in OK mode is moved to
                // update mode so that the values just written count as unsaved changes.
                if (mode.Equals(BoFormMode.fm_OK_MODE))
                {
                    currentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }

        }
    }
}
