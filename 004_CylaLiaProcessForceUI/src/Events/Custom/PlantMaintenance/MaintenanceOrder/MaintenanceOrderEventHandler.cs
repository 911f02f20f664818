/*
 * Handles the before-phase of choose-from-list events on the maintenance order form, with one
 * switch case per list id. Each case takes one of three routes. It can fill the DataSelectorForm
 * settings with a query, title and captions, open the "DataSelector" form and cancel the event. It
 * can narrow the standard list through SetConditions and let the event continue. Or it can stop
 * the event with a status message when a needed value is missing. Many cases first build a
 * maintenance order object from the form to read header or current-line values, and COM objects
 * taken from the form are released in finally blocks.
 */
using System;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

using SAPbouiCOM;

using MaintenanceOrderInterface = CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder.IMaintenanceOrder;
using MaintenanceOrderFactory = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass;

using CylaLia.ProcessForce.UI.Forms.PlantMaintenance.GroupComponents.CostingOptionsManager;
using CylaLia.Core.UI.DataBinders.Tools;


using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.Core;
using CylaLia.ProcessForce.UI.Forms.Custom.Message;
using CylaLia.ProcessForce.UI.Forms.PlantMaintenance.GroupComponents.ResourcesCategories;
using CylaLia.Core.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Custom.CostingOptionsManager;
using CylaLia.Core.UI.CommonEvents.UserQueryHandler;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.ResourceCategories;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading;
using CylaLia.ProcessForce.UI.Forms.PlantMaintenance.MeterReading;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.DataTables.PlantMaintenance;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using PostSharp.Patterns.Diagnostics;
using Factory = CylaLia.ProcessForce.API.Core.Factory;


namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrder
{
    [EnableEvent("DORBEFEN_MainOrd")]
    partial class MaintenanceOrderEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs before the standard choose-from-list window opens. A list id with no matching case
        /// leaves the switch untouched, so the event goes on as normal. The outer finally still
        /// releases the event and form objects.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // form and ChooseFromListEvent are released in the outer finally on every path,
            // including the early returns inside the cases, so no case releases them itself.
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent ChooseFromListEvent = itemEvent.CFL_Event;
             try
            {
                // Cases that open the data selector always cancel the event in their own finally.
                // Cases that only set conditions leave the event running, so the standard window
                // opens with those conditions.
                switch (ChooseFromListEvent.ChooseFromListUID)
                {

                    // The four revision-code lists share one path. Only the line collection read
                    // below differs, and the route variants map the matrix row to a collection
                    // line through MaintenanceOrderUITools.
                    case "CFL_MaterialsRevCodes":
                    case "CFL_ToolsRevCodes":
                    case "CFL_RouteMaterialsRevCodes":
                    case "CFL_RouteToolsRevCodes":

                        {
                            // The list id and zero-based row are stored before the selector opens.
                            // itemEvent.Row is one-based, so matrix row 3 is kept as 2.
                            DataSelectorType = ChooseFromListEvent.ChooseFromListUID;
                            DataSelectorRowNo = itemEvent.Row - 1;

                            // A maintenance order object is created with an empty key and filled
                            // from the current form values, so its line collections reflect what
                            // the form shows rather than a database read.
                            MaintenanceOrderInterface document = (MaintenanceOrderInterface)MaintenanceOrderFactory.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MaintenanceOrder);
                            // safe cast as it is UImode only
                            document.LoadFromForm(form);
                            // dynamic lets one variable hold any of the four line collections and
                            // read U_ItemCode at run time. The outer case labels match the four
                            // inner ones exactly, so one inner case always assigns udo.
                            dynamic udo = null;
                            switch (DataSelectorType)
                            {
                                case "CFL_MaterialsRevCodes":
                                    document.Materials.SetCurrentLine(DataSelectorRowNo);
                                    udo = document.Materials;
                                    break;
                                case "CFL_ToolsRevCodes":
                                    document.Tools.SetCurrentLine(DataSelectorRowNo);
                                    udo = document.Tools;
                                    break;
                                case "CFL_RouteMaterialsRevCodes":
                                    // Route lines pass the one-based row back (DataSelectorRowNo +
                                    // 1) to a helper, which returns the collection line to select.
                                    // Matrix row 3 is passed as 3.
                                    document.RouteMaterials.SetCurrentLine(MaintenanceOrderUITools.GetRouteMaterialsUdoRowNum(form, DataSelectorRowNo + 1));
                                    udo = document.RouteMaterials;
                                    break;
                                case "CFL_RouteToolsRevCodes":
                                    document.RouteTools.SetCurrentLine(MaintenanceOrderUITools.GetRouteToolsUdoRowNum(form, DataSelectorRowNo + 1));
                                    udo = document.RouteTools;
                                    break;
                            }

                            // Without an item code there is nothing to list revisions for. The
                            // event is cancelled silently, with no message and no selector.
                            string ItemCode = udo.U_ItemCode;
                            if (string.IsNullOrEmpty(ItemCode))
                            {
                                SetBubbleEvent(false);
                                return;
                            }

                            // The finally cancels the standard list even if building the selector
                            // throws, so these columns never fall back to the default window.
                            try
                            {
                                DataSelectorForm.FormUid = FormUID;
                                // Lists active revisions whose parent is the line's item, and the
                                // seven selected columns match the seven captions below in order.
                                // The prefix is N on SQL Server and n otherwise, and the item code
                                // has its quotes doubled. For example, item A'1 on SQL Server
                                // yields U_ParentItemCode = N'A''1'.
                                DataSelectorForm.DataTable = string.Format(@"SELECT ""U_Code"", ""U_Description"", ""U_ValidFrom"", ""U_ValidTo"", ""U_Default"", ""U_IsCostingDefault"", ""U_IsMrpDefault"" FROM ""@DORBEFEN_IDT1"" WHERE ""U_Status"" = {0}'ACT' AND ""U_ParentItemCode"" = {0}'{1}'"
                                    , CylaLia.Core.Connection.ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.MSSQL ? "N" : "n", EscapeSqlValue(ItemCode));
                                // The item code is passed as an argument to the translated title
                                // text, so the title can name the item whose revisions are listed.
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaterialList_DataSelectorTitle", ItemCode);
                                DataSelectorForm.GridCaptions = new string[]
                                { 
                                  Translation.GetTranslatedMessage("DORBEFEN_MaterialList_DataSelector_CodeColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaterialList_DataSelector_DescriptionColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaterialList_DataSelector_ValidFrom")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaterialList_DataSelector_ValidTo")
                                ,Translation.GetTranslatedMessage("DORBEFEN_MaterialList_DataSelector_Default")
                                ,Translation.GetTranslatedMessage("DORBEFEN_MaterialList_DataSelector_CostingDefault")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaterialList_DataSelector_MrpDefault")
                                };
                               
                                // LoadForm is called only after every DataSelectorForm setting is
                                // assigned, so the selector opens with this query, title and
                                // captions.
                                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DataSelector").LoadForm();
                                return;
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                        }

                    // The maintainable-item-code lists use a ready-made query constant. They load
                    // no document and read no line values.
                    case "CFL_MatListMICode":
                    case "CFL_ToolMICode":
                    case "CFL_RouteMaterialsMICodes":
                    case "CFL_RouteToolsMICodes":
                        {
                            // As in the revision case, the list id and zero-based row are stored
                            // before anything else, so they are set even if the query choice below
                            // ends the case.
                            DataSelectorType = ChooseFromListEvent.ChooseFromListUID;
                            DataSelectorRowNo = itemEvent.Row - 1;

                            // CFL starts empty. If no branch below assigns it, the check that
                            // follows cancels the event with no message.
                            string CFL = "";
                            switch (DataSelectorType)
                            {
                                // Material and route-material lists, and tool and route-tool
                                // lists, each take GetPartOrToolOrMeterMICodes.
                                case "CFL_MatListMICode":
                                case "CFL_RouteMaterialsMICodes":
                                    CFL = MaintainableItemQueries.GetPartOrToolOrMeterMICodes; break;
                                case "CFL_ToolMICode":
                                case "CFL_RouteToolsMICodes":
                                    CFL = MaintainableItemQueries.GetPartOrToolOrMeterMICodes; break;
                            }
                            if (string.IsNullOrEmpty(CFL))
                            {
                                SetBubbleEvent(false);
                                return;
                            }
                            try
                            {
                                DataSelectorForm.FormUid = FormUID;
                                // Here DataTable receives the query constant unchanged, with no
                                // placeholders filled.
                                DataSelectorForm.DataTable = CFL;

                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelectorTitle");
                                // Thirteen captions pair with the thirteen visibility flags below
                                // by position.
                                DataSelectorForm.GridCaptions = new string[] { 
                                  Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_CodeColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_NameColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_TypeColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_TypeColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_StatusColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_StatusColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_ResourceCodeColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_ItemCodeColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_ItemNameColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_EquipmentCardColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_SerialNumberColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_FixedAssetNoColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_ItemType")
                                };
                                // The third and fifth columns are hidden; these are the first Type
                                // and the first Status captions. Each of those two caption pairs
                                // therefore shows one visible column.
                                DataSelectorForm.GridVisibles = new bool[] {
                                  true
                                , true
                                , false
                                , true
                                , false
                                , true
                                , true
                                , true
                                , true
                                , true
                                , true
                                , true
                                , true
                                };
                                // Opened only after the captions and visibility flags are in
                                // place. The finally below then cancels the standard list.
                                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DataSelector").LoadForm();
                                return;
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                        }
                    // Unlike the selector cases, this one narrows the standard list. It sets
                    // conditions and, when matches exist, lets the event continue, so the normal
                    // window opens filtered.
                    case "CFL_EMTypes":
                        {
                            // The document is loaded only to read the MI code of the checklist
                            // line the user is on.
                            MaintenanceOrderInterface document = (MaintenanceOrderInterface)MaintenanceOrderFactory.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MaintenanceOrder);
                            // safe cast as it is UImode only
                            document.LoadFromForm(form);

                            // Checklist rows are resolved from the one-based matrix row directly;
                            // there is no minus-one step here.
                            document.Checklists.SetCurrentLine(MaintenanceOrderUITools.GetCheckListUdoRowNum(form, itemEvent.Row));

                            // The list collection and the list are COM objects. They are released
                            // in the finally below after the conditions are applied or the event
                            // is stopped.
                            ChooseFromListCollection chooseFromLists = form.ChooseFromLists;
                            ChooseFromList choose = chooseFromLists.Item(ChooseFromListEvent.ChooseFromListUID);
                            try
                            {
                                // Fetches the EM type codes tied to the current checklist line's
                                // MI code. These values feed the Code conditions set below.
                                var list = PlantMaintenanceTools.GetData(MeterReadingResources.GetEmTypesWithSpecifiedMiCode, document.Checklists.U_MICode, true);
                                // An empty result cancels the event and shows a status message, so
                                // no unfiltered list appears.
                                if (list.Count == 0)
                                {
                                    SetBubbleEvent(false);
                                    StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoEmTypesWhichAreAssignedToAnyMiCode");
                                    return;
                                }

                                // GetConditions builds conditions on the Code field from the
                                // returned values. The event is not cancelled, so the standard
                                // window opens limited to those codes.
                                choose.SetConditions(PlantMaintenanceTools.GetConditions(list, "Code"));
                                return;
                            }
                            finally
                            {
                                Memory.ReleaseComObject(choose);
                                Memory.ReleaseComObject(chooseFromLists);
                            }
                        }
                    // Same flow as CFL_EMTypes, but it reads the route checklist line through
                    // GetRouteCheckListUdoRowNum, again with the one-based row.
                    case "CFL_RouteCheclistEMTypes":
                        {
                            MaintenanceOrderInterface document = (MaintenanceOrderInterface)MaintenanceOrderFactory.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MaintenanceOrder);
                            // safe cast as it is UImode only
                            document.LoadFromForm(form);

                            document.RouteChecklists.SetCurrentLine(MaintenanceOrderUITools.GetRouteCheckListUdoRowNum(form, itemEvent.Row));

                            ChooseFromListCollection chooseFromLists = form.ChooseFromLists;
                            ChooseFromList choose = chooseFromLists.Item(ChooseFromListEvent.ChooseFromListUID);
                            try
                            {
                                // Uses the MI code of the selected route checklist line; an empty
                                // result stops the event in the same way as the checklist case.
                                var list = PlantMaintenanceTools.GetData(MeterReadingResources.GetEmTypesWithSpecifiedMiCode, document.RouteChecklists.U_MICode, true);
                                if (list.Count == 0)
                                {
                                    SetBubbleEvent(false);
                                    StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoEmTypesWhichAreAssignedToAnyMiCode");
                                    return;
                                }

                                choose.SetConditions(PlantMaintenanceTools.GetConditions(list, "Code"));
                                return;
                            }
                            finally
                            {
                                Memory.ReleaseComObject(choose);
                                Memory.ReleaseComObject(chooseFromLists);
                            }
                        }
                    // The checklist aspect-point, method and condition lists follow one pattern.
                    // Each loads the document, selects the checklist line, formats a query with
                    // that line's escaped MI code, and opens the selector.
                    case "CFL_CheckListAspPoints":
                        {
                            DataSelectorType = ChooseFromListEvent.ChooseFromListUID;
                            DataSelectorRowNo = itemEvent.Row - 1;
                            // The document is loaded before the try, so a failure here leaves the
                            // event uncancelled. Failures after that point are covered by the
                            // finally.
                            MaintenanceOrderInterface document = (MaintenanceOrderInterface)MaintenanceOrderFactory.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MaintenanceOrder);
                            // safe cast as it is UImode only
                            document.LoadFromForm(form);
                            try
                            {
                                // The zero-based row is turned back into the one-based matrix row
                                // for the helper. SetCurrentLine sits inside the try, so the
                                // finally still cancels the event if it fails.
                                document.Checklists.SetCurrentLine(MaintenanceOrderUITools.GetCheckListUdoRowNum(form, DataSelectorRowNo + 1));

                                DataSelectorForm.FormUid = FormUID;
                                // GetCurrentMIAspectPoints is formatted with the escaped MI code
                                // as its only argument. Two captions and two visible flags follow.
                                DataSelectorForm.DataTable = string.Format(MaintainableItemQueries.GetCurrentMIAspectPoints, EscapeSqlValue(document.Checklists.U_MICode));

                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_AspectPoints_DataSelectorTitle");
                                DataSelectorForm.GridCaptions = new string[] { 
                                  Translation.GetTranslatedMessage("DORBEFEN_AspectPoints_DataSelector_CodeColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_AspectPoints_DataSelector_DescriptionColumn")
                                };
                                DataSelectorForm.GridVisibles = new bool[] {
                                  true
                                , true
                                };
                                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DataSelector").LoadForm();
                                return;
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                        }
                    case "CFL_CheckListMethodCode":
                        {
                            DataSelectorType = ChooseFromListEvent.ChooseFromListUID;
                            DataSelectorRowNo = itemEvent.Row - 1;
                            MaintenanceOrderInterface document = (MaintenanceOrderInterface)MaintenanceOrderFactory.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MaintenanceOrder);
                            // safe cast as it is UImode only
                            document.LoadFromForm(form);
                            try
                            {
                                // Same line selection as the aspect-point case, so the method list
                                // is scoped to the MI code of the checklist line being edited.
                                document.Checklists.SetCurrentLine(MaintenanceOrderUITools.GetCheckListUdoRowNum(form, DataSelectorRowNo + 1));

                                DataSelectorForm.FormUid = FormUID;
                                DataSelectorForm.DataTable = string.Format(MaintainableItemQueries.GetCurrentMIMethodCodes, EscapeSqlValue(document.Checklists.U_MICode));

                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_Methods_DataSelectorTitle");
                                // One caption and one visible flag. The trailing commas in these
                                // array initialisers are legal C# and add no element.
                                DataSelectorForm.GridCaptions = new string[] { 
                                  Translation.GetTranslatedMessage("DORBEFEN_Methods_DataSelector_MethodColumn"),
                                    };
                                DataSelectorForm.GridVisibles = new bool[] {
                                  true,
                                 
                                };
                                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DataSelector").LoadForm();
                                return;
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                        }
                    case "CFL_CheckListCondition":
                        {
                            DataSelectorType = ChooseFromListEvent.ChooseFromListUID;
                            DataSelectorRowNo = itemEvent.Row - 1;
                            MaintenanceOrderInterface document = (MaintenanceOrderInterface)MaintenanceOrderFactory.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MaintenanceOrder);
                            // safe cast as it is UImode only
                            document.LoadFromForm(form);
                            try
                            {
                                document.Checklists.SetCurrentLine(MaintenanceOrderUITools.GetCheckListUdoRowNum(form, DataSelectorRowNo + 1));

                                DataSelectorForm.FormUid = FormUID;
                                // The conditions query is formatted with the same escaped MI code.
                                // Its two captions and two flags match a code and description
                                // column.
                                DataSelectorForm.DataTable = string.Format(MaintainableItemQueries.GetCurrentMIConditions, EscapeSqlValue(document.Checklists.U_MICode));

                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_Conditions_DataSelectorTitle");
                                DataSelectorForm.GridCaptions = new string[] { 
                                  Translation.GetTranslatedMessage("DORBEFEN_Conditions_DataSelector_ConditionColumn"),
                                  Translation.GetTranslatedMessage("DORBEFEN_Conditions_DataSelector_DescriptionColumn"),
                                    };
                                DataSelectorForm.GridVisibles = new bool[] {
                                  true,
                                  true,
                                 
                                };
                                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DataSelector").LoadForm();
                                return;
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                        }
                    // Route checklist aspects need an MI code on the route line. When it is blank
                    // or whitespace, a status message asks for one, and the return still passes
                    // through the finally, so the event is cancelled in that case too.
                    case "CFL_RouteCheckListAspects":
                        {
                            DataSelectorType = ChooseFromListEvent.ChooseFromListUID;
                            DataSelectorRowNo = itemEvent.Row - 1;
                            MaintenanceOrderInterface document = (MaintenanceOrderInterface)MaintenanceOrderFactory.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MaintenanceOrder);
                            // safe cast as it is UImode only
                            document.LoadFromForm(form);
                            try
                            {
                                document.RouteChecklists.SetCurrentLine(MaintenanceOrderUITools.GetRouteCheckListUdoRowNum(form, DataSelectorRowNo + 1));
                                // The MI code is read once into a local and reused for both the
                                // blank check and the query argument.
                                string miCode = document.RouteChecklists.U_MICode;
                                if (string.IsNullOrWhiteSpace(miCode))
                                {
                                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_FirstYouNeedToSelectMICode");
                                    return;
                                }

                                DataSelectorForm.FormUid = FormUID;
                                // Seventeen captions are set here, and no GridVisibles array is
                                // assigned in this case.
                                DataSelectorForm.DataTable = string.Format(MaintainableItemQueries.GetCurrentMIAspects, EscapeSqlValue(miCode));
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_Title");
                                DataSelectorForm.GridCaptions = new string[] { 
                                 Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_AspectColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_AspectDescriptionColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MethodCodeColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_NominalValueColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_UoMColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinExtremeColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinCriticalColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinToleranceColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinStdWOColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinPrevWOColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinExtremeWOColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxExtremeColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxCriticalColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxToleranceColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxStdWOColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxPrevWOColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxExtremeWOColumn")
                            };
                                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DataSelector").LoadForm();
                                return;
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                        }

                    // Mirrors the aspect case for route point types. It applies the same MI code
                    // requirement and formats GetCurrentMIPointTypes instead.
                    case "CFL_RouteCheckListPointTypes":
                        {
                            DataSelectorType = ChooseFromListEvent.ChooseFromListUID;
                            DataSelectorRowNo = itemEvent.Row - 1;
                            MaintenanceOrderInterface document = (MaintenanceOrderInterface)MaintenanceOrderFactory.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MaintenanceOrder);
                            // safe cast as it is UImode only
                            document.LoadFromForm(form);
                            try
                            {
                                document.RouteChecklists.SetCurrentLine(MaintenanceOrderUITools.GetRouteCheckListUdoRowNum(form, DataSelectorRowNo + 1));
                                string miCode = document.RouteChecklists.U_MICode;
                                if (string.IsNullOrWhiteSpace(miCode))
                                {
                                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_FirstYouNeedToSelectMICode");
                                    return;
                                }

                                DataSelectorForm.FormUid = FormUID;
                                DataSelectorForm.DataTable = string.Format(MaintainableItemQueries.GetCurrentMIPointTypes, EscapeSqlValue(miCode));
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Points_Title");
                                DataSelectorForm.GridCaptions = new string[] { 
                                 Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Points_PointTypeColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Points_PointTypeDescriptionColumn")
                            };
                                // Two visible flags for the point type code and its description.
                                DataSelectorForm.GridVisibles = new bool[] {
                               true
                                , true
                            };

                                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DataSelector").LoadForm();

                                return;
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                        }
                    // Template lookup on a checklist line. The current text of column TemplateMO
                    // in matrix CheckMtx is read and handed to OpenMOTemplatesDataSelector along
                    // with the zero-based row.
                    case "CFLTemplateMainOrder":
                        {
                            string TableId = "";
                            string ColumnId = "";
                           
                                // Both ids are fixed here, so the guarded block below always runs.
                                TableId = "CheckMtx";
                                ColumnId = "TemplateMO"; 

                            string value = "";
                            if (string.IsNullOrEmpty(TableId) == false && string.IsNullOrEmpty(ColumnId) == false)
                            {
                                // Each COM wrapper along the path Items, Item, Matrix, Columns,
                                // Column, Cells, Cell, EditText is kept in its own variable, so
                                // all eight can be released in one call.
                                Items items = form.Items;
                                Item item = items.Item(TableId);
                                var matrix = item.Specific as Matrix;
                                Columns columns = matrix.Columns;
                                var matrixcol = columns.Item(ColumnId);
                                var cells = matrixcol.Cells;
                                // cells.Item takes itemEvent.Row as given, the one-based matrix
                                // row.
                                var cell = cells.Item(itemEvent.Row);
                                var wanted = cell.Specific as SAPbouiCOM.EditText;
                                try
                                {
                                    value = wanted.Value;
                                }
                                finally
                                {
                                    // Released from innermost to outermost after the value is
                                    // copied out. The value is a managed string, so it stays
                                    // usable after the release.
                                    Memory.ReleaseComObject(new object[] { wanted, cell, cells, matrixcol, columns, matrix, item, items });
                                }
                            }
                            // The row minus one follows the zero-based convention used for
                            // DataSelectorRowNo. This case itself makes no SetBubbleEvent call.
                            OpenMOTemplatesDataSelector(FormUID, ChooseFromListEvent.ChooseFromListUID, itemEvent.Row - 1, value);
                        }
                        return;
                    // Same cell read as above, against matrix RouteCheck. This case leaves the
                    // switch with break rather than return, and both reach the same outer finally.
                    case "CFLRouteTemplateMainOrder":
                        {
                            string TableId = "";
                            string ColumnId = "";

                            TableId = "RouteCheck";
                            ColumnId = "TemplateMO";

                            string value = "";
                            if (string.IsNullOrEmpty(TableId) == false && string.IsNullOrEmpty(ColumnId) == false)
                            {
                                Items items = form.Items;
                                Item item = items.Item(TableId);
                                var matrix = item.Specific as Matrix;
                                Columns columns = matrix.Columns;
                                var matrixcol = columns.Item(ColumnId);
                                var cells = matrixcol.Cells;
                                var cell = cells.Item(itemEvent.Row);
                                var wanted = cell.Specific as SAPbouiCOM.EditText;
                                try
                                {
                                    value = wanted.Value;
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(new object[] { wanted, cell, cells, matrixcol, columns, matrix, item, items });
                                }
                            }
                            // Gets the same zero-based row and the route list id, so the template
                            // selector can tell route lines from checklist lines by the id it
                            // receives.
                            OpenMOTemplatesDataSelector(FormUID, ChooseFromListEvent.ChooseFromListUID, itemEvent.Row - 1, value);
                        }; break;
                    // Lists maintenance orders for route selection. The LEFT OUTER JOIN keeps
                    // orders whose Series has no NNM1 row, and those show an empty series name.
                    case "CFL_RouteMainOrders":
                        {
                            try
                            {
                                DataSelectorType = ChooseFromListEvent.ChooseFromListUID;
                                // The row is stored with the list id so a pick can be tied to the
                                // route line it was made from.
                                DataSelectorRowNo = itemEvent.Row - 1;
                                DataSelectorForm.FormUid = FormUID;
                                // No WHERE clause, so every maintenance order in the table is
                                // offered. The six selected columns match the six captions in
                                // order.
                                DataSelectorForm.DataTable = @"SELECT ""T0"".""DocEntry"", ""T0"".""DocNum"", ""T1"".""SeriesName"", ""T0"".""U_MICode"", ""T0"".""U_ProblemCode"", ""T0"".""U_MIClassCode"" FROM ""@DORBEFEN_OMTR"" AS ""T0"" LEFT OUTER JOIN ""NNM1"" AS ""T1"" ON ""T0"".""Series"" = ""T1"".""Series""";
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrder_MaintenanceOrderIdDataSelectorTitle");
                                DataSelectorForm.GridCaptions = new string[] { 
                                  Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrder_DataSelector_DocEntryColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrder_DataSelector_DocNumColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrder_DataSelector_SeriesNameColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrder_DataSelector_MICodeColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrder_DataSelector_ProblemCodeColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrder_DataSelector_MIClassCodeColumn")
                                };
                                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DataSelector").LoadForm();
                                return;
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                        }
                    // DataSelectorType is set from a literal equal to the list id, outside the
                    // try. The row is set inside it.
                    case "CFL_RouteTempCode":
                        {

                             DataSelectorType = "CFL_RouteTempCode";

                            try
                            {
                                DataSelectorRowNo = itemEvent.Row - 1;
                                DataSelectorForm.FormUid = FormUID;
                                // Lists all template codes with their problem and MI codes,
                                // unfiltered. The three captions match the three columns.
                                DataSelectorForm.DataTable = @"SELECT ""Code"", ""U_ProblemCode"", ""U_MICode"" FROM ""@DORBEFEN_OMOT""";
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_TemplateCodeDataSelectorTitle");
                                DataSelectorForm.GridCaptions = new string[] { 
                                  Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_CodeColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_ProblemCodeColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_MICodeColumn")
                                };
                                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DataSelector").LoadForm();
                                return;
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                        }
                    // Header-level lookup: only DataSelectorType is set, and DataSelectorRowNo
                    // keeps whatever value it already held.
                    case "CFL_SourceMOCode":
                        {
                            DataSelectorType = ChooseFromListEvent.ChooseFromListUID;
                            try
                            {

                                DataSelectorForm.FormUid = FormUID;
                                // The INNER JOIN and the ObjectCode filter keep only orders whose
                                // series belongs to DORBEFEN_MainOrder. This literal always uses
                                // the N prefix, unlike the revision query, which picks the prefix
                                // by database type.
                                DataSelectorForm.DataTable = @"SELECT ""T0"".""DocEntry"", ""T1"".""SeriesName"", ""T0"".""DocNum"", ""T0"".""U_ProblemCode"", ""T0"".""U_MIClassCode"", ""T0"".""U_MICategoryCode"", ""T0"".""U_TemplateMO"" FROM ""@DORBEFEN_OMTR"" AS ""T0"" INNER JOIN ""NNM1"" AS ""T1"" ON ""T0"".""Series"" = ""T1"".""Series"" WHERE ""T1"".""ObjectCode"" = N'DORBEFEN_MainOrder'";
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrder_DataSelectorTitle");
                                DataSelectorForm.GridCaptions = new string[] { 
                                 Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrder_DataSelector_DocIdColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrder_DataSelector_SeriesColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrder_DataSelector_DocNoColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrder_DataSelector_ProblemCodeColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrder_DataSelector_MIClassCodeColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrder_DataSelector_MICategoryCodeColumn")
                                , Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrder_DataSelector_TemplateCodeColumn")};
                                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DataSelector").LoadForm();
                                return;
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                        }
                    // Category lists are narrowed by the header class code. The second argument,
                    // "MI" here and "MO" in the next case, is passed to
                    // GetCategoryChooseFromListConditions as given.
                    case "CFL_MICategoryCode":
                        {
                            MaintenanceOrderInterface document = (MaintenanceOrderInterface)MaintenanceOrderFactory.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MaintenanceOrder);
                            // safe cast as it is UImode only
                            document.LoadFromForm(form);

                            ChooseFromListCollection chooseFromLists = form.ChooseFromLists;
                            ChooseFromList choose = chooseFromLists.Item(ChooseFromListEvent.ChooseFromListUID);
                            try
                            {
                                // The event is left running, so the standard category window opens
                                // with these conditions. An empty class code is passed through
                                // unchanged.
                                choose.SetConditions(PlantMaintenanceTools.GetCategoryChooseFromListConditions(document.U_MIClassCode, "MI"));
                                return;
                            }
                            finally
                            {
                                Memory.ReleaseComObject(choose);
                                Memory.ReleaseComObject(chooseFromLists);
                            }

                        }
                    case "CFL_MOCategoryCode":
                        {
                            MaintenanceOrderInterface document = (MaintenanceOrderInterface)MaintenanceOrderFactory.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MaintenanceOrder);
                            // safe cast as it is UImode only
                            document.LoadFromForm(form);

                            ChooseFromListCollection chooseFromLists = form.ChooseFromLists;
                            ChooseFromList choose = chooseFromLists.Item(ChooseFromListEvent.ChooseFromListUID);
                            try
                            {
                                // Same as the MI category case, but it reads the header MO class
                                // code and passes "MO".
                                choose.SetConditions(PlantMaintenanceTools.GetCategoryChooseFromListConditions(document.U_MOClassCode, "MO"));
                                return;
                            }
                            finally
                            {
                                Memory.ReleaseComObject(choose);
                                Memory.ReleaseComObject(chooseFromLists);
                            }

                        }
                    // The header MI code list is filtered by the header class and category codes,
                    // and the two remaining arguments are passed empty.
                    case "CFL_MICode":
                        {
                            ChooseFromListCollection chooseFromLists = form.ChooseFromLists;
                            ChooseFromList choose = chooseFromLists.Item(ChooseFromListEvent.ChooseFromListUID);
                            MaintenanceOrderInterface document = (MaintenanceOrderInterface)MaintenanceOrderFactory.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MaintenanceOrder);
                            // safe cast as it is UImode only
                            document.LoadFromForm(form);

                            try
                            {
                                // Setting class and category on the header therefore narrows the
                                // MI codes offered here. The event continues to the standard
                                // window.
                                choose.SetConditions(PlantMaintenanceTools.GetMaintenableItemChooseFromListConditions(document.U_MIClassCode, document.U_MICategoryCode, "", ""));
                                return;
                            }
                            finally
                            {
                                Memory.ReleaseComObject(choose);
                                Memory.ReleaseComObject(chooseFromLists);
                            }

                        }
                    // These three lists pass empty strings for all four inputs. They load no
                    // document, so the conditions do not depend on any form value.
                    case "CFL_MICodes":
                    case "CFL_RouteTempMICodes":
                    case "CFL_RouteChecklistMICodes":
                        {

                            ChooseFromListCollection chooseFromLists = form.ChooseFromLists;
                            ChooseFromList choose = chooseFromLists.Item(ChooseFromListEvent.ChooseFromListUID);
                            try
                            {
                                choose.SetConditions(PlantMaintenanceTools.GetMaintenableItemChooseFromListConditions("", "", "" , ""));
                                return;
                            }
                            finally
                            {
                                Memory.ReleaseComObject(choose);
                                Memory.ReleaseComObject(chooseFromLists);
                            }

                        }
                    // Reading-history lists use the entry that
                    // MaintenanceOrderContextMenuInitializer.InspectionReadingsData holds under a
                    // key built from the form UID and a fixed suffix. Form F_7, for example, gives
                    // F_7_DORBEFEN_MaintainableItem_ShowRecordsHistory.
                    case "CFL_OpenMeterReadingDocuments":
                        {
                            var key = string.Format("{0}_{1}", form.UniqueID, "DORBEFEN_MaintainableItem_ShowRecordsHistory");
                            // With no entry for this form, the case returns without touching the
                            // list or the event. The standard window then opens with whatever
                            // conditions it already has.
                            if (MaintenanceOrderContextMenuInitializer.InspectionReadingsData.ContainsKey(key))
                            {
                                var data = MaintenanceOrderContextMenuInitializer.InspectionReadingsData[key];
                                ChooseFromListCollection chooseFromLists = form.ChooseFromLists;
                                ChooseFromList choose = chooseFromLists.Item(ChooseFromListEvent.ChooseFromListUID);
                                try
                                {
                                    // DocEntry and ChecklistLineNum are converted to strings for
                                    // the query. This call passes false as the last GetData
                                    // argument, where the checklist EM type cases pass true.
                                    var list = PlantMaintenanceTools.GetData(MeterReadingResources.GetMeterReadingDocumentDocEnries, data.DocEntry.ToString(), data.ChecklistLineNum.ToString(), false);
                                    if (list.Count == 0)
                                    {
                                        SetBubbleEvent(false);
                                        StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoReadingDocuments");
                                        return;
                                    }

                                    // Conditions here match on DocEntry, so only the reading
                                    // documents found above can be picked.
                                    choose.SetConditions(PlantMaintenanceTools.GetConditions(list, "DocEntry"));
                                    return;
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(choose);
                                    Memory.ReleaseComObject(chooseFromLists);
                                }
                            }
                             return;
                        }
                    // Same flow as the meter-reading case, with the same key and dictionary entry,
                    // but it uses the inspection-reading query and message.
                    case "CFL_OpenInspectionReadingDocuments":
                        {
                            var key = string.Format("{0}_{1}", form.UniqueID, "DORBEFEN_MaintainableItem_ShowRecordsHistory");
                            if (MaintenanceOrderContextMenuInitializer.InspectionReadingsData.ContainsKey(key))
                            {
                                var data = MaintenanceOrderContextMenuInitializer.InspectionReadingsData[key];
                                ChooseFromListCollection chooseFromLists = form.ChooseFromLists;
                                ChooseFromList choose = chooseFromLists.Item(ChooseFromListEvent.ChooseFromListUID);
                                try
                                {
                                    var list = PlantMaintenanceTools.GetData(InspectionReadingResources.GetInspectionReadingDocumentDocEnries, data.DocEntry.ToString(), data.ChecklistLineNum.ToString(), false);
                                    if (list.Count == 0)
                                    {
                                        SetBubbleEvent(false);
                                        StatusBarTools.DisplayMessage("DORBEFEN_InspectionReading_ThereAreNoReadingDocuments");
                                        return;
                                    }

                                    choose.SetConditions(PlantMaintenanceTools.GetConditions(list, "DocEntry"));
                                    return;
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(choose);
                                    Memory.ReleaseComObject(chooseFromLists);
                                }
                            }
                             return;
                        }
                    // Material list codes are narrowed by the header material list class read from
                    // the loaded document.
                    case "CFL_MatListCode":
                        {
                            ChooseFromListCollection chooseFromLists = form.ChooseFromLists;
                            ChooseFromList choose = chooseFromLists.Item(ChooseFromListEvent.ChooseFromListUID);

                            MaintenanceOrderInterface document = (MaintenanceOrderInterface)MaintenanceOrderFactory.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MaintenanceOrder);
                            // safe cast as it is UImode only
                            document.LoadFromForm(form);

                            try
                            {
                                // The event continues, so the standard window opens showing only
                                // lists of that class.
                                choose.SetConditions(PlantMaintenanceTools.GetMaterialListChooseFromListConditions(document.U_MaterialListClass));
                                return;
                            }
                            finally
                            {
                                Memory.ReleaseComObject(choose);
                                Memory.ReleaseComObject(chooseFromLists);
                            }
                        }
                    // The route material-list lists read the form's user data sources RTempMO and
                    // RMLClass rather than document fields. Both lists require a route template to
                    // be chosen first.
                    case "CFL_RouteMatListCode":
                    case "CFL_RouteMatListClass":
                        {
                            Items items = form.Items;
                            DataSource dataSources = form.DataSources;
                            UserDataSources userDataSources = dataSources.UserDataSources;
                            UserDataSource routeTmpl = userDataSources.Item("RTempMO");
                            UserDataSource matListClass = userDataSources.Item("RMLClass");

                            try
                            {
                                // An empty RTempMO cancels the event with a message for both list
                                // ids, before any conditions are set.
                                if (string.IsNullOrEmpty(routeTmpl.ValueEx))
                                {
                                    StatusBarTools.DisplayMessage("DORBEFEN_MaintenanceOrder_FirstYouNeedToSelectRouteMO");
                                    SetBubbleEvent(false);
                                    return;
                                }
                                // Only the code list gets conditions, taken from the RMLClass
                                // value. The class list returns with the event still running, so
                                // its standard window opens as is.
                                if (ChooseFromListEvent.ChooseFromListUID == "CFL_RouteMatListCode")
                                {
                                    ChooseFromListCollection chooseFromLists = form.ChooseFromLists;
                                    ChooseFromList choose = chooseFromLists.Item(ChooseFromListEvent.ChooseFromListUID);
                                    MaintenanceOrderInterface document = (MaintenanceOrderInterface)MaintenanceOrderFactory.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MaintenanceOrder);
                                    // safe cast as it is UImode only
                                    document.LoadFromForm(form);
                                    try
                                    {
                                        // The class comes from the RMLClass user data source, so
                                        // the route material list codes follow the class chosen in
                                        // the route section.
                                        choose.SetConditions(PlantMaintenanceTools.GetMaterialListChooseFromListConditions(matListClass.ValueEx));
                                        return;
                                    }
                                    finally
                                    {
                                        Memory.ReleaseComObject(choose);
                                        Memory.ReleaseComObject(chooseFromLists);
                                    }
                                }
                                return;
                            }
                            finally
                            {
                                // This finally covers every return in the case and releases the
                                // data sources and the items collection in reverse order of
                                // acquisition.
                                Memory.ReleaseComObject(new object[] { matListClass, routeTmpl, userDataSources, dataSources, items });
                            }
                        }
             }
            }
            finally
            {
                // Runs after every case, including those that returned early, so each call
                // releases the event and form exactly once.
                Memory.ReleaseComObject(ChooseFromListEvent);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal: A'B becomes A''B.
        /// A null input returns null, which string.Format renders as an empty string in the query.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
