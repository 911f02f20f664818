/*
 * Responds to choose-from-list events on the maintainable item form before the list opens,
 * switching on the list's UID. Some cases narrow the standard list by building SAP Business One
 * Conditions and setting them on it. Most others fill the shared DataSelectorForm settings (SQL
 * text, title, captions and column visibility), load the "DataSelector" form, and pass false to
 * SetBubbleEvent. Nearly every case first loads a fresh IMaintainableItem from the form and, for
 * grid rows, moves the relevant row collection to itemEvent.Row minus 1 before reading values.
 * Form text placed into SQL goes through EscapeSqlText or a QueryManager parameter. The form and
 * event objects are released in one outer finally on every path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using DF = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass;
using ML = CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem.MaintainableItemQueries;
using PMT = CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.PlantMaintenanceTools;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    internal partial class MaintainableItemEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs in the before phase of a choose-from-list event. FormUID is passed on unchanged as
        /// DataSelectorForm.FormUid. itemEvent supplies the form, the CFL event and, for matrix
        /// lists, the Row value; Row minus 1 becomes the line index given to SetCurrentLine and
        /// stored as DataSelectorRowNo. Only the equipment card case catches exceptions itself. An
        /// exception from any other case leaves this method after the outer finally has released
        /// cfl and form.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // form and cfl are fetched once here and handed to Memory.ReleaseComObject only by the
            // outer finally at the end. No case releases them itself, so every case can use them
            // up to its last line.
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent cfl = itemEvent.CFL_Event;
            try
            {
                // The UID alone selects the handling. A UID that matches no case changes nothing:
                // no conditions are set, SetBubbleEvent is not called, and only the outer finally
                // runs.
                switch (cfl.ChooseFromListUID)
                {
                    case "CFLCategories":
                        {
                            // The ChooseFromLists collection and the list item taken from it are
                            // separate COM objects. Both go to Memory.ReleaseComObject in the
                            // inner finally, the item first and then the collection. Every
                            // conditions-based case below follows the same order.
                            var formLists = form.ChooseFromLists;
                            var formItemList = formLists.Item(cfl.ChooseFromListUID);
                            // A new document object is filled from the form by LoadFromForm. The
                            // class read next comes from that loaded state, not from a database
                            // read made in this method.
                            var mi = DF.CreateDocument("", ObjectTypes.MaintainableItem) as API.Documents.PlantMaintenance.MaintainableItem.IMaintainableItem;
                            mi.LoadFromForm(form);
                            try
                            {
                                // PMT builds the conditions from the item's class and the literal
                                // "MI", and SetConditions applies them to this list. The
                                // categories offered therefore follow whatever class the document
                                // holds when the list opens.
                                formItemList.SetConditions(PMT.GetCategoryChooseFromListConditions(mi.U_MIClass, "MI"));
                            }
                            finally
                            {
                                Memory.ReleaseComObject(formItemList);
                                Memory.ReleaseComObject(formLists);
                            }
                        }
                        break;
                    // Both fixed-asset lists get the same conditions from PMT. No document is
                    // loaded, so the filter does not depend on any value on the form.
                    case "CFLFixedAssets":
                    case "CFL_DetFixedAssetNo":
                        {
                            var formLists = form.ChooseFromLists;
                            var formItemList = formLists.Item(cfl.ChooseFromListUID);
                            try
                            {
                                formItemList.SetConditions(PMT.GetFixedAssetsChooseFromListConditions());
                            }
                            finally
                            {
                                Memory.ReleaseComObject(formItemList);
                                Memory.ReleaseComObject(formLists);
                            }
                        }
                        break;
                    case "CFLParentMICodes":
                        {
                            // This case opens the custom DataSelector instead of narrowing the
                            // list. DataSelectorType records which list triggered it. Unlike the
                            // row-based cases, this case does not assign DataSelectorRowNo.
                            DataSelectorType = cfl.ChooseFromListUID;
                            var mi = DF.CreateDocument("", ObjectTypes.MaintainableItem) as API.Documents.PlantMaintenance.MaintainableItem.IMaintainableItem;
                            mi.LoadFromForm(form);
                            try
                            {
                                DataSelectorForm.FormUid = FormUID;
                                // The item's own code, with quotes doubled, is the only argument
                                // of the ML.GetMIParents format string. For a code O'Neil the
                                // inserted text is O''Neil. A document with no code gives an empty
                                // string here, not null, because EscapeSqlText maps null to empty.
                                DataSelectorForm.DataTable = string.Format(ML.GetMIParents, EscapeSqlText(mi.Code));
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelectorTitle");
                                // The twelve captions pair by position with the twelve flags in
                                // GridVisibles. Type, Status, Branch and Department each appear
                                // twice. The flags hide the first copy of each pair and show the
                                // second, so eight columns are visible: Code, Name, Class,
                                // Category and one each of the four pairs.
                                DataSelectorForm.GridCaptions = new[] { Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_CodeColumn"),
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
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_DepartmentColumn") };
                                DataSelectorForm.GridVisibles = new[] { true, true, true, true, false, true, false, true, false, true, false, true };

                                // Dispatch is asked for the form registered as "DataSelector", and
                                // LoadForm opens it. Every DataSelectorForm setting above is
                                // assigned before this call, so the selector opens only after its
                                // query, title, captions and flags have been set.
                                var dispatcher = FormDispatcher.Dispatch("DataSelector");
                                dispatcher.LoadForm();
                            }
                            finally
                            {
                                // This call sits in finally, so false is passed to SetBubbleEvent
                                // even when building the query or loading the selector throws. Any
                                // such exception then continues to the outer finally and out of
                                // the method.
                                SetBubbleEvent(false);
                            }
                        }
                        break;
                    case "CFLEquipmentCards":
                        {
                            // Unlike the other cases, this whole case is wrapped in try/catch. Any
                            // exception inside it is registered through ExceptionHandler and the
                            // method returns normally, after the outer finally has released cfl
                            // and form.
                            try
                            {
                                var mi = DF.CreateDocument("", ObjectTypes.MaintainableItem) as API.Documents.PlantMaintenance.MaintainableItem.IMaintainableItem;
                                mi.LoadFromForm(form);
                                // A null or empty item code stops the case. A status-bar message
                                // is shown, false is passed to SetBubbleEvent, and the return
                                // leaves before any list COM object is fetched, so the inner
                                // finally has nothing to release.
                                if (string.IsNullOrEmpty(mi.U_ItemCode))
                                {
                                    StatusBarTools.DisplayMessage("DORBEFEN_MaintainableItem_ItemCodeIsEmpty");
                                    SetBubbleEvent(false);
                                    return;
                                }

                                // GetEquipmentCards belongs to this partial class and is called
                                // with the item code. Its result is read only through Count and an
                                // int indexer, both in the check and in the loop below.
                                var serialNumbers = GetEquipmentCards(mi.U_ItemCode);

                                // With no serial numbers, no condition could be built. The message
                                // receives the item code through its object array, and the list is
                                // stopped the same way as for a missing item code.
                                if (serialNumbers.Count == 0)
                                {
                                    StatusBarTools.DisplayMessage("DORBEFEN_MaintainableItem_ThereAreNoSerialNoAvailableForTheItemWithEquipmentCards", new object[] { mi.U_ItemCode });
                                    SetBubbleEvent(false);
                                    return;
                                }
                                var formLists = form.ChooseFromLists;
                                var formItemList = formLists.Item(cfl.ChooseFromListUID);
                                try
                                {
                                    // An empty Conditions object is applied first. If creating or
                                    // filling the second object throws, the list keeps these empty
                                    // conditions rather than ones set on an earlier opening, and
                                    // the catch below registers the error.
                                    formItemList.SetConditions((Conditions)CylaLia.Core.Connection.ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_Conditions));
                                    // A second, separate Conditions object is created from the
                                    // same application object. The loop fills it, and it is
                                    // applied to the list only at the end of the try.
                                    var conditions = (Conditions)CylaLia.Core.Connection.ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_Conditions);

                                    // Builds one condition per serial number, all joined by OR
                                    // inside one outer pair of brackets. For three serials A, B
                                    // and C the brackets come out as ((insID = A) OR (insID = B)
                                    // OR (insID = C)): the first condition opens 2 and closes 1,
                                    // the middle one opens 1 and closes 1, and the last opens 1
                                    // and closes 2, so 4 opens match 4 closes. With a single
                                    // serial that condition opens 2 and closes 2, giving ((insID =
                                    // A)).
                                    var counter = serialNumbers.Count;
                                    for (int condCounter = 0; condCounter < counter; condCounter++)
                                    {
                                        var condition = conditions.Add();
                                        if (condCounter == 0)
                                        {
                                            condition.BracketOpenNum = 2;
                                        }
                                        else
                                        {
                                            condition.BracketOpenNum = 1;
                                        }
                                        condition.Alias = "insID";
                                        condition.Operation = BoConditionOperation.co_EQUAL;
                                        // Each serial is compared with co_EQUAL against the field
                                        // aliased insID, one serial per condition, in the order
                                        // the serials came back.
                                        condition.CondVal = serialNumbers[condCounter];
                                        if (condCounter == counter - 1)
                                        {
                                            condition.BracketCloseNum = 2;
                                        }
                                        else
                                        {
                                            condition.BracketCloseNum = 1;
                                            // Relationship links a condition to the one after it,
                                            // so only conditions that have a successor set OR. The
                                            // last condition is left without a Relationship
                                            // assignment.
                                            condition.Relationship = BoConditionRelationship.cr_OR;
                                        }
                                    }
                                    // Only this second SetConditions call puts the OR chain on the
                                    // list. Until it runs, the list holds the empty conditions
                                    // from the first call.
                                    formItemList.SetConditions(conditions);
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(formItemList);
                                    Memory.ReleaseComObject(formLists);
                                }
                            }
                            catch (Exception ex)
                            {
                                // RegisterError receives the message, true, and the exception
                                // itself. The method then returns instead of rethrowing, and
                                // SetBubbleEvent is not called on this path.
                                ExceptionHandler.RegisterError(ex.Message, true, ex);
                                return;
                            }
                        }
                        break;
                    case "CFLPhysicalMICodes":
                        {
                            // DataSelectorType and DataSelectorRowNo are stored on the handler
                            // before the selector opens. The row number is itemEvent.Row minus 1,
                            // the same index given to SetCurrentLine below, so for Row 3 both hold
                            // 2.
                            DataSelectorType = cfl.ChooseFromListUID;
                            DataSelectorRowNo = itemEvent.Row - 1;
                            var mi = DF.CreateDocument("", ObjectTypes.MaintainableItem) as API.Documents.PlantMaintenance.MaintainableItem.IMaintainableItem;
                            mi.LoadFromForm(form);
                            // The effective meter rows are moved to the clicked line, so U_EMType
                            // is read from that row. GetEffectiveMeterUnitType, from this partial
                            // class, turns that type into the meter unit used as the query
                            // parameter.
                            mi.EffectiveMeters.SetCurrentLine(itemEvent.Row - 1);
                            var meterUnit = GetEffectiveMeterUnitType(mi.EffectiveMeters.U_EMType);
                            // A type whose unit comes back null or empty ends the case before the
                            // try. The message names the type, and false is passed to
                            // SetBubbleEvent directly because the finally below is never reached.
                            // DataSelectorType and DataSelectorRowNo stay set to this list and
                            // row.
                            if (string.IsNullOrEmpty(meterUnit))
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_MainItem_TheEmTypeForWhichPhysicalMiCodeIsSelectingDoesNotHaveMeterUnitDefinedError", new object[] { mi.EffectiveMeters.U_EMType });
                                SetBubbleEvent(false);
                                return;
                            }

                            try
                            {
                                DataSelectorForm.FormUid = FormUID;
                                // This case does not use string.Format. A QueryManager gets
                                // ML.GetPhysicalMICodes as command text and the unit as the named
                                // parameter "Meter". GetPreparedSQL then returns the SQL string
                                // that is stored as DataTable.
                                var physicalMeters = new CylaLia.Core.DI.Database.QueryManager { CommandText = ML.GetPhysicalMICodes };
                                physicalMeters.AddParameter("Meter", meterUnit);
                                DataSelectorForm.DataTable = physicalMeters.GetPreparedSQL();
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelectorTitle");
                                // The ten captions match the ten flags. Type and Status each
                                // appear twice with the first copy hidden, leaving eight visible
                                // columns: Code, Name, Type, Status, Resource Code, Item Code,
                                // Equipment Card and Fixed Asset No.
                                DataSelectorForm.GridCaptions = new[] { Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_CodeColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_NameColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_TypeColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_TypeColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_StatusColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_StatusColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_ResourceCodeColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_ItemCodeColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_EquipmentCardColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_FixedAssetNoColumn")
                                };
                                DataSelectorForm.GridVisibles = new[] { true, true, false, true, false, true, true, true, true, true };

                                var dispatcher = FormDispatcher.Dispatch("DataSelector");
                                dispatcher.LoadForm();
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                        }
                        break;
                    case "CFLEmAspPoints":
                        {
                            DataSelectorType = cfl.ChooseFromListUID;
                            DataSelectorRowNo = itemEvent.Row - 1;
                            var mi = DF.CreateDocument("", ObjectTypes.MaintainableItem) as API.Documents.PlantMaintenance.MaintainableItem.IMaintainableItem;
                            mi.LoadFromForm(form);
                            mi.EffectiveMeters.SetCurrentLine(itemEvent.Row - 1);

                            try
                            {
                                DataSelectorForm.FormUid = FormUID;
                                // The aspect points offered come from ML.GetCurrentMIAspectPoints,
                                // with the escaped item code as its only argument. Two captions
                                // and two visible flags make a two-column grid.
                                DataSelectorForm.DataTable = string.Format(ML.GetCurrentMIAspectPoints, EscapeSqlText(mi.Code));
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_AspectPoints_DataSelectorTitle");
                                DataSelectorForm.GridCaptions = new[] { Translation.GetTranslatedMessage("DORBEFEN_AspectPoints_DataSelector_CodeColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_AspectPoints_DataSelector_DescriptionColumn") };
                                DataSelectorForm.GridVisibles = new[] { true, true, };

                                var dispatcher = FormDispatcher.Dispatch("DataSelector");
                                dispatcher.LoadForm();
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                        }
                        break;
                    case "CFLPointMESIPCodes":
                    case "CFLAspPointsMESIPCodes":
                        {
                            DataSelectorType = cfl.ChooseFromListUID;
                            DataSelectorRowNo = itemEvent.Row - 1;
                            var mi = DF.CreateDocument("", ObjectTypes.MaintainableItem) as API.Documents.PlantMaintenance.MaintainableItem.IMaintainableItem;
                            mi.LoadFromForm(form);

                            try
                            {
                                // Which list fired decides the direction. CFLAspPointsMESIPCodes
                                // gives Input and CFLPointMESIPCodes gives Output.
                                // DataSelectorType was just set from the UID, so comparing it here
                                // is the same as comparing the UID.
                                var directionType = DataSelectorType == "CFLAspPointsMESIPCodes" ? Directiontype.Input : Directiontype.Output;
                                DataSelectorForm.FormUid = FormUID;

                                DataSelectorForm.DataTable = string.Format(ML.GetMESIPCodes, directionType == Directiontype.Input ? "I" : "O");
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_MESInspectionPoint_Title");
                                DataSelectorForm.GridCaptions = new[] { Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_MESInspectionPoint_CodeColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_MESInspectionPoint_DescriptionColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_MESInspectionPoint_ClassColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_MESInspectionPoint_CategoryColumn")};
                                DataSelectorForm.GridVisibles = new[] { true, true, true, true };

                                var dispatcher = FormDispatcher.Dispatch("DataSelector");
                                dispatcher.LoadForm();
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                        }
                        break;
                    case "CFLPointLinkedMICodes":
                        {
                            // The literal stored here is the same text as the case label, so
                            // DataSelectorType ends up the same as in the cases that copy
                            // cfl.ChooseFromListUID.
                            DataSelectorType = "CFLPointLinkedMICodes";
                            DataSelectorRowNo = itemEvent.Row - 1;
                            var mi = DF.CreateDocument("", ObjectTypes.MaintainableItem) as API.Documents.PlantMaintenance.MaintainableItem.IMaintainableItem;
                            mi.LoadFromForm(form);
                            // The Points collection is moved to the clicked row, so the linked
                            // class and category passed below come from that row.
                            mi.Points.SetCurrentLine(itemEvent.Row - 1);
                            try
                            {
                                // MaintenanceOrderTools.GetMaintainableItems receives the row's
                                // linked class and linked category as named arguments. The result
                                // is used as a collection of item codes.
                                var selectedMIs = MaintenanceOrderTools.GetMaintainableItems(classCodes: mi.Points.U_LinkedMIClassCode, categoryCodes: mi.Points.U_LinkedMICategory);
                                // The item being edited is removed from the candidates, so it is
                                // not offered as linked to itself. When it was the only match, the
                                // count check below sees an empty collection and stops with a
                                // message.
                                if (selectedMIs.Contains(mi.Code)) selectedMIs.Remove(mi.Code);
                                if (selectedMIs.Count == 0)
                                {
                                    StatusBarTools.DisplayMessage("DORBEFEN_MaintainableItem_ThereAreNoMaintainableItems");
                                    SetBubbleEvent(false);
                                    return;
                                }
                                DataSelectorForm.FormUid = FormUID;
                                // Each code has its quotes doubled, with null turned into empty,
                                // and the codes are joined with ', N' between them. For codes A,
                                // B'C and D the argument is A', N'B''C', N'D. That forms a full
                                // list only if the ML.GetLinkedMI template supplies the opening N'
                                // and the closing quote around it.
                                DataSelectorForm.DataTable = string.Format(ML.GetLinkedMI, string.Join("', N'", selectedMIs.Select(code => (code ?? "").Replace("'", "''"))));
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelectorTitle");
                                // These are the same twelve captions and twelve flags as in the
                                // parent selector case, giving the same eight visible columns.
                                DataSelectorForm.GridCaptions = new[] { Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_CodeColumn"),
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
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_DepartmentColumn") };
                                DataSelectorForm.GridVisibles = new[] { true, true, true, true, false, true, false, true, false, true, false, true };

                                var dispatcher = FormDispatcher.Dispatch("DataSelector");
                                dispatcher.LoadForm();
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                        }
                        break;
                    case "CFLPointLinkedMICategories":
                        {
                            var formLists = form.ChooseFromLists;
                            var formItemList = formLists.Item(cfl.ChooseFromListUID);
                            var mi = DF.CreateDocument("", ObjectTypes.MaintainableItem) as API.Documents.PlantMaintenance.MaintainableItem.IMaintainableItem;
                            mi.LoadFromForm(form);
                            // This is the row-based form of the category filter. The class comes
                            // from the clicked point row's linked class instead of the item's own
                            // class, with the same "MI" argument.
                            mi.Points.SetCurrentLine(itemEvent.Row - 1);
                            try
                            {
                                formItemList.SetConditions(PMT.GetCategoryChooseFromListConditions(mi.Points.U_LinkedMIClassCode, "MI"));
                            }
                            finally
                            {
                                Memory.ReleaseComObject(formItemList);
                                Memory.ReleaseComObject(formLists);
                            }
                        }
                        break;
                    case "CFLPointTypes":
                    case "CFLAspPointsPointTypes":
                        {
                            DataSelectorType = cfl.ChooseFromListUID;
                            DataSelectorRowNo = itemEvent.Row - 1;
                            var mi = DF.CreateDocument("", ObjectTypes.MaintainableItem) as API.Documents.PlantMaintenance.MaintainableItem.IMaintainableItem;
                            mi.LoadFromForm(form);
                            // For CFLAspPointsPointTypes no row is read. pointClassCode stays
                            // empty, and the query is formatted as if no class had been set.
                            var pointClassCode = "";
                            if (cfl.ChooseFromListUID == "CFLPointTypes")
                            {
                                mi.Points.SetCurrentLine(itemEvent.Row - 1);
                                pointClassCode = mi.Points.U_ClassCode;
                            }

                            try
                            {
                                DataSelectorForm.FormUid = FormUID;
                                // The first argument is "--", which starts a line comment in SQL,
                                // when the class code is blank or whitespace, and an empty string
                                // otherwise. The second argument is the escaped class code.
                                // Whatever the ML.GetMIPointTypes template places after the first
                                // placeholder on that line is therefore commented out when no
                                // class is set.
                                DataSelectorForm.DataTable = string.Format(ML.GetMIPointTypes, string.IsNullOrWhiteSpace(pointClassCode) ? "--" : "", EscapeSqlText(pointClassCode));
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_PiontTypes_Title");
                                // This case sets three captions and assigns no GridVisibles.
                                DataSelectorForm.GridCaptions = new[] { Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_PiontTypes_PointColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_PiontTypes_PointDescriptionColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_PiontTypes_PointClassColumn") };

                                var dispatcher = FormDispatcher.Dispatch("DataSelector");
                                dispatcher.LoadForm();
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                        }
                        break;
                    case "CFLPointClasses":
                        {
                            var formLists = form.ChooseFromLists;
                            var formItemList = formLists.Item(cfl.ChooseFromListUID);
                            var mi = DF.CreateDocument("", ObjectTypes.MaintainableItem) as API.Documents.PlantMaintenance.MaintainableItem.IMaintainableItem;
                            mi.LoadFromForm(form);
                            // The point classes offered are filtered by PMT from the clicked row's
                            // point type, with the literal "PT" as the second argument.
                            mi.Points.SetCurrentLine(itemEvent.Row - 1);
                            try
                            {
                                formItemList.SetConditions(PMT.GetPointTypeClassChooseFromListConditions(mi.Points.U_PointType, "PT"));
                            }
                            finally
                            {
                                Memory.ReleaseComObject(formItemList);
                                Memory.ReleaseComObject(formLists);
                            }
                        }
                        break;
                    case "CFLInspectionAspects":
                        {
                            DataSelectorType = cfl.ChooseFromListUID;
                            DataSelectorRowNo = itemEvent.Row - 1;
                            var mi = DF.CreateDocument("", ObjectTypes.MaintainableItem) as API.Documents.PlantMaintenance.MaintainableItem.IMaintainableItem;
                            mi.LoadFromForm(form);
                            mi.Aspects.SetCurrentLine(itemEvent.Row - 1);

                            // The aspect row's class code drives the same "--" switch used for
                            // point types. A blank class gives "--" as the first argument. A set
                            // class gives an empty first argument and the escaped code as the
                            // second.
                            var aspectClassCode = mi.Aspects.U_AspectClassCode;

                            try
                            {
                                DataSelectorForm.FormUid = FormUID;
                                DataSelectorForm.DataTable = string.Format(ML.GetMIAspects, string.IsNullOrWhiteSpace(aspectClassCode) ? "--" : "", EscapeSqlText(aspectClassCode));
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_Title");
                                // The class description appears twice among the five captions. The
                                // fifth flag hides the second copy, so four columns are visible.
                                DataSelectorForm.GridCaptions = new[] { Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_AspectColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_AspectDescriptionColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_AspectClassColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_AspectClassDescriptionColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_AspectClassDescriptionColumn")};
                                DataSelectorForm.GridVisibles = new[] { true, true, true, true, false };

                                var dispatcher = FormDispatcher.Dispatch("DataSelector");
                                dispatcher.LoadForm();
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                        }
                        break;
                    case "CFLAspectsMethods":
                        {
                            DataSelectorType = cfl.ChooseFromListUID;
                            DataSelectorRowNo = itemEvent.Row - 1;
                            var mi = DF.CreateDocument("", ObjectTypes.MaintainableItem) as API.Documents.PlantMaintenance.MaintainableItem.IMaintainableItem;
                            mi.LoadFromForm(form);
                            mi.Aspects.SetCurrentLine(itemEvent.Row - 1);

                            // The method class is read from the clicked aspect row. The
                            // CFLAspPointsMethods case below runs the same ML.GetMIMethods query
                            // with the same captions, reading from the aspect point rows instead.
                            var methodClassCode = mi.Aspects.U_MethodClassCode;

                            try
                            {
                                DataSelectorForm.FormUid = FormUID;
                                // A blank method class gives "--" as the first argument, as with
                                // point types and aspects. Four captions are set and no
                                // GridVisibles is assigned.
                                DataSelectorForm.DataTable = string.Format(ML.GetMIMethods, string.IsNullOrWhiteSpace(methodClassCode) ? "--" : "", EscapeSqlText(methodClassCode));
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Methods_Title");
                                DataSelectorForm.GridCaptions = new[] { Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Methods_MethodColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Methods_MethodDescriptionColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Methods_MethodClassColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Methods_MethodClassDescriptionColumn")};

                                var dispatcher = FormDispatcher.Dispatch("DataSelector");
                                dispatcher.LoadForm();
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                        }
                        break;
                    case "CFLAspPointsMethods":
                        {
                            DataSelectorType = cfl.ChooseFromListUID;
                            DataSelectorRowNo = itemEvent.Row - 1;
                            var mi = DF.CreateDocument("", ObjectTypes.MaintainableItem) as API.Documents.PlantMaintenance.MaintainableItem.IMaintainableItem;
                            mi.LoadFromForm(form);
                            // Here AspectPoints, not Aspects, is positioned on the clicked row, so
                            // the method class comes from the aspect point line.
                            mi.AspectPoints.SetCurrentLine(itemEvent.Row - 1);

                            var methodClassCode = mi.AspectPoints.U_MethodClassCode;

                            try
                            {
                                DataSelectorForm.FormUid = FormUID;
                                DataSelectorForm.DataTable = string.Format(ML.GetMIMethods, string.IsNullOrWhiteSpace(methodClassCode) ? "--" : "", EscapeSqlText(methodClassCode));
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Methods_Title");
                                DataSelectorForm.GridCaptions = new[] { Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Methods_MethodColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Methods_MethodDescriptionColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Methods_MethodClassColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Methods_MethodClassDescriptionColumn")};

                                var dispatcher = FormDispatcher.Dispatch("DataSelector");
                                dispatcher.LoadForm();
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                        }
                        break;
                    case "CFLAspectMinStdMO":
                    case "CFLAspectMaxStdMO":
                    case "CFLAspectPointsMinStdMO":
                    case "CFLAspectPointsMaxStdMO":
                        {
                            // The min and max lists for both aspects and aspect points share this
                            // case. Only the stored DataSelectorType tells them apart afterwards.
                            DataSelectorType = cfl.ChooseFromListUID;

                            try
                            {
                                DataSelectorRowNo = itemEvent.Row - 1;
                                DataSelectorForm.FormUid = FormUID;
                                // Text after -- is an SQL line comment, so the U_MOType filter has
                                // no effect. The query returns Code, U_ProblemCode and U_MICode
                                // for every row of the table.
                                DataSelectorForm.DataTable = @"SELECT ""Code"", ""U_ProblemCode"", ""U_MICode"" FROM ""@DORBEFEN_OMOT"" --WHERE ""U_MOType""=N'MR'";

                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_TemplateCodeDataSelectorTitle");
                                DataSelectorForm.GridCaptions = new[] { Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_CodeColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_ProblemCodeColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_MICodeColumn") };

                                var dispatcher = FormDispatcher.Dispatch("DataSelector");
                                dispatcher.LoadForm();
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                        }
                        break;
                    case "CFLAspectMinPMO":
                    case "CFLAspectMaxPMO":
                    case "CFLAspectPointsMinPMO":
                    case "CFLAspectPointsMaxPMO":
                        {
                            DataSelectorType = cfl.ChooseFromListUID;

                            try
                            {
                                DataSelectorRowNo = itemEvent.Row - 1;
                                DataSelectorForm.FormUid = FormUID;
                                // As in the previous group, the type filter sits after --. The
                                // query returns the same rows as the other template groups, and
                                // only DataSelectorType differs.
                                DataSelectorForm.DataTable = @"SELECT ""Code"", ""U_ProblemCode"", ""U_MICode"" FROM ""@DORBEFEN_OMOT"" --WHERE ""U_MOType""=N'PR'";

                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_TemplateCodeDataSelectorTitle");
                                DataSelectorForm.GridCaptions = new[] { Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_CodeColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_ProblemCodeColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_MICodeColumn") };

                                var dispatcher = FormDispatcher.Dispatch("DataSelector");
                                dispatcher.LoadForm();
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                        }
                        break;
                    case "CFLAspectMinExMO":
                    case "CFLAspectMaxExMO":
                    case "CFLAspectPointsMinExMO":
                    case "CFLAspectPointsMaxExMO":
                        {
                            DataSelectorType = cfl.ChooseFromListUID;

                            try
                            {
                                DataSelectorRowNo = itemEvent.Row - 1;
                                DataSelectorForm.FormUid = FormUID;
                                // Same query shape again. The letter after the comment marker has
                                // no effect on the rows returned.
                                DataSelectorForm.DataTable = @"SELECT ""Code"", ""U_ProblemCode"", ""U_MICode"" FROM ""@DORBEFEN_OMOT"" --WHERE ""U_MOType""=N'BR'";

                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_TemplateCodeDataSelectorTitle");
                                DataSelectorForm.GridCaptions = new[] { Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_CodeColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_ProblemCodeColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_MICodeColumn") };

                                var dispatcher = FormDispatcher.Dispatch("DataSelector");
                                dispatcher.LoadForm();
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                        }
                        break;
                    case "CFLAspPointsAspects":
                        {
                            DataSelectorType = cfl.ChooseFromListUID;
                            DataSelectorRowNo = itemEvent.Row - 1;
                            var mi = DF.CreateDocument("", ObjectTypes.MaintainableItem) as API.Documents.PlantMaintenance.MaintainableItem.IMaintainableItem;
                            mi.LoadFromForm(form);
                            var miCode = mi.Code;
                            // With no item code, the case returns before the try. No selector
                            // opens and SetBubbleEvent is not called on this path, but
                            // DataSelectorType and DataSelectorRowNo have already been updated.
                            if (string.IsNullOrEmpty(miCode)) return;
                            try
                            {
                                DataSelectorForm.FormUid = FormUID;
                                // Aspects come from the database for the item's code through
                                // ML.GetCurrentMIAspects, not from the rows loaded into mi.
                                // Seventeen captions are set, with no GridVisibles assignment.
                                DataSelectorForm.DataTable = string.Format(ML.GetCurrentMIAspects, EscapeSqlText(miCode));
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_Title");
                                DataSelectorForm.GridCaptions = new[] { Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_AspectColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_AspectDescriptionColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MethodCodeColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_NominalValueColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_UoMColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinExtremeColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinCriticalColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinToleranceColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinStdWOColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinPrevWOColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinExtremeWOColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxExtremeColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxCriticalColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxToleranceColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxStdWOColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxPrevWOColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxExtremeWOColumn"), };

                                var dispatcher = FormDispatcher.Dispatch("DataSelector");
                                dispatcher.LoadForm();
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                        }
                        break;
                    case "CFLAspPointsPoints":
                        {
                            DataSelectorType = cfl.ChooseFromListUID;
                            DataSelectorRowNo = itemEvent.Row - 1;
                            var mi = DF.CreateDocument("", ObjectTypes.MaintainableItem) as API.Documents.PlantMaintenance.MaintainableItem.IMaintainableItem;
                            mi.LoadFromForm(form);
                            var miCode = mi.Code;
                            if (string.IsNullOrEmpty(miCode)) return;
                            // The code check runs before SetCurrentLine, so an item without a code
                            // never positions its aspect point rows.
                            mi.AspectPoints.SetCurrentLine(itemEvent.Row - 1);

                            // aspect and point come from the clicked row and control which other
                            // rows are collected for the exclusion list built next.
                            var aspect = mi.AspectPoints.U_Aspect;
                            var point = mi.AspectPoints.U_PointId;
                            // Collects point ids from the other aspect point rows that have the
                            // same aspect but a different point, with quotes doubled, null as
                            // empty, and ', N' between ids. Take rows (A1,P1), (A1,P2), (A2,P3)
                            // and (A1,P4) with the first row clicked: points becomes P2', N'P4.
                            // Rows of other aspects, and rows that share the clicked point, are
                            // left out.
                            var points = string.Join("', N'", mi.AspectPoints.Where(x => x.U_Aspect == aspect && x.U_PointId != point).Select(x => (x.U_PointId ?? "").Replace("'", "''")).ToList());
                            // With points P2', N'P4 this yields  and "U_PointId" not in (N'P2',
                            // N'P4'), which hides points already paired with this aspect on other
                            // rows. When no other row qualifies, points is empty and no condition
                            // is added.
                            var extraConditions = string.IsNullOrWhiteSpace(points) ? "" : $@" and ""U_PointId"" not in (N'{points}')";
                            try
                            {
                                DataSelectorForm.FormUid = FormUID;
                                // extraConditions is appended after string.Format runs, so a
                                // brace in a point id stays plain text and is not read as a
                                // placeholder.
                                DataSelectorForm.DataTable = string.Format(ML.GetMIPoints, EscapeSqlText(miCode)) + extraConditions;
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Points_Title");
                                // The point type description appears twice among the five
                                // captions. The last flag hides the second copy.
                                DataSelectorForm.GridCaptions = new[] { Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Points_PointColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Points_PointDescriptionColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Points_PointTypeColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Points_PointTypeDescriptionColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Points_PointTypeDescriptionColumn") };
                                DataSelectorForm.GridVisibles = new[] { true, true, true, true, false };

                                var dispatcher = FormDispatcher.Dispatch("DataSelector");
                                dispatcher.LoadForm();
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                        }
                        break;
                    case "CFLCondAspects":
                        {
                            DataSelectorType = cfl.ChooseFromListUID;
                            DataSelectorRowNo = itemEvent.Row - 1;
                            var mi = DF.CreateDocument("", ObjectTypes.MaintainableItem) as API.Documents.PlantMaintenance.MaintainableItem.IMaintainableItem;
                            mi.LoadFromForm(form);
                            var miCode = mi.Code;
                            if (string.IsNullOrEmpty(miCode)) return;
                            try
                            {
                                DataSelectorForm.FormUid = FormUID;
                                // This case uses the same ML.GetCurrentMIAspects query and the
                                // same seventeen captions as the aspect points aspects case. It
                                // differs only in the stored DataSelectorType, and it likewise
                                // returns early without a selector when the item has no code.
                                DataSelectorForm.DataTable = string.Format(ML.GetCurrentMIAspects, EscapeSqlText(miCode));
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_Title");
                                DataSelectorForm.GridCaptions = new[] { Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_AspectColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_AspectDescriptionColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MethodCodeColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_NominalValueColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_UoMColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinExtremeColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinCriticalColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinToleranceColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinStdWOColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinPrevWOColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinExtremeWOColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxExtremeColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxCriticalColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxToleranceColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxStdWOColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxPrevWOColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxExtremeWOColumn") };

                                var dispatcher = FormDispatcher.Dispatch("DataSelector");
                                dispatcher.LoadForm();
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                        }
                        break;
                    case "CFLCondConditions":
                        {
                            DataSelectorType = cfl.ChooseFromListUID;
                            DataSelectorRowNo = itemEvent.Row - 1;
                            var mi = DF.CreateDocument("", ObjectTypes.MaintainableItem) as API.Documents.PlantMaintenance.MaintainableItem.IMaintainableItem;
                            mi.LoadFromForm(form);
                            mi.Conditions.SetCurrentLine(itemEvent.Row - 1);

                            // The condition class comes from the clicked condition row. A blank
                            // value gives "--" as the first format argument, as in the point type,
                            // aspect and method cases.
                            var conditionClassCode = mi.Conditions.U_ConditionClass;

                            try
                            {
                                DataSelectorForm.FormUid = FormUID;
                                DataSelectorForm.DataTable = string.Format(ML.GetMIConditions, string.IsNullOrWhiteSpace(conditionClassCode) ? "--" : "", EscapeSqlText(conditionClassCode));
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Conditions_Title");
                                DataSelectorForm.GridCaptions = new[] { Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Conditions_ConditionColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Conditions_ConditionDescriptionColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Conditions_ConditionClassColumn"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Conditions_ConditionClassDescriptionColumn") };

                                var dispatcher = FormDispatcher.Dispatch("DataSelector");
                                dispatcher.LoadForm();
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                        }
                        break;
                    case "CFLEMTypes":
                        {
                            var formLists = form.ChooseFromLists;
                            var formItemList = formLists.Item(cfl.ChooseFromListUID);
                            var mi = DF.CreateDocument("", ObjectTypes.MaintainableItem) as API.Documents.PlantMaintenance.MaintainableItem.IMaintainableItem;
                            mi.LoadFromForm(form);
                            try
                            {
                                // The whole document as loaded from the form, not a single field,
                                // is passed to PMT.GetEmTypeConditions to build this list's
                                // conditions.
                                formItemList.SetConditions(PMT.GetEmTypeConditions(mi));
                            }
                            finally
                            {
                                Memory.ReleaseComObject(formItemList);
                                Memory.ReleaseComObject(formLists);
                            }
                        }
                        break;
                }
            }
            finally
            {
                // Runs after every case, including the early returns and the caught error path.
                // cfl and form from the top of the method are handed to Memory.ReleaseComObject
                // exactly once per call. Exceptions from the uncaught cases pass on after this has
                // run.
                Memory.ReleaseComObject(cfl);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL string literal, and
        /// turns null into an empty string. For O'Brien it returns O''Brien, and for null it
        /// returns empty, so callers never get null back.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return (value ?? "").Replace("'", "''");
        }
    }
}
