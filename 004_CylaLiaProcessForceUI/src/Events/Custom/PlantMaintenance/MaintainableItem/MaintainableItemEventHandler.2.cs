/*
 * Prepares lookups on the maintainable item form just before a choose-from-list opens, choosing
 * what to do from the list's UID. Most cases first rebuild an IMaintainableItem from the form's
 * current, possibly unsaved values through LoadFromForm. They then take one of two paths. Some
 * narrow the standard list with SAPbouiCOM conditions and let it open. Others fill the shared
 * DataSelectorForm settings (owner form, query or table, title, captions, visible columns),
 * dispatch the DataSelector form and clear the bubble flag. Grid-line cases position the document
 * on the zero-based row, and several read the text typed in the clicked matrix cell to pre-filter.
 * EscapeSqlLiteral doubles quotes in values spliced into query templates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Structures;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    /// <summary>
    /// The EnableEvent attribute ties this handler to "DORBEFEN_MainItem". Several cases below set
    /// the DataSelectorType and DataSelectorRowNo members before opening a selector, so the handler
    /// keeps the list UID and zero-based row of the lookup in progress.
    /// </summary>
    [EnableEvent("DORBEFEN_MainItem")]
    internal class MaintainableItemEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs before a choose-from-list opens and branches on its UID. Filter cases replace the
        /// list's conditions and leave the bubble flag alone, so the standard list opens already
        /// narrowed. Selector cases call SetBubbleEvent(false) and load the DataSelector form in
        /// its place. A UID not listed in the switch passes through with no change. Validation
        /// failures show a translated status-bar message, and most of them also clear the bubble
        /// flag.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The form and the event's list wrapper are both released in the outer finally, so
            // neither may be used once this method returns.
            var form = itemEvent.CurrentForm;
            var cfl = itemEvent.CFL_Event;
            try
            {
                // UIDs are matched as exact, case-sensitive strings.
                switch (cfl.ChooseFromListUID)
                {
                    case "CFLCategories":
                        var categories = form.ChooseFromLists;
                        var categoriesCfl = categories.Item(cfl.ChooseFromListUID);
                        // The document is built from the form, not read from the database, so a
                        // class just typed on the header and not yet saved is the one used for the
                        // category filter.
                        IMaintainableItem mi = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        (mi as UIUDOBean).LoadFromForm(form);
                        try
                        {
                            // PlantMaintenanceTools builds the conditions from the header class
                            // and the "MI" tag. The bubble flag stays true, so the standard list
                            // opens with these conditions.
                            categoriesCfl.SetConditions(PlantMaintenanceTools.GetCategoryChooseFromListConditions(mi.U_MIClass, "MI"));
                        }
                        finally
                        {
                            // The list is released before its parent collection. The finally runs
                            // even if SetConditions throws, and the exception then leaves the
                            // method after the outer finally.
                            Memory.ReleaseComObject(categoriesCfl);
                            Memory.ReleaseComObject(categories);
                        }
                        break;

                    // Both fixed-asset UIDs share one condition set that needs no document data.
                    case "CFLFixedAssets":
                    case "CFL_DetFixedAssetNo":
                        var chooseFromLists = form.ChooseFromLists;
                        var fixedAssetsCfl = chooseFromLists.Item(cfl.ChooseFromListUID);
                        try
                        {
                            // The bubble flag is not touched, so the standard list opens filtered.
                            fixedAssetsCfl.SetConditions(PlantMaintenanceTools.GetFixedAssetsChooseFromListConditions());
                        }
                        finally
                        {
                            Memory.ReleaseComObject(fixedAssetsCfl);
                            Memory.ReleaseComObject(chooseFromLists);
                        }
                        break;

                    case "CFLParentMICodes":
                        // Stored before validation, so it is set even when the empty-code check
                        // below stops the lookup.
                        DataSelectorType = cfl.ChooseFromListUID;
                        IMaintainableItem parentMi = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        (parentMi as UIUDOBean).LoadFromForm(form);
                        // Parents are queried by the item's own code, so an item without a code is
                        // refused with a status-bar message. The bubble flag is cleared so the
                        // standard list does not open.
                        if (string.IsNullOrEmpty(parentMi.Code))
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_MaintainableItem_MICodeIsEmpty");
                            SetBubbleEvent(false);
                            break;
                        }
                        try
                        {
                            DataSelectorForm.FormUid = FormUID;
                            // The escaped code fills {0} of GetMIParents. For example, MI'01
                            // becomes MI''01, so the quote cannot end the SQL literal early.
                            DataSelectorForm.DataTable = string.Format(MaintainableItemQueries.GetMIParents, EscapeSqlLiteral(parentMi.Code));
                            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelectorTitle");
                            // Captions pair with GridVisibles by index: twelve captions and twelve
                            // flags. Indices 4, 6, 8 and 10 are hidden and repeat the caption of
                            // the visible column after them, so eight labelled columns show.
                            DataSelectorForm.GridCaptions = new[]
                            {
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_CodeColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_NameColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_ClassColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_CategoryColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_TypeColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_TypeColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_StatusColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_StatusColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_BranchColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_BranchColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_DepartmentColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_DepartmentColumn")
                            };
                            DataSelectorForm.GridVisibles = new[] { true, true, true, true, false, true, false, true, false, true, false, true };
                            // Every DataSelectorForm setting for this lookup is assigned before
                            // the form is dispatched and loaded. The same settings are reassigned
                            // by each selector case in this method.
                            var dataSelector = FormDispatcher.Dispatch("DataSelector");
                            dataSelector.LoadForm();
                        }
                        finally
                        {
                            // Sits in a finally, so the standard list is suppressed even when
                            // building or loading the selector throws.
                            SetBubbleEvent(false);
                        }
                        break;

                    case "CFLEquipmentCards":
                        IMaintainableItem miEquipment;
                        // The whole case sits in a try with only a catch. Any exception, including
                        // one from the COM calls, is registered through ExceptionHandler and does
                        // not leave the method.
                        try
                        {
                            miEquipment = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                            (miEquipment as UIUDOBean).LoadFromForm(form);
                            // A break inside this try exits the switch case. No finally belongs to
                            // this try, so control goes straight to the outer finally.
                            if (string.IsNullOrEmpty(miEquipment.Code))
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_MaintainableItem_MICodeIsEmpty");
                                SetBubbleEvent(false);
                                break;
                            }
                            // Equipment cards are looked up by item code, so the header code and
                            // U_ItemCode must both be filled.
                            if (string.IsNullOrEmpty(miEquipment.U_ItemCode))
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_MaintainableItem_ItemCodeIsEmpty");
                                SetBubbleEvent(false);
                                break;
                            }
                            // GetEquipmentCards returns the values later matched against insID. An
                            // empty result leaves nothing to pick, so the lookup stops with the
                            // item code shown in the message.
                            var equpmentCards = GetEquipmentCards(miEquipment.U_ItemCode);
                            if (equpmentCards.Count == 0)
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_MaintainableItem_ThereAreNoSerialNoAvailableForTheItemWithEquipmentCards", miEquipment.U_ItemCode);
                                SetBubbleEvent(false);
                                break;
                            }

                            var choose = form.ChooseFromLists;
                            var chooseFromList = choose.Item(cfl.ChooseFromListUID);
                            try
                            {
                                // Clearing first drops any filter left on this list by an earlier
                                // lookup. If building the new set throws, the list stays
                                // unfiltered rather than keeping the old filter.
                                chooseFromList.SetConditions(new SAPbouiCOM.Conditions());
                                var conditions = new SAPbouiCOM.Conditions();
                                // Builds an OR chain of equalities. The first condition opens two
                                // brackets and the last closes two. Cards a, b and c give ((insID
                                // = a) OR (insID = b) OR (insID = c)), and a single card gives
                                // ((insID = a)).
                                for (int conditionCounter = 0, conditionsCount = equpmentCards.Count; conditionCounter < conditionsCount; conditionCounter++)
                                {
                                    var condition = conditions.Add();
                                    if (conditionCounter == 0)
                                        condition.BracketOpenNum = 2;
                                    else
                                        condition.BracketOpenNum = 1;
                                    condition.Alias = "insID";
                                    condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                                    condition.CondVal = equpmentCards[conditionCounter];
                                    // Only conditions before the last get a Relationship, so no OR
                                    // trails the final one.
                                    if (conditionCounter == conditionsCount - 1)
                                        condition.BracketCloseNum = 2;
                                    else
                                    {
                                        condition.BracketCloseNum = 1;
                                        condition.Relationship = SAPbouiCOM.BoConditionRelationship.cr_OR;
                                    }
                                }
                                // The bubble flag stays true on this path, so the standard list
                                // opens limited to these cards.
                                chooseFromList.SetConditions(conditions);
                            }
                            finally
                            {
                                Memory.ReleaseComObject(chooseFromList);
                                Memory.ReleaseComObject(choose);
                            }
                            
                        }
                        catch (Exception ex)
                        {
                            // The bubble flag is not changed when an error is registered here.
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                        break;

                    case "CFLResources":
                        try
                        {
                            IMaintainableItem miResource = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                            (miResource as UIUDOBean).LoadFromForm(form);
                            if (string.IsNullOrEmpty(miResource.Code))
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_MaintainableItem_MICodeIsEmpty");
                                SetBubbleEvent(false);
                                break;
                            }
                            // Resources already assigned to this item are collected by its code
                            // and excluded below.
                            List<string> assignedResources = GetAssignedResources(miResource.Code);
                            // When nothing is assigned, the list's conditions are cleared and the
                            // standard lookup opens unfiltered.
                            if (assignedResources.Count == 0)
                            {
                                var emptyChoose = form.ChooseFromLists;
                                var emptyChooseFromList = emptyChoose.Item(cfl.ChooseFromListUID);
                                try { emptyChooseFromList.SetConditions(new SAPbouiCOM.Conditions()); }
                                finally { Memory.ReleaseComObject(emptyChooseFromList); Memory.ReleaseComObject(emptyChoose); }
                                break;
                            }
                            var choose = form.ChooseFromLists;
                            var chooseFromList = choose.Item(cfl.ChooseFromListUID);
                            try
                            {
                                // As in the equipment case, the list is cleared first, so a
                                // failure while building leaves no old exclusion list in place.
                                chooseFromList.SetConditions(new SAPbouiCOM.Conditions());
                                var conditions = new SAPbouiCOM.Conditions();
                                // Builds an AND chain of inequalities. For r1 and r2 it reads
                                // ((U_RscCode <> r1) AND (U_RscCode <> r2)), which hides every
                                // assigned resource and leaves the rest selectable.
                                for (int conditionCounter = 0, conditionsCount = assignedResources.Count; conditionCounter < conditionsCount; conditionCounter++)
                                {
                                    var condition = conditions.Add();
                                    if (conditionCounter == 0)
                                        condition.BracketOpenNum = 2;
                                    else
                                        condition.BracketOpenNum = 1;
                                    condition.Alias = "U_RscCode";
                                    condition.Operation = SAPbouiCOM.BoConditionOperation.co_NOT_EQUAL;
                                    condition.CondVal = assignedResources[conditionCounter];
                                    if (conditionCounter == conditionsCount - 1)
                                        condition.BracketCloseNum = 2;
                                    else
                                    {
                                        condition.BracketCloseNum = 1;
                                        condition.Relationship = SAPbouiCOM.BoConditionRelationship.cr_AND;
                                    }
                                }
                                // The bubble flag stays true, so the standard list opens without
                                // the assigned resources.
                                chooseFromList.SetConditions(conditions);
                            }
                            finally { Memory.ReleaseComObject(chooseFromList); Memory.ReleaseComObject(choose); }
                        }
                        catch (Exception ex)
                        {
                            // The bubble flag is left as it was after an error here.
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                        break;

                    case "CFLEmAspPoints":
                        DataSelectorType = cfl.ChooseFromListUID;
                        DataSelectorRowNo = itemEvent.Row - 1;
                        IMaintainableItem miEmSpecificAP = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        (miEmSpecificAP as UIUDOBean).LoadFromForm(form);
                        // EffectiveMeters is positioned on the clicked line. The query below uses
                        // only the header code.
                        miEmSpecificAP.EffectiveMeters.SetCurrentLine(itemEvent.Row - 1);
                        try
                        {
                            DataSelectorForm.FormUid = FormUID;
                            // For a null code, EscapeSqlLiteral returns null and string.Format
                            // inserts nothing in its place.
                            DataSelectorForm.DataTable = string.Format(MaintainableItemQueries.GetCurrentMIAspectPoints, EscapeSqlLiteral(miEmSpecificAP.Code));
                            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_AspectPoints_DataSelectorTitle");
                            DataSelectorForm.GridCaptions = new[]
                            {
                                Translation.GetTranslatedMessage("DORBEFEN_AspectPoints_DataSelector_CodeColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_AspectPoints_DataSelector_DescriptionColumn")
                            };
                            DataSelectorForm.GridVisibles = new[] { true, true };
                            var dataSelector = FormDispatcher.Dispatch("DataSelector");
                            dataSelector.LoadForm();
                        }
                        finally
                        {
                            SetBubbleEvent(false);
                        }
                        break;

                    case "CFLPointMESIPCodes":
                    case "CFLAspPointsMESIPCodes":
                        DataSelectorType = cfl.ChooseFromListUID;
                        DataSelectorRowNo = itemEvent.Row - 1;
                        IMaintainableItem miMes = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        (miMes as UIUDOBean).LoadFromForm(form);
                        try
                        {
                            // The aspect-points list asks for direction In and the points list for
                            // Out. The direction is reduced to "I" or "O" for the template; for
                            // example, CFLPointMESIPCodes yields "O".
                            Directiontype mesType = DataSelectorType == "CFLAspPointsMESIPCodes" ? Directiontype.In : Directiontype.Out;
                            DataSelectorForm.FormUid = FormUID;
                            // The query is the same for every row and item. Only the direction
                            // letter varies.
                            DataSelectorForm.DataTable = string.Format(MaintainableItemQueries.GetMESIPCodes, mesType == Directiontype.In ? "I" : "O");
                            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_MESInspectionPoint_Title");
                            DataSelectorForm.GridCaptions = new[]
                            {
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_MESInspectionPoint_CodeColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_MESInspectionPoint_DescriptionColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_MESInspectionPoint_ClassColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_MESInspectionPoint_CategoryColumn"),
                            };
                            DataSelectorForm.GridVisibles = new[] { true, true, true, true };
                            var dataSelector = FormDispatcher.Dispatch("DataSelector");
                            dataSelector.LoadForm();
                        }
                        finally
                        {
                            SetBubbleEvent(false);
                        }
                        break;

                    case "CFLPointLinkedMICodes":
                        DataSelectorType = cfl.ChooseFromListUID;
                        DataSelectorRowNo = itemEvent.Row - 1;
                        IMaintainableItem linkMIPointMi = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        (linkMIPointMi as UIUDOBean).LoadFromForm(form);
                        // The linked-item candidates are compared against this code, so an item
                        // without a code is refused.
                        if (string.IsNullOrEmpty(linkMIPointMi.Code))
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_MaintainableItem_MICodeIsEmpty");
                            SetBubbleEvent(false);
                            break;
                        }
                        // The Points line is positioned on the zero-based row, so the linked class
                        // and category below come from the clicked line.
                        linkMIPointMi.Points.SetCurrentLine(itemEvent.Row - 1);
                        try
                        {
                            // Candidates come from GetMaintainableItems, filtered by the line's
                            // linked class and category.
                            var excludeMiList = MaintenanceOrderTools.GetMaintainableItems("", true, linkMIPointMi.Points.U_LinkedMIClassCode, linkMIPointMi.Points.U_LinkedMICategory, "", "");
                            // The item itself is removed so it cannot be picked for its own point.
                            // Remove drops only the first matching entry.
                            if (excludeMiList.Contains(linkMIPointMi.Code))
                                excludeMiList.Remove(linkMIPointMi.Code);
                            // When nothing is left after that removal, the user is told and no
                            // selector opens.
                            if (excludeMiList.Count == 0)
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_MaintainableItem_ThereAreNoMaintainableItems");
                                SetBubbleEvent(false);
                                break;
                            }
                            DataSelectorForm.FormUid = FormUID;
                            // Each code is escaped, and the codes are joined with "', N'". For A
                            // and B'C the argument is A', N'B''C; it holds only the inner
                            // separators, so the outer quotes come from the template.
                            DataSelectorForm.DataTable = string.Format(MaintainableItemQueries.GetLinkedMI, string.Join("', N'", excludeMiList.Select(x => EscapeSqlLiteral(x))));
                            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelectorTitle");
                            DataSelectorForm.GridCaptions = new[]
                            {
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_CodeColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_NameColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_ClassColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_CategoryColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_TypeColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_TypeColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_StatusColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_StatusColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_BranchColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_BranchColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_DepartmentColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_DepartmentColumn")
                            };
                            // Same twelve-caption, eight-visible layout as the parent lookup.
                            DataSelectorForm.GridVisibles = new[] { true, true, true, true, false, true, false, true, false, true, false, true };
                            var dataSelector = FormDispatcher.Dispatch("DataSelector");
                            dataSelector.LoadForm();
                        }
                        finally
                        {
                            SetBubbleEvent(false);
                        }
                        break;

                    case "CFLPointLinkedMICategories":
                        var linkMICategories = form.ChooseFromLists;
                        var linkMICategoriesCfl = linkMICategories.Item(cfl.ChooseFromListUID);
                        IMaintainableItem mic = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        (mic as UIUDOBean).LoadFromForm(form);
                        mic.Points.SetCurrentLine(itemEvent.Row - 1);
                        try
                        {
                            // The category list here depends on the linked class of the clicked
                            // Points line, not the header class.
                            linkMICategoriesCfl.SetConditions(PlantMaintenanceTools.GetCategoryChooseFromListConditions(mic.Points.U_LinkedMIClassCode, "MI"));
                        }
                        finally
                        {
                            Memory.ReleaseComObject(linkMICategoriesCfl);
                            Memory.ReleaseComObject(linkMICategories);
                        }
                        break;

                    case "CFLPointTypes":
                    case "CFLAspPointsPointTypes":
                        DataSelectorType = cfl.ChooseFromListUID;
                        DataSelectorRowNo = itemEvent.Row - 1;
                        IMaintainableItem miPoint = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        (miPoint as UIUDOBean).LoadFromForm(form);

                        // Both UIDs share this logic. Only CFLPointTypes fills currentClass from
                        // the Points line, so for CFLAspPointsPointTypes the class passed to both
                        // queries is the empty string.
                        string currentClass = "", enteredPointTypeCode = "";

                        string gridID;
                        string pointColumnName;

                        if (cfl.ChooseFromListUID == "CFLPointTypes")
                        {
                            miPoint.Points.SetCurrentLine(itemEvent.Row - 1);
                            currentClass = miPoint.Points.U_ClassCode;
                            // Points use matrix DORBEFEN_MIT4 and aspect points use DORBEFEN_MIT6.
                            // Both read the PointType column.
                            gridID = "DORBEFEN_MIT4";
                            pointColumnName = "PointType";
                        }
                        else
                        {
                            gridID = "DORBEFEN_MIT6";
                            pointColumnName = "PointType";
                        }
                        if (!string.IsNullOrEmpty(gridID) && !string.IsNullOrEmpty(pointColumnName))
                        {
                            // Reads the text typed into the clicked cell. Cells.Item takes the
                            // one-based itemEvent.Row directly, unlike the zero-based
                            // SetCurrentLine above.
                            var itemsMIT5 = form.Items;
                            var itemMIT5 = itemsMIT5.Item(gridID);
                            var gridMIT5 = itemMIT5.Specific as SAPbouiCOM.Matrix;
                            var columnsMIT5 = gridMIT5.Columns;
                            var columnMIT5 = columnsMIT5.Item(pointColumnName);
                            var cellsMIT5 = columnMIT5.Cells;
                            var cellMIT5 = cellsMIT5.Item(itemEvent.Row);
                            var editText = cellMIT5.Specific as SAPbouiCOM.EditText;
                            try { enteredPointTypeCode = editText.Value; }
                            finally
                            {
                                // Releases the whole chain, from the cell editor up to the items
                                // collection, in one call with the innermost objects first.
                                Memory.ReleaseComObject(editText, cellMIT5, cellsMIT5, columnMIT5, columnsMIT5, gridMIT5, itemMIT5, itemsMIT5);
                            }
                        }

                        var searchColumnName = "Code";
                        bool initializeSearch = false;

                        // Counts point types matching the typed code for the class.
                        // initializeSearch becomes true whenever the count is not exactly 1. For
                        // example, PT matching three types gives 3 and a pre-filtered selector,
                        // while a single match gives false and the full list.
                        if (!string.IsNullOrEmpty(enteredPointTypeCode))
                        {
                            try
                            {
                                using (var result = QueryManager.CreateRecordset())
                                {
                                    // The typed text has its quotes doubled inline rather than
                                    // through EscapeSqlLiteral. For a non-null string the result
                                    // is the same.
                                    result.DoQuery(string.Format(MaintainableItemQueries.GetCountOfMIPointTypes, EscapeSqlLiteral(currentClass), enteredPointTypeCode.Replace("'", "''")));
                                    // The first field of the first row is cast to int. A failed
                                    // cast or query is swallowed by the empty catch, which leaves
                                    // initializeSearch false.
                                    if (result.RecordCount > 0) { initializeSearch = (int)result.Fields.Item(0).Value != 1; }
                                }
                            }
                            catch (Exception) { }
                        }
                        var pointTypesQuery = string.Format(MaintainableItemQueries.GetMIPointTypes, EscapeSqlLiteral(currentClass));
                        // With search on, a prefix match on T0."Code" is appended as raw text
                        // after the formatted base query. For example, typed P'1 adds AND
                        // T0."Code" LIKE N'P''1%'.
                        var useInternalPointTypeFilter = (initializeSearch && !string.IsNullOrEmpty(enteredPointTypeCode)) ? " AND T0.\"" + searchColumnName + "\" LIKE N'" + enteredPointTypeCode.Replace("'", "''") + "%'" : "";
                        try
                        {
                            DataSelectorForm.FormUid = FormUID;
                            // The selector searches the Code column. It starts with the typed text
                            // as its phrase only when the prefix filter is applied.
                            DataSelectorForm.FindByColumnName = searchColumnName;
                            DataSelectorForm.InitSearchPhrase = initializeSearch ? enteredPointTypeCode : "";
                            DataSelectorForm.DataTable = pointTypesQuery + useInternalPointTypeFilter;
                            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_PiontTypes_Title");
                            DataSelectorForm.GridCaptions = new[]
                            {
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_PiontTypes_PointColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_PiontTypes_PointDescriptionColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_PiontTypes_PointClassColumn")
                            };
                            var dataSelector = FormDispatcher.Dispatch("DataSelector");
                            dataSelector.LoadForm();
                        }
                        finally
                        {
                            // Set in a finally, so the standard point-type list never opens for
                            // these two UIDs.
                            SetBubbleEvent(false);
                        }
                        break;

                    case "CFLPointClasses":
                        var chooseFromListsMIT2 = form.ChooseFromLists;
                        var chooseFromListMIT2 = chooseFromListsMIT2.Item(cfl.ChooseFromListUID);
                        IMaintainableItem docMIT2 = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        (docMIT2 as UIUDOBean).LoadFromForm(form);
                        docMIT2.Points.SetCurrentLine(itemEvent.Row - 1);
                        try
                        {
                            // The class list is narrowed by the point type on the clicked Points
                            // line, using the "PT" tag.
                            chooseFromListMIT2.SetConditions(PlantMaintenanceTools.GetPointTypeClassChooseFromListConditions(docMIT2.Points.U_PointType, "PT"));
                        }
                        finally
                        {
                            Memory.ReleaseComObject(chooseFromListMIT2);
                            Memory.ReleaseComObject(chooseFromListsMIT2);
                        }
                        break;

                    case "CFLInspectionAspects":
                        DataSelectorType = cfl.ChooseFromListUID;
                        DataSelectorRowNo = itemEvent.Row - 1;
                        IMaintainableItem doc = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        (doc as UIUDOBean).LoadFromForm(form);
                        doc.Aspects.SetCurrentLine(itemEvent.Row - 1);
                        // The aspect class of the clicked Aspects line limits which aspects are
                        // offered.
                        var aspectClassCode = doc.Aspects.U_AspectClassCode;
                        try
                        {
                            DataSelectorForm.FormUid = FormUID;
                            // The first placeholder gets "--" only for a blank or whitespace
                            // class, and an empty string otherwise. Because -- opens a SQL line
                            // comment, the template can drop the class filter for a blank class.
                            // The second placeholder carries the escaped class.
                            DataSelectorForm.DataTable = string.Format(MaintainableItemQueries.GetMIAspects, string.IsNullOrWhiteSpace(aspectClassCode) ? "--" : "", EscapeSqlLiteral(aspectClassCode));
                            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_Title");
                            DataSelectorForm.GridCaptions = new[]
                            {
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_AspectColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_AspectDescriptionColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_AspectClassColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_AspectClassDescriptionColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_AspectClassDescriptionColumn")
                            };
                            // Five captions with the fifth hidden; the hidden column repeats the
                            // class-description caption.
                            DataSelectorForm.GridVisibles = new[] { true, true, true, true, false };
                            var dataSelector = FormDispatcher.Dispatch("DataSelector");
                            dataSelector.LoadForm();
                        }
                        finally
                        {
                            SetBubbleEvent(false);
                        }
                        break;

                    case "CFLAspectsMethods":
                        DataSelectorType = cfl.ChooseFromListUID;
                        DataSelectorRowNo = itemEvent.Row - 1;
                        IMaintainableItem docAspect = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        (docAspect as UIUDOBean).LoadFromForm(form);
                        docAspect.Aspects.SetCurrentLine(itemEvent.Row - 1);
                        // Same pattern as the aspects lookup, but for methods, with the method
                        // class taken from the clicked Aspects line.
                        var methodClassCode = docAspect.Aspects.U_MethodClassCode;
                        try
                        {
                            DataSelectorForm.FormUid = FormUID;
                            // The blank-class rule matches the aspects lookup: "--" goes in the
                            // first placeholder when no method class is set.
                            DataSelectorForm.DataTable = string.Format(MaintainableItemQueries.GetMIMethods, string.IsNullOrWhiteSpace(methodClassCode) ? "--" : "", EscapeSqlLiteral(methodClassCode));
                            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Methods_Title");
                            DataSelectorForm.GridCaptions = new[]
                            {
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Methods_MethodColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Methods_MethodDescriptionColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Methods_MethodClassColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Methods_MethodClassDescriptionColumn")
                            };
                            var dataSelector = FormDispatcher.Dispatch("DataSelector");
                            dataSelector.LoadForm();
                        }
                        finally
                        {
                            SetBubbleEvent(false);
                        }
                        break;

                    case "CFLAspPointsMethods":
                        DataSelectorType = cfl.ChooseFromListUID;
                        DataSelectorRowNo = itemEvent.Row - 1;
                        IMaintainableItem docAspectPoint = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        (docAspectPoint as UIUDOBean).LoadFromForm(form);
                        // Reads the AspectPoints line rather than Aspects. The GetMIMethods
                        // template and the captions are shared with the previous case.
                        docAspectPoint.AspectPoints.SetCurrentLine(itemEvent.Row - 1);
                        var mMethodClassCode = docAspectPoint.AspectPoints.U_MethodClassCode;
                        try
                        {
                            DataSelectorForm.FormUid = FormUID;
                            DataSelectorForm.DataTable = string.Format(MaintainableItemQueries.GetMIMethods, string.IsNullOrWhiteSpace(mMethodClassCode) ? "--" : "", EscapeSqlLiteral(mMethodClassCode));
                            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Methods_Title");
                            DataSelectorForm.GridCaptions = new[]
                            {
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Methods_MethodColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Methods_MethodDescriptionColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Methods_MethodClassColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Methods_MethodClassDescriptionColumn")
                            };
                            var dataSelector = FormDispatcher.Dispatch("DataSelector");
                            dataSelector.LoadForm();
                        }
                        finally
                        {
                            SetBubbleEvent(false);
                        }
                        break;

                    // Twelve UIDs share this path. Each maps to one of two matrices and one of six
                    // link columns.
                    case "CFLAspectMinStdMO":
                        case "CFLAspectMaxStdMO":
                        case "CFLAspectMinPMO":
                        case "CFLAspectMaxPMO":
                        case "CFLAspectMinExMO":
                        case "CFLAspectMaxExMO":
                        case "CFLAspectPointsMinStdMO":
                        case "CFLAspectPointsMaxStdMO":
                        case "CFLAspectPointsMinPMO":
                        case "CFLAspectPointsMaxPMO":
                        case "CFLAspectPointsMinExMO":
                        case "CFLAspectPointsMaxExMO":
                        var gridSourceMO = "";
                        var linkColumnNameWithMOTemplatesGrid = "";

                        switch (cfl.ChooseFromListUID)
                        {
                            // The six aspect UIDs use DORBEFEN_MIT5 and the six aspect-point UIDs
                            // use DORBEFEN_MIT6. Min/Max with Std/P/Ex picks AspMinSWO, AspMaxSWO,
                            // AspMinPWO, AspMaxPWO, AspMinExWO or AspMaxExWO.
                            case "CFLAspectMinStdMO":
                                gridSourceMO = "DORBEFEN_MIT5";
                                linkColumnNameWithMOTemplatesGrid = "AspMinSWO";
                                break;

                            case "CFLAspectMaxStdMO":
                                gridSourceMO = "DORBEFEN_MIT5";
                                linkColumnNameWithMOTemplatesGrid = "AspMaxSWO";
                                break;

                            case "CFLAspectMinPMO":
                                gridSourceMO = "DORBEFEN_MIT5";
                                linkColumnNameWithMOTemplatesGrid = "AspMinPWO";
                                break;

                            case "CFLAspectMaxPMO":
                                gridSourceMO = "DORBEFEN_MIT5";
                                linkColumnNameWithMOTemplatesGrid = "AspMaxPWO";
                                break;

                            case "CFLAspectMinExMO":
                                gridSourceMO = "DORBEFEN_MIT5";
                                linkColumnNameWithMOTemplatesGrid = "AspMinExWO";
                                break;

                            case "CFLAspectMaxExMO":
                                gridSourceMO = "DORBEFEN_MIT5";
                                linkColumnNameWithMOTemplatesGrid = "AspMaxExWO";
                                break;

                            case "CFLAspectPointsMinStdMO":
                                gridSourceMO = "DORBEFEN_MIT6";
                                linkColumnNameWithMOTemplatesGrid = "AspMinSWO";
                                break;

                            case "CFLAspectPointsMaxStdMO":
                                gridSourceMO = "DORBEFEN_MIT6";
                                linkColumnNameWithMOTemplatesGrid = "AspMaxSWO";
                                break;

                            case "CFLAspectPointsMinPMO":
                                gridSourceMO = "DORBEFEN_MIT6";
                                linkColumnNameWithMOTemplatesGrid = "AspMinPWO";
                                break;

                            case "CFLAspectPointsMaxPMO":
                                gridSourceMO = "DORBEFEN_MIT6";
                                linkColumnNameWithMOTemplatesGrid = "AspMaxPWO";
                                break;

                            case "CFLAspectPointsMinExMO":
                                gridSourceMO = "DORBEFEN_MIT6";
                                linkColumnNameWithMOTemplatesGrid = "AspMinExWO";
                                break;

                            case "CFLAspectPointsMaxExMO":
                                gridSourceMO = "DORBEFEN_MIT6";
                                linkColumnNameWithMOTemplatesGrid = "AspMaxExWO";
                                break;
                        }

                        // The inner switch covers every UID of this case, so the guard below
                        // always passes. The text in the link column of the clicked row becomes
                        // the starting value.
                        var linkColumnValue = "";
                        if (!string.IsNullOrEmpty(gridSourceMO) && !string.IsNullOrEmpty(linkColumnNameWithMOTemplatesGrid))
                        {
                            var itemsMIT5 = form.Items;
                            var itemMIT5 = itemsMIT5.Item(gridSourceMO);
                            var gridMIT5 = itemMIT5.Specific as SAPbouiCOM.Matrix;
                            var columnsMIT5 = gridMIT5.Columns;
                            var columnMIT5 = columnsMIT5.Item(linkColumnNameWithMOTemplatesGrid);
                            var cellsMIT5 = columnMIT5.Cells;
                            var cellMIT5 = cellsMIT5.Item(itemEvent.Row);
                            var editText = cellMIT5.Specific as SAPbouiCOM.EditText;
                            try { linkColumnValue = editText.Value; }
                            finally
                            {
                                Memory.ReleaseComObject(editText, cellMIT5, cellsMIT5, columnMIT5, columnsMIT5, gridMIT5, itemMIT5, itemsMIT5);
                            }
                        }
                        // OpenMOTemplatesDataSelector receives the list UID, the zero-based row
                        // and that text. This case does not touch DataSelectorType or the bubble
                        // flag before the call.
                        OpenMOTemplatesDataSelector(FormUID, cfl.ChooseFromListUID, itemEvent.Row - 1, linkColumnValue);
                        break;

                    case "CFLAspPointsAspects":
                        IMaintainableItem docPoint = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        (docPoint as UIUDOBean).LoadFromForm(form);

                        // Without a code the case ends with no message and the bubble flag
                        // unchanged.
                        if (string.IsNullOrEmpty(docPoint.Code))
                        {
                            break;
                        }

                        var gridMIT6 = "DORBEFEN_MIT6";
                        var pointColumnNameMIT6 = "Aspect";
                        var editLineFilterValue = "";
                        if (!string.IsNullOrEmpty(gridMIT6) && !string.IsNullOrEmpty(pointColumnNameMIT6))
                        {
                            var itemsMIT5 = form.Items;
                            var itemMIT5 = itemsMIT5.Item(gridMIT6);
                            var gridMIT5 = itemMIT5.Specific as SAPbouiCOM.Matrix;
                            var columnsMIT5 = gridMIT5.Columns;
                            var columnMIT5 = columnsMIT5.Item(pointColumnNameMIT6);
                            var cellsMIT5 = columnMIT5.Cells;
                            var cellMIT5 = cellsMIT5.Item(itemEvent.Row);
                            var editText = cellMIT5.Specific as SAPbouiCOM.EditText;
                            try { editLineFilterValue = editText.Value; }
                            finally
                            {
                                Memory.ReleaseComObject(editText, cellMIT5, cellsMIT5, columnMIT5, columnsMIT5, gridMIT5, itemMIT5, itemsMIT5);
                            }
                        }

                        // The Aspect text typed in the clicked DORBEFEN_MIT6 row is passed with
                        // the loaded document and the zero-based row to OpenAspectsDataSelector.
                        OpenAspectsDataSelector(form, docPoint, cfl.ChooseFromListUID, itemEvent.Row - 1, editLineFilterValue);
                        break;

                    case "CFLAspPointsPoints":
                        DataSelectorType = cfl.ChooseFromListUID;
                        DataSelectorRowNo = itemEvent.Row - 1;
                        IMaintainableItem docPointsPoint = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        (docPointsPoint as UIUDOBean).LoadFromForm(form);
                        // As in the aspects lookup, a missing code ends the case with no message
                        // and the bubble flag unchanged.
                        if (string.IsNullOrEmpty(docPointsPoint.Code))
                        {
                            break;
                        }
                        var gridMIT8 = "DORBEFEN_MIT6";
                        var pointColumnNameMIT8 = "PointId";
                        var currentColumnValue = "";
                        // Reads the PointId typed into the clicked DORBEFEN_MIT6 row; it becomes a
                        // prefix filter for the candidate points.
                        if (!string.IsNullOrEmpty(gridMIT8) && !string.IsNullOrEmpty(pointColumnNameMIT8))
                        {
                            var itemsMIT8 = form.Items;
                            var itemMIT8 = itemsMIT8.Item(gridMIT8);
                            var gridMIT8m = itemMIT8.Specific as SAPbouiCOM.Matrix;
                            var columnsMIT8 = gridMIT8m.Columns;
                            var columnMIT8 = columnsMIT8.Item(pointColumnNameMIT8);
                            var cellsMIT8 = columnMIT8.Cells;
                            var cellMIT8 = cellsMIT8.Item(itemEvent.Row);
                            var editText = cellMIT8.Specific as SAPbouiCOM.EditText;
                            try { currentColumnValue = editText.Value; }
                            finally { Memory.ReleaseComObject(editText, cellMIT8, cellsMIT8, columnMIT8, columnsMIT8, gridMIT8m, itemMIT8, itemsMIT8); }
                        }
                        docPointsPoint.AspectPoints.SetCurrentLine(itemEvent.Row - 1);
                        var currentAspect = docPointsPoint.AspectPoints.U_Aspect;
                        var currentPointId = docPointsPoint.AspectPoints.U_PointId;
                        // Collects point IDs already paired with the same aspect on other filled
                        // lines, so each aspect/point pair is offered once. Lines whose point
                        // equals the current line's point are left out, which keeps the current
                        // choice selectable. The query is deferred and runs again on each Contains
                        // call below.
                        var declaredAspectPoints = docPointsPoint.AspectPoints.Where(x => x.IsRowFilled() && x.U_Aspect == currentAspect && x.U_PointId != currentPointId).Select(x => x.U_PointId);
                        var pointsCount = docPointsPoint.Points.Count(x => x.IsRowFilled() && x.U_PointId.Equals(currentColumnValue));
                        // A typed text that exactly matches one filled point counts as a finished
                        // value and is cleared, so every point is offered. With points P1 and P10,
                        // typed P1 matches once and is cleared; typed P matches none and stays as
                        // the prefix.
                        if (pointsCount == 1)
                            currentColumnValue = "";

                        var dataTable = form.DataSources.DataTables.Item("tempDataTable");
                        var dataRows = dataTable.Rows;
                        var dataColumns = dataTable.Columns;
                        // Running the query with an empty argument gives tempDataTable its
                        // columns. The rows are cleared right after, so only the column layout is
                        // kept.
                        dataTable.ExecuteQuery(string.Format(MaintainableItemQueries.GetMIPoints, ""));
                        dataRows.Clear();

                        // Candidates come from the form's own Points lines, not the database. With
                        // P1, P2 and P10, aspect A holding P2 on another line, and an empty
                        // filter, the rows are P1 and P10.
                        foreach (var point in docPointsPoint.Points.Where(x => x.IsRowFilled() && x.U_PointId.StartsWith(currentColumnValue)))
                        {
                            if (!declaredAspectPoints.Contains(point.U_PointId))
                            {
                                // Add(1) appends one row, and its index is Count - 1.
                                dataRows.Add(1);
                                var rowIndex = dataRows.Count - 1;

                                FieldDictionary childBeanFldCollection = (point as ChildBeans).FieldDictionary;
                                foreach (SAPbouiCOM.DataColumn dataColumn in dataColumns)
                                {
                                    // Each result column is looked up by name in the line's
                                    // FieldDictionary, so the GetMIPoints column names are
                                    // expected to match the line's field names.
                                    dataTable.SetValue(dataColumn.Name, rowIndex, childBeanFldCollection[dataColumn.Name].Value);
                                }
                            }
                        }

                        try
                        {
                            DataSelectorForm.FormUid = FormUID;
                            DataSelectorForm.FindByColumnName = "U_PointId";
                            // The search runs on U_PointId and starts from the typed prefix, which
                            // is empty when it was cleared above.
                            DataSelectorForm.InitSearchPhrase = currentColumnValue;
                            // Here the selector gets the filled table object instead of query
                            // text.
                            DataSelectorForm.DataTable = dataTable;
                            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Points_Title");
                            DataSelectorForm.GridCaptions = new[]
                            {
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Points_PointColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Points_PointDescriptionColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Points_PointTypeColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Points_PointTypeDescriptionColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Points_PointTypeDescriptionColumn")
                            };
                            // Five captions with the fifth hidden; the hidden column repeats the
                            // point-type description caption.
                            DataSelectorForm.GridVisibles = new[] { true, true, true, true, false };
                            var dataSelector = FormDispatcher.Dispatch("DataSelector");
                            dataSelector.LoadForm();
                        }
                        finally
                        {
                            SetBubbleEvent(false);
                        }
                        break;

                    case "CFLCondAspects":
                        DataSelectorType = cfl.ChooseFromListUID;
                        DataSelectorRowNo = itemEvent.Row - 1;
                        IMaintainableItem docCondition = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        (docCondition as UIUDOBean).LoadFromForm(form);

                        // Same flow as CFLAspPointsAspects, but over the DORBEFEN_MIT7 matrix, and
                        // the list UID and zero-based row are stored first.
                        if (string.IsNullOrEmpty(docCondition.Code))
                        {
                            break;
                        }

                        var gridMIT7 = "DORBEFEN_MIT7";
                        var pointColumnNameMIT7 = "Aspect";
                        var conditionLineFilterValue = "";
                        if (!string.IsNullOrEmpty(gridMIT7) && !string.IsNullOrEmpty(pointColumnNameMIT7))
                        {
                            var itemsMIT7 = form.Items;
                            var itemMIT7 = itemsMIT7.Item(gridMIT7);
                            var gridMIT7m = itemMIT7.Specific as SAPbouiCOM.Matrix;
                            var columnsMIT7 = gridMIT7m.Columns;
                            var columnMIT7 = columnsMIT7.Item(pointColumnNameMIT7);
                            var cellsMIT7 = columnMIT7.Cells;
                            var cellMIT7 = cellsMIT7.Item(itemEvent.Row);
                            var editText = cellMIT7.Specific as SAPbouiCOM.EditText;
                            try { conditionLineFilterValue = editText.Value; }
                            finally { Memory.ReleaseComObject(editText, cellMIT7, cellsMIT7, columnMIT7, columnsMIT7, gridMIT7m, itemMIT7, itemsMIT7); }
                        }

                        // The typed Aspect text of the clicked DORBEFEN_MIT7 row is passed with
                        // the document to OpenAspectsDataSelector.
                        OpenAspectsDataSelector(form, docCondition, cfl.ChooseFromListUID, itemEvent.Row - 1, conditionLineFilterValue);
                        break;

                    case "CFLCondConditions":
                        DataSelectorType = cfl.ChooseFromListUID;
                        DataSelectorRowNo = itemEvent.Row - 1;
                        IMaintainableItem condDoc = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        (condDoc as UIUDOBean).LoadFromForm(form);
                        condDoc.Conditions.SetCurrentLine(itemEvent.Row - 1);
                        // The condition class of the clicked Conditions line limits the list.
                        var conditionClassCode = condDoc.Conditions.U_ConditionClass;
                        try
                        {
                            DataSelectorForm.FormUid = FormUID;
                            // A blank class sends "--" in the first placeholder, as in the aspects
                            // lookup.
                            DataSelectorForm.DataTable = string.Format(MaintainableItemQueries.GetMIConditions, string.IsNullOrWhiteSpace(conditionClassCode) ? "--" : "", EscapeSqlLiteral(conditionClassCode));
                            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Conditions_Title");
                            DataSelectorForm.GridCaptions = new[]
                            {
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Conditions_ConditionColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Conditions_ConditionDescriptionColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Conditions_ConditionClassColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Conditions_ConditionClassDescriptionColumn")
                            };
                            var dataSelector = FormDispatcher.Dispatch("DataSelector");
                            dataSelector.LoadForm();
                        }
                        finally
                        {
                            SetBubbleEvent(false);
                        }
                        break;
                    case "CFLEMTypes":
                        var chooseFromListsMIPT = form.ChooseFromLists;
                        var chooseFromListMIPT = chooseFromListsMIPT.Item(cfl.ChooseFromListUID);
                        IMaintainableItem mi_PT = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                        (mi_PT as UIUDOBean).LoadFromForm(form);
                        try
                        {
                            // PlantMaintenanceTools derives the EM type conditions from the whole
                            // document loaded from the form. The standard list then opens with
                            // them because the bubble flag is left unchanged.
                            chooseFromListMIPT.SetConditions(PlantMaintenanceTools.GetEmTypeConditions(mi_PT));
                        }
                        finally
                        {
                            Memory.ReleaseComObject(chooseFromListMIPT);
                            Memory.ReleaseComObject(chooseFromListsMIPT);
                        }
                        
                        break;
                }
            }
            finally
            {
                // Runs after every case, including breaks and exceptions, and releases the event's
                // list wrapper and the form.
                Memory.ReleaseComObject(cfl);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal; for example, A'B
        /// becomes A''B. Other characters pass unchanged. Null stays null, and string.Format writes
        /// it as empty.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
