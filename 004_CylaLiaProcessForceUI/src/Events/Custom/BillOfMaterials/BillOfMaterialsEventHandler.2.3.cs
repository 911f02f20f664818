/*
 * Copies values picked in choose-from-list dialogs into a bill-of-materials form. The handler
 * creates a bill-of-materials bean, reads the form sections it needs into that bean, changes
 * fields on it, and writes the sections back to the form. A first switch, keyed on the dialog ID,
 * sets a project or distribution-rule field on the header or on one matrix line. A second switch,
 * keyed on the form item that opened the dialog, handles header item, warehouse and resource
 * picks, and matrix item columns where several picked rows can fill or insert several lines. Both
 * switches run on every event inside an outer freeze that a finally block releases, and an OK-mode
 * form is moved to update mode at the end.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Catalogs;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.DistributionRules;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Tools;
using System;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using System.Linq;

using CylaLia.Core.DI.Database;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
    [EnableEvent("DORBEFEN_OBOMCode")]


    internal partial class BillOfMaterialsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs after a choose-from-list dialog returns to the form. The form and the bean are kept
        /// in the instance fields form and bomUDO, and each call replaces both. Picked rows come
        /// from the event's SelectedObjects table. Single-value fields always take row 0, while
        /// matrix item columns walk every picked row in order.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            form = itemEvent.CurrentForm;
            var cflevent = itemEvent.CFL_Event;

            // A new, empty bean is created on each call and nothing from earlier calls carries
            // over. It holds no form data until a LoadFromForm call fills the sections a branch
            // uses, so every branch loads before it reads or sets fields.
            bomUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as IBillOfMaterial;

            var results = cflevent.SelectedObjects;
            // With no selected objects there is nothing to copy. Returning here also skips the
            // OK-to-update mode change at the end, so the form's mode is left as it was.
            if (results == null) return;

            // In find mode the fields hold search criteria. No bean logic runs, and the mode
            // change at the end is skipped as well.
            if (form.Mode == SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                return;

            // The outer freeze stops the form from repainting while sections are read and
            // rewritten. The finally block below releases it even when a branch throws.
            form.Freeze(true);
            try
            {
            // The dialog ID decides which single field changes. This switch does not exclude the
            // item-ID switch below, which runs after it on every call.
            switch (cflevent.ChooseFromListUID)
            {
                // Header project: only the header section is loaded and written back, so matrix
                // contents are not touched. The PrjCode of the first picked row becomes U_Project.
                case "CFLProjectH":
                    try
                    {
                        form.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(form, "header");
                        bomUDO.U_Project = cflevent.SelectedObjects.GetValue("PrjCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(form, "header");
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                    break;
                case "CFLOcrCodeH":
                    // The header distribution rule is set only when UseMultiDimensions() returns
                    // 1. For any other value the pick is dropped and the header keeps its earlier
                    // U_OcrCode.
                    if (DistributionRules.UseMultiDimensions() == 1)
                    {
                        try
                        {
                            form.Freeze(true);
                            (bomUDO as UIUDOBean).LoadFromForm(form, "header");
                            bomUDO.U_OcrCode = cflevent.SelectedObjects.GetValue("OcrCode", 0).ToString();
                            (bomUDO as UIUDOBean).LoadToForm(form, "header");
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                    break;
                // This sets the distribution rule for dimension 1 on a line of the Items matrix.
                // The cases up to CFLOcrCodeI5 differ only in which U_OcrCode field receives the
                // value.
                case "CFLOcrCodeI1":
                    try
                    {
                        form.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(form, "Items");
                        // Grid rows are numbered from 1 while bean lines start at 0, so grid row 3
                        // is line index 2 here. SetCurrentLine must come before the assignment,
                        // because the Items accessor writes to whichever line is current.
                        bomUDO.Items.SetCurrentLine(itemEvent.Row - 1);
                        bomUDO.Items.U_OcrCode = cflevent.SelectedObjects.GetValue("OcrCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(form, "Items");
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                    break;
                case "CFLOcrCodeI2":
                    try
                    {
                        form.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(form, "Items");
                        bomUDO.Items.SetCurrentLine(itemEvent.Row - 1);
                        // Dimension 2 is written to U_OcrCode2. Every dimension reads the picked
                        // code from the same OcrCode column of the dialog result.
                        bomUDO.Items.U_OcrCode2 = cflevent.SelectedObjects.GetValue("OcrCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(form, "Items");
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                    break;
                case "CFLOcrCodeI3":
                    try
                    {
                        form.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(form, "Items");
                        bomUDO.Items.SetCurrentLine(itemEvent.Row - 1);
                        bomUDO.Items.U_OcrCode3 = cflevent.SelectedObjects.GetValue("OcrCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(form, "Items");
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                    break;
                case "CFLOcrCodeI4":
                    try
                    {
                        form.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(form, "Items");
                        bomUDO.Items.SetCurrentLine(itemEvent.Row - 1);
                        bomUDO.Items.U_OcrCode4 = cflevent.SelectedObjects.GetValue("OcrCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(form, "Items");
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                    break;
                case "CFLOcrCodeI5":
                    try
                    {
                        form.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(form, "Items");
                        bomUDO.Items.SetCurrentLine(itemEvent.Row - 1);
                        bomUDO.Items.U_OcrCode5 = cflevent.SelectedObjects.GetValue("OcrCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(form, "Items");
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                    break;

                // The line-level project for Items reads the PrjCode column, the same way the
                // header project case does.
                case "CFLProjectI":
                    try
                    {
                        form.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(form, "Items");
                        bomUDO.Items.SetCurrentLine(itemEvent.Row - 1);
                        bomUDO.Items.U_Project = cflevent.SelectedObjects.GetValue("PrjCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(form, "Items");
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                    break;
                // The same pattern applies to the CoProducts matrix: load that section, move to
                // the clicked line, set one distribution-rule or project field, then write the
                // section back.
                case "CFLOcrCodeC1":
                    try
                    {
                        form.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(form, "CoProducts");
                        bomUDO.CoProducts.SetCurrentLine(itemEvent.Row - 1);
                        bomUDO.CoProducts.U_OcrCode = cflevent.SelectedObjects.GetValue("OcrCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(form, "CoProducts");
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                    break;
                case "CFLOcrCodeC2":
                    try
                    {
                        form.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(form, "CoProducts");
                        bomUDO.CoProducts.SetCurrentLine(itemEvent.Row - 1);
                        bomUDO.CoProducts.U_OcrCode2 = cflevent.SelectedObjects.GetValue("OcrCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(form, "CoProducts");
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                    break;
                case "CFLOcrCodeC3":
                    try
                    {
                        form.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(form, "CoProducts");
                        bomUDO.CoProducts.SetCurrentLine(itemEvent.Row - 1);
                        bomUDO.CoProducts.U_OcrCode3 = cflevent.SelectedObjects.GetValue("OcrCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(form, "CoProducts");
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                    break;
                case "CFLOcrCodeC4":
                    try
                    {
                        form.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(form, "CoProducts");
                        bomUDO.CoProducts.SetCurrentLine(itemEvent.Row - 1);
                        bomUDO.CoProducts.U_OcrCode4 = cflevent.SelectedObjects.GetValue("OcrCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(form, "CoProducts");
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                    break;
                case "CFLOcrCodeC5":
                    try
                    {
                        form.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(form, "CoProducts");
                        bomUDO.CoProducts.SetCurrentLine(itemEvent.Row - 1);
                        bomUDO.CoProducts.U_OcrCode5 = cflevent.SelectedObjects.GetValue("OcrCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(form, "CoProducts");
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                    break;
                // The CoProducts project case mirrors CFLProjectI but targets the CoProducts line.
                case "CFLProjectC":
                    try
                    {
                        form.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(form, "CoProducts");
                        bomUDO.CoProducts.SetCurrentLine(itemEvent.Row - 1);
                        bomUDO.CoProducts.U_Project = cflevent.SelectedObjects.GetValue("PrjCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(form, "CoProducts");
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                    break;
                // The same pattern again, this time for the Scraps matrix, for dimensions 1 to 5
                // and project.
                case "CFLOcrCodeS1":
                    try
                    {
                        form.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(form, "Scraps");
                        bomUDO.Scraps.SetCurrentLine(itemEvent.Row - 1);
                        bomUDO.Scraps.U_OcrCode = cflevent.SelectedObjects.GetValue("OcrCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(form, "Scraps");
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                    break;
                case "CFLOcrCodeS2":
                    try
                    {
                        form.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(form, "Scraps");
                        bomUDO.Scraps.SetCurrentLine(itemEvent.Row - 1);
                        bomUDO.Scraps.U_OcrCode2 = cflevent.SelectedObjects.GetValue("OcrCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(form, "Scraps");
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                    break;
                case "CFLOcrCodeS3":
                    try
                    {
                        form.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(form, "Scraps");
                        bomUDO.Scraps.SetCurrentLine(itemEvent.Row - 1);
                        bomUDO.Scraps.U_OcrCode3 = cflevent.SelectedObjects.GetValue("OcrCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(form, "Scraps");
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                    break;
                case "CFLOcrCodeS4":
                    try
                    {
                        form.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(form, "Scraps");
                        bomUDO.Scraps.SetCurrentLine(itemEvent.Row - 1);
                        bomUDO.Scraps.U_OcrCode4 = cflevent.SelectedObjects.GetValue("OcrCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(form, "Scraps");
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                    break;
                case "CFLOcrCodeS5":
                    try
                    {
                        form.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(form, "Scraps");
                        bomUDO.Scraps.SetCurrentLine(itemEvent.Row - 1);
                        bomUDO.Scraps.U_OcrCode5 = cflevent.SelectedObjects.GetValue("OcrCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(form, "Scraps");
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                    break;
                case "CFLProjectS":
                    try
                    {
                        form.Freeze(true);
                        (bomUDO as UIUDOBean).LoadFromForm(form, "Scraps");
                        bomUDO.Scraps.SetCurrentLine(itemEvent.Row - 1);
                        bomUDO.Scraps.U_Project = cflevent.SelectedObjects.GetValue("PrjCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadToForm(form, "Scraps");
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                    break;
            }

            // The form item that opened the dialog decides what happens here. Header items copy
            // one value. Matrix items dispatch on the column and can fill several lines from a
            // multi-row pick.
            switch (itemEvent.ItemUID)
            {
                // Header item fields 7 and 9 share this branch. Here the whole form is loaded and
                // written back, not only the header section.
                case "7":
                case "9":
                    try
                    {
                        string code = results.GetValue("ItemCode", 0).ToString();
                        (bomUDO as UIUDOBean).LoadFromForm(form);
                        // The field is cleared before the picked code is assigned. The final
                        // assignment then always starts from an empty value, even when the same
                        // item is picked again.
                        bomUDO.U_ItemCode = string.Empty;
                        bomUDO.U_ItemCode = code;

                        // Sequence numbers for this form are stored under form.UniqueID. This
                        // happens after the item change and before the bean is written back.
                        BillOfMaterialsSequenceManager.StoreSequenceNumbers(form.UniqueID, bomUDO);

                        (bomUDO as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        (bomUDO as UIUDOBean).LoadToForm(form);
                        // On any exception the form is refilled from the bean in whatever state it
                        // reached, and the message is shown as an error. The exception is not
                        // passed on to the caller.
                        ConnectionHolder.Application.SetStatusBarMessage(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Medium, true);    
                    }
                    break;
                case "90":
                    {
                        // The warehouse code is read by column index 0, not by name, so it depends
                        // on the first column of the dialog's result table.
                        string whsCode = results.GetValue(0, 0).ToString();
                        (bomUDO as UIUDOBean).LoadFromForm(form, "header");
                        bomUDO.U_WhsCode = whsCode;
                        (bomUDO as UIUDOBean).LoadToForm(form, "header");
                    }
                    break;
                case "190":
                    // As with the warehouse, the code is taken by column index 0 of the first
                    // picked row and set on the header bean field U_OccrCode.
                    string occrCode = results.GetValue(0, 0).ToString();
                    (bomUDO as UIUDOBean).LoadFromForm(form, "header");
                    bomUDO.U_OccrCode = occrCode;
                    (bomUDO as UIUDOBean).LoadToForm(form, "header");
                    break;
                case "602":
                    // This resource pick does not use the bean. U_ResCode and U_ResName of the
                    // first row go straight to the form: the name into the DefResName user data
                    // source, the code into the edit text of item 602.
                    string resourceCode = results.GetValue("U_ResCode", 0).ToString();
                    string resourceName = results.GetValue("U_ResName", 0).ToString();


                    (form.DataSources.UserDataSources.Item("DefResName")).ValueEx = resourceName;
                    (form.Items.Item("602").Specific as SAPbouiCOM.EditText).String = resourceCode;
                    break;

                // In the Items matrix, col_1 and col_2 pick items and col_122 picks a warehouse.
                // Any other column does nothing here apart from the closing mode change.
                case "Items":
                    try
                    {
                        switch (itemEvent.ColUID)
                        {
                            case "col_122":
                            case "col_1":
                            case "col_2":
                                (bomUDO as UIUDOBean).LoadFromForm(form, "header", "Items", "Scraps", "Phantoms", "CoProducts");
                                int count = bomUDO.Items.Count();
                                // refreshline is true when the clicked row is at least two rows
                                // above the last line. For example, count 5 with Row 3 gives 3 <=
                                // 3, which is true; count 5 with Row 4 gives false. When it is
                                // true, extra picks are inserted after the clicked row instead of
                                // appended.
                                bool refreshline = itemEvent.Row <= count - 2;
                                if (refreshline)
                                {
                                    // When inserting inside the list, an unfilled last line is
                                    // removed first, so the inserted rows are not followed by a
                                    // leftover empty line.
                                    bomUDO.Items.SetCurrentLine(count - 1);
                                    if(((ChildBeans)bomUDO.Items).IsRowFilled() == false)
                                    {
                                        bomUDO.Items.DelRowAtPos(count - 1);
                                    }
                                }

                                for (int i = 0; i <= results.Rows.Count - 1; i++)
                                {
                                    if (i > 0)
                                    {
                                        if (refreshline)
                                        {
                                            bomUDO.Items.AddRowAtPos(itemEvent.Row - 1 + i);
                                        } else
                                        {
                                            bomUDO.Items.Add();
                                        }
                                    }
                                    // This positions the bean on the target line. Every Items
                                    // field read or write below in this pass acts on that line.
                                    bomUDO.Items.SetCurrentLine(itemEvent.Row - 1 + i);
                                    if (itemEvent.ColUID == "col_1" || itemEvent.ColUID == "col_2")
                                    {
                                        // Item code, name, procurement method and inventory unit
                                        // of measure come from the same picked row i.
                                        string code = results.GetValue("ItemCode", i).ToString();
                                        string desc = results.GetValue("ItemName", i).ToString();
                                        string procurementMethod = results.GetValue("PrcrmntMtd", i).ToString();
                                        string inventoryUoM = results.GetValue("InvntryUom", i).ToString();


                                        List<Tuple<string, string>> bomSubstitutesList = new List<Tuple<string, string>>(); // visiting all substitutes

                                        // A non-empty bean Code selects the revision table and
                                        // columns, filtered by BomCode with the bean's Code.
                                        // Otherwise the plain substitute table is filtered by
                                        // ItemCode with the picked item's code.
                                        bool revisionUsed = !string.IsNullOrEmpty(bomUDO.Code);
                                        string queryFieldItemCode = revisionUsed ? "U_ItemCodeIT" : "ItemCode";
                                        string queryFieldItemVersion = revisionUsed ? "U_RevisionIT" : "Revision";
                                        string querySubstituteIndicator = revisionUsed ? "DORBEFEN_BomSubstituteIndicator" : "DORBEFEN_SubstituteIndicator";
                                        string queryFieldBomId = revisionUsed ? "BomCode" : "ItemCode";
                                        string bomIdentifier = revisionUsed ? bomUDO.Code : code;
                                        // Single quotes are doubled so the identifier can sit
                                        // inside the N'...' literal. A null identifier becomes an
                                        // empty string.
                                        string escapedBomIdentifier = (bomIdentifier ?? string.Empty).Replace("'", "''");

                                        // The query runs once per picked row, because it sits
                                        // inside the loop over results.
                                        QueryManager qm = new QueryManager();
                                        qm.CommandText = $@"SELECT ""{queryFieldItemCode}"", ""{queryFieldItemVersion}"" FROM ""{querySubstituteIndicator}"" WHERE ""{queryFieldBomId}"" = N'{escapedBomIdentifier}'";
                                        using (CTRecordset rs = qm.Execute())
                                        {
                                            // Each record adds one (item code, revision) pair to
                                            // the list. The recordset is disposed when the using
                                            // block ends.
                                            for (int recNo = 0; recNo < rs.RecordCount; recNo++)
                                            {
                                                bomSubstitutesList.Add(new Tuple<string,string>(rs.Fields.Item(queryFieldItemCode).Value, rs.Fields.Item(queryFieldItemVersion).Value));
                                                rs.MoveNext();
                                            }
                                        }

                                        // The code is cleared before assignment, for the same
                                        // reason as the header item code above.
                                        bomUDO.Items.U_ItemCode = string.Empty;
                                        bomUDO.Items.U_ItemCode = code;

                                        (bomUDO.Items as BillOfMaterialItems).ItemName = desc;
                                        (bomUDO.Items as BillOfMaterialItems).ItemType = procurementMethod;
                                        (bomUDO.Items as BillOfMaterialItems).ItemUOM = inventoryUoM;
                                        // The default-warehouse check only warns. The item stays
                                        // on the line when the check fails.
                                        if (!ItemUtils.CheckDefaultWarehouse(string.Empty, code))
                                        {
                                            StatusBarTools.DisplayMessage("DORBEFEN_BillOfMaterials_CannotAssignItemWithoutDefaultWarehouse");
                                        }

                                        // HasSubstitute becomes Y when a fetched pair matches both
                                        // the line's item code and its U_Revision, read after the
                                        // code was set. Both comparisons ignore case, and the &
                                        // operator evaluates both for every pair. If nothing
                                        // matches, the flag keeps whatever value the line already
                                        // had.
                                        if(bomSubstitutesList.Any(p => p.Item1.Equals(code, StringComparison.InvariantCultureIgnoreCase) & p.Item2.Equals(bomUDO.Items.U_Revision, StringComparison.InvariantCultureIgnoreCase)))
                                        {
                                            (bomUDO.Items as BillOfMaterialItems).HasSubstitute = "Y";
                                        }

                                        // Each item line is registered with the sequence manager
                                        // under the form ID and the matrix ID, together with the
                                        // line's U_LineNum and U_Sequence.
                                        BillOfMaterialsSequenceManager.AddRow(form.UniqueID, itemEvent.ItemUID, bomUDO.Items.U_LineNum, bomUDO.Items.U_Sequence);
                                    }
                                    else if (itemEvent.ColUID == "col_122")
                                    {
                                        // This branch handles a warehouse pick in column col_122,
                                        // using the WhsCode of row i.
                                        string whsCode = results.GetValue("WhsCode", i).ToString();
                                        bomUDO.Items.U_WhsCode = whsCode;
                                        // Changing the warehouse clears U_BinCode, so a bin from
                                        // the previous warehouse is not left on the line.
                                        bomUDO.Items.U_BinCode = string.Empty;
                                    }
                                }
                                // Formulas are recalculated only when the bean reports that it
                                // needs it. The check runs once after all lines are filled, not
                                // once per line.
                                if (((IExtendedUDO)bomUDO).RecalcRequired())
                                    ((IExtendedUDO)bomUDO).RecalcFormulasNew();
                                (bomUDO as IUIBillOfMaterial).LoadToFormWithoutUIOperations(form, "header", "Items");
                                break;
                        }
                    }
                    catch (ArgumentException arge)
                    {
                        // An argument error becomes an error message on the status bar. If it is
                        // raised before the write-back, the form keeps the values it had before
                        // the pick.
                        ConnectionHolder.Application.StatusBar.SetText(arge.Message,
                                BoMessageTime.bmt_Medium,
                                BoStatusBarMessageType.smt_Error);
                    }

                    break;
                // CoProducts follows the Items flow without the substitute lookup and without
                // setting name, type or unit of measure. A warehouse pick here does not clear a
                // bin code.
                case "CoProducts":
                    try
                    {
                        switch (itemEvent.ColUID)
                        {
                            case "col_1":
                            case "col_2":
                            case "col_122":
                                (bomUDO as UIUDOBean).LoadFromForm(form, "header", "Items", "Scraps", "Phantoms", "CoProducts");
                                int count = bomUDO.CoProducts.Count();
                                // This uses the same refreshline rule as the Items matrix: insert
                                // after the clicked row when it is at least two rows above the
                                // last line.
                                bool refreshline = itemEvent.Row <= count - 2;
                                if (refreshline)
                                {
                                    bomUDO.CoProducts.SetCurrentLine(count - 1);
                                    if (((ChildBeans)bomUDO.CoProducts).IsRowFilled() == false)
                                    {
                                        bomUDO.CoProducts.DelRowAtPos(count - 1);
                                    }
                                }

                                for (int i = 0; i <= results.Rows.Count - 1; i++)
                                {
                                    if (i > 0)
                                    {
                                        if (refreshline)
                                        {
                                            bomUDO.CoProducts.AddRowAtPos(itemEvent.Row - 1 + i);
                                        }
                                        else
                                        {
                                            bomUDO.CoProducts.Add();
                                        }
                                    }
                                    // Row 0 of the pick lands on the clicked line, and later rows
                                    // use the lines that were inserted or appended just above.
                                    bomUDO.CoProducts.SetCurrentLine(itemEvent.Row - 1 + i);
                                    if (itemEvent.ColUID == "col_1" || itemEvent.ColUID == "col_2")
                                    {
                                        var code = results.GetValue("ItemCode", i).ToString();
                                        bomUDO.CoProducts.U_ItemCode = string.Empty;
                                        bomUDO.CoProducts.U_ItemCode = code;
                                        // As with Items, a missing default warehouse only produces
                                        // a warning, and the code stays on the co-product line.
                                        if (!ItemUtils.CheckDefaultWarehouse(string.Empty, code))
                                        {
                                            StatusBarTools.DisplayMessage("DORBEFEN_BillOfMaterials_CannotAssignItemWithoutDefaultWarehouse");
                                        }
                                        BillOfMaterialsSequenceManager.AddRow(form.UniqueID, itemEvent.ItemUID, bomUDO.CoProducts.U_LineNum, bomUDO.CoProducts.U_Sequence);
                                    }
                                    else if (itemEvent.ColUID == "col_122")
                                    {
                                        string whsCode = results.GetValue("WhsCode", i).ToString();
                                        // Only U_WhsCode changes here. Unlike Items, no bin field
                                        // is cleared.
                                        bomUDO.CoProducts.U_WhsCode = whsCode;
                                    }
                                }
                                if (((IExtendedUDO)bomUDO).RecalcRequired())
                                    ((IExtendedUDO)bomUDO).RecalcFormulasNew();
                                (bomUDO as IUIBillOfMaterial).LoadToFormWithoutUIOperations(form, "header", "CoProducts");
                                break;
                        }
                    }
                    catch (NotValidItemException noex)
                    {
                        // An invalid item releases the freeze at once and shows the message as an
                        // error. The outer finally still calls Freeze(false) afterwards.
                        form.Freeze(false);
                        ConnectionHolder.Application.SetStatusBarMessage(noex.Message, SAPbouiCOM.BoMessageTime.bmt_Medium, true);
                    }
                    catch (ArgumentException arge)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(arge.Message,
                                BoMessageTime.bmt_Medium,
                                BoStatusBarMessageType.smt_Error);
                    }
                    break;

                // Phantoms accept item columns only. Each picked row's ItemCode is set with no
                // default-warehouse check, and the line is registered with the sequence manager.
                case "Phantoms":
                    try
                    {
                        switch (itemEvent.ColUID)
                        {
                            case "col_1":
                            case "col_2":
                                (bomUDO as UIUDOBean).LoadFromForm(form, "header", "Items", "Scraps", "Phantoms", "CoProducts");
                                int count = bomUDO.Phantoms.Count();
                                // This uses the same rule as the other matrices: count 4 with Row
                                // 2 gives 2 <= 2, so picks after the first are inserted rather
                                // than appended.
                                bool refreshline = itemEvent.Row <= count - 2;
                                if (refreshline)
                                {
                                    bomUDO.Phantoms.SetCurrentLine(count - 1);
                                    if (((ChildBeans)bomUDO.Phantoms).IsRowFilled() == false)
                                    {
                                        bomUDO.Phantoms.DelRowAtPos(count - 1);
                                    }
                                }

                                for (int i = 0; i <= results.Rows.Count - 1; i++)
                                {
                                    if (i > 0)
                                    {
                                        if (refreshline)
                                        {
                                            bomUDO.Phantoms.AddRowAtPos(itemEvent.Row - 1 + i); 
                                        }
                                        else
                                        {
                                            bomUDO.Phantoms.Add();
                                        }
                                    }
                                    bomUDO.Phantoms.SetCurrentLine(itemEvent.Row - 1 + i);
                                    bomUDO.Phantoms.U_ItemCode = string.Empty;
                                    bomUDO.Phantoms.U_ItemCode = results.GetValue("ItemCode", i).ToString();
                                    BillOfMaterialsSequenceManager.AddRow(form.UniqueID, itemEvent.ItemUID, bomUDO.Phantoms.U_LineNum, bomUDO.Phantoms.U_Sequence);
                                }
                                // After all phantom lines are filled, formulas are recalculated if
                                // needed. Only the header and Phantoms sections are written back.
                                if (((IExtendedUDO)bomUDO).RecalcRequired())
                                    ((IExtendedUDO)bomUDO).RecalcFormulasNew();
                                (bomUDO as IUIBillOfMaterial).LoadToFormWithoutUIOperations(form, "header", "Phantoms");
                                break;
                        }
                    }
                    catch (ArgumentException arge)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(arge.Message,
                                BoMessageTime.bmt_Medium,
                                BoStatusBarMessageType.smt_Error);
                    }
                    break;
                // Scraps mirror CoProducts. Item columns set the code and check the default
                // warehouse, while col_122 sets only U_WhsCode.
                case "Scraps":
                    try
                    {
                        switch (itemEvent.ColUID)
                        {
                            case "col_122":
                            case "col_1":
                            case "col_2":
                                (bomUDO as UIUDOBean).LoadFromForm(form, "header", "Items", "Scraps", "Phantoms", "CoProducts");
                                int count = bomUDO.Scraps.Count();
                                // This uses the same position test as the other matrices. When it
                                // is false, every pick after the first is appended with Add.
                                bool refreshline = itemEvent.Row <= count - 2;
                                if (refreshline)
                                {

                                    bomUDO.Scraps.SetCurrentLine(count - 1);
                                    if (((ChildBeans)bomUDO.Scraps).IsRowFilled() == false)
                                    {
                                        bomUDO.Scraps.DelRowAtPos(count - 1);
                                    }
                                }

                                for (int i = 0; i <= results.Rows.Count - 1; i++)
                                {
                                    if (i > 0)
                                    {
                                        if (refreshline)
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
                                        var code = results.GetValue("ItemCode", i).ToString();
                                        bomUDO.Scraps.U_ItemCode = string.Empty;
                                        bomUDO.Scraps.U_ItemCode = code;
                                        if (!ItemUtils.CheckDefaultWarehouse(string.Empty, code))
                                        {
                                            StatusBarTools.DisplayMessage("DORBEFEN_BillOfMaterials_CannotAssignItemWithoutDefaultWarehouse");
                                        }
                                        // Scrap lines are registered under the Scraps matrix ID,
                                        // so sequence data stays apart from Items and CoProducts
                                        // lines of the same form.
                                        BillOfMaterialsSequenceManager.AddRow(form.UniqueID, itemEvent.ItemUID, bomUDO.Scraps.U_LineNum, bomUDO.Scraps.U_Sequence);
                                    }
                                    else if (itemEvent.ColUID == "col_122")
                                    {
                                        string whsCode = results.GetValue("WhsCode", i).ToString();
                                        bomUDO.Scraps.U_WhsCode = whsCode;
                                    }

                                }
                                // Recalculation runs once after the loop, and the write-back that
                                // follows is limited to the header and Scraps.
                                if (((IExtendedUDO)bomUDO).RecalcRequired())
                                    ((IExtendedUDO)bomUDO).RecalcFormulasNew();
                                (bomUDO as IUIBillOfMaterial).LoadToFormWithoutUIOperations(form, "header", "Scraps");
                                break;
                        }
                    }
                    catch (NotValidItemException noex)
                    {
                        // As in CoProducts, the freeze is released before the message. The outer
                        // finally releases it again.
                        form.Freeze(false);
                        ConnectionHolder.Application.SetStatusBarMessage(noex.Message, SAPbouiCOM.BoMessageTime.bmt_Medium, true);
                    }
                    catch (ArgumentException arge)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(arge.Message,
                                BoMessageTime.bmt_Medium,
                                BoStatusBarMessageType.smt_Error);
                    }
                    break;
                // Other item IDs do nothing here, although the first switch may already have
                // changed a field.
                default:
                    break;
            }
            }
            finally
            {
            // This releases the outer freeze on every path that got past the early returns,
            // including after exceptions from either switch.
            form.Freeze(false);
            }
            // A call that gets this far moves an OK-mode form into update mode, so the form counts
            // the document as changed even when the branch changed nothing. An exception that
            // escapes the try skips this step.
            if (form.Mode.Equals(BoFormMode.fm_OK_MODE))
                form.Mode = BoFormMode.fm_UPDATE_MODE;

        }
    }
}
