/*
 * Runs before a choose-from-list opens on the schedule form and narrows the rows it offers. Most
 * cases build a schedule document from the form's current values, fetch the matching
 * choose-from-list and give it conditions from a PlantMaintenanceTools helper. Row-level lists
 * first move the relevant detail collection to the clicked row, using the event row minus one. The
 * route template list never opens: a custom DataSelector form is shown instead. The tool serial
 * list is cancelled when its row has no serial-managed item, and COM objects taken from the form
 * and event are released in finally blocks.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.CostAccounting.API.Documents.CrossRates;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Catalogs.Styles;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    partial class ScheduleEventHandler : Core.UI.Events.ApplicationItemEvent
    {

        /// <summary>
        /// Changing a list's conditions here takes effect when the list opens after this handler
        /// returns; calling SetBubbleEvent(false) stops the list from opening at all.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            // Both objects are released in the outer finally, so that release also runs when a
            // case returns early.
            var form = itemEvent.CurrentForm;
            var cflEvent = itemEvent.CFL_Event;
            try
            {
                // An unmatched list UID falls through the switch with no changes, so that list
                // opens with its existing conditions.
                switch (cflEvent.ChooseFromListUID)
                {
                    case "CFL_RouteTemplateCode":
                        
                        try
                        {
                            // The event row minus one is kept on the handler rather than in a
                            // local, because the DataSelector form is opened separately and is not
                            // passed the row.
                            CurrentTemplateRowNo = itemEvent.Row - 1;

                            // These static settings on DataSelectorForm must be assigned before
                            // the form is dispatched below, so the new form sees this query, title
                            // and captions.
                            Forms.Custom.DataSelector.DataSelectorForm.FormUid = FormUID;
                            // The query returns three columns (code, problem code and MI code)
                            // from the template table; their order matches the three grid captions
                            // set next.
                            Forms.Custom.DataSelector.DataSelectorForm.DataTable = @"SELECT ""Code"", ""U_ProblemCode"", ""U_MICode"" FROM ""@DORBEFEN_OMOT""";
                            Forms.Custom.DataSelector.DataSelectorForm.Title = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_TemplateCodeDataSelectorTitle");
                            Forms.Custom.DataSelector.DataSelectorForm.GridCaptions = new string[] { 
                                Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_CodeColumn"),
                                Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_ProblemCodeColumn"),
                                Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_MICodeColumn"),
                            };

                            // The DataSelector form is opened by name through the dispatcher
                            // rather than by the standard choose-from-list.
                            Core.UI.Forms.FormDispatcher.Dispatch("DataSelector").LoadForm();

                        }
                        finally
                        {
                            // Bubbling is turned off in a finally block, so the standard list
                            // stays closed even if building or loading the selector throws.
                            SetBubbleEvent(false);
                        }

                        break;
                    case "CFL_HeaderMiCategory":
                        {
                            // The empty first argument creates an unsaved document, and
                            // LoadFromForm fills it from what is currently on the form. Filters
                            // therefore follow the values the user has entered, not a stored
                            // record.
                            ISchedule schedule = UdoFactoryClass.CreateDocument("", ObjectTypes.Schedule);
                            schedule.LoadFromForm(form);
                            var formDataSource = form.ChooseFromLists;
                            var cfl = formDataSource.Item(cflEvent.ChooseFromListUID);
                            try
                            {
                                // The category list is limited by the header MI class; the "MI"
                                // argument is passed alongside that class so the helper builds
                                // conditions for MI categories.
                                cfl.SetConditions(PlantMaintenanceTools.GetCategoryChooseFromListConditions(schedule.U_MIClassCode, "MI"));
                            }
                            finally
                            {
                                Memory.ReleaseComObject(cfl);
                                Memory.ReleaseComObject(formDataSource);
                            }
                        }
                        break;
                    case "CFL_HeaderMoCategory":
                        {
                            ISchedule schedule = UdoFactoryClass.CreateDocument("", ObjectTypes.Schedule);
                            schedule.LoadFromForm(form);
                            var formDataSource = form.ChooseFromLists;
                            var cfl = formDataSource.Item(cflEvent.ChooseFromListUID);
                            try
                            {
                                // This is the same as the MI category case, but it uses the header
                                // MO class with "MO".
                                cfl.SetConditions(PlantMaintenanceTools.GetCategoryChooseFromListConditions(schedule.U_MOClassCode, "MO"));
                            }
                            finally
                            {
                                Memory.ReleaseComObject(cfl);
                                Memory.ReleaseComObject(formDataSource);
                            }
                        }
                        break;
                    case "CFL_HeaderMiCode":
                        {
                            // Here the list is fetched before the schedule is loaded, but it is
                            // still released only inside the finally below.
                            var formDataSource = form.ChooseFromLists;
                            var cfl = formDataSource.Item(cflEvent.ChooseFromListUID);
                            ISchedule schedule = UdoFactoryClass.CreateDocument("", ObjectTypes.Schedule);
                            schedule.LoadFromForm(form);
                            try
                            {
                                // Maintainable items are filtered by header class, category and
                                // meter type. The last argument, an MI code, is passed as empty
                                // for the header list.
                                cfl.SetConditions(PlantMaintenanceTools.GetMaintenableItemChooseFromListConditions(schedule.U_MIClassCode, schedule.U_MICategoryCode, schedule.U_MeterType, ""));
                            }
                            finally
                            {
                                Memory.ReleaseComObject(cfl);
                                Memory.ReleaseComObject(formDataSource);
                            }
                        }
                        break;
                    case "CFL_HeaderMoTemplate":
                        {
                            var formDataSource = form.ChooseFromLists;
                            var cfl = formDataSource.Item(cflEvent.ChooseFromListUID);
                            ISchedule schedule = UdoFactoryClass.CreateDocument("", ObjectTypes.Schedule);
                            schedule.LoadFromForm(form);
                            try
                            {
                                // Order templates are filtered by the header MO class and
                                // category, with an empty template argument.
                                cfl.SetConditions(PlantMaintenanceTools.GetMaintenanceOrderTemplateChooseFromListConditions(schedule.U_MOClassCode, schedule.U_MOCategoryCode, ""));
                            }
                            finally
                            {
                                Memory.ReleaseComObject(cfl);
                                Memory.ReleaseComObject(formDataSource);
                            }
                        }
                        break;
                    case "CFL_MeterTypes":
                        {
                            ISchedule schedule = UdoFactoryClass.CreateDocument("", ObjectTypes.Schedule);
                            schedule.LoadFromForm(form);
                            var formDataSource = form.ChooseFromLists;
                            var cfl = formDataSource.Item(cflEvent.ChooseFromListUID);
                            try
                            {
                                // Meter types are filtered by the header MI class, category and MI
                                // code, so choosing an item first narrows the meter types offered.
                                cfl.SetConditions(PlantMaintenanceTools.GetEMTypeChooseFromListConditions(schedule.U_MIClassCode, schedule.U_MICategoryCode, schedule.U_MICode));
                            }
                            finally
                            {
                                Memory.ReleaseComObject(cfl);
                                Memory.ReleaseComObject(formDataSource);
                            }
                        }
                        break;
                    case "CFL_ToolSerialNo":
                        {
                            // Unlike the other cases, this one catches its own errors: it
                            // registers the message and cancels the list, so the exception does
                            // not reach the caller.
                            try
                            {
                                ISchedule schedule = UdoFactoryClass.CreateDocument("", ObjectTypes.Schedule);
                                schedule.LoadFromForm(form);
                                // The tools collection is moved to the clicked row so U_ItemCode
                                // below reads that row's item.
                                schedule.Tools.SetCurrentLine(itemEvent.Row - 1);

                                // A tool row with no item has nothing to pick serials for, so the
                                // list is cancelled and the handler returns; the outer finally
                                // still releases the form and event.
                                if (String.IsNullOrEmpty(schedule.Tools.U_ItemCode))
                                {
                                    SetBubbleEvent(false);
                                    return;
                                }


                                // Items that are not managed by serial number have no serials to
                                // choose, so the list is cancelled here as well.
                                if (!IsItemManagedBySerialNo(schedule.Tools.U_ItemCode))
                                {
                                    SetBubbleEvent(false);
                                    return;
                                }

                                var formDataSource = form.ChooseFromLists;
                                var cfl = formDataSource.Item(cflEvent.ChooseFromListUID);
                                try
                                {
                                    // The list's conditions are first replaced with an empty set,
                                    // which clears any filter from an earlier row before the new
                                    // one is applied.
                                    cfl.SetConditions(new SAPbouiCOM.Conditions());
                                    SAPbouiCOM.Conditions conditions = new SAPbouiCOM.Conditions();

                                    // A single condition keeps only serials whose ItemCode equals
                                    // the row's item. Its one pair of brackets and cr_NONE
                                    // relationship fit a lone condition with nothing joined after
                                    // it.
                                    var itemCondition = conditions.Add();
                                    itemCondition.BracketOpenNum = 1;
                                    itemCondition.Alias = "ItemCode";
                                    itemCondition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                                    itemCondition.CondVal = schedule.Tools.U_ItemCode;
                                    itemCondition.BracketCloseNum = 1;
                                    itemCondition.Relationship = SAPbouiCOM.BoConditionRelationship.cr_NONE;

                                    cfl.SetConditions(conditions);
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(cfl);
                                    Memory.ReleaseComObject(formDataSource);
                                }
                            }
                            catch (Exception e)
                            {
                                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                                SetBubbleEvent(false);
                            }

                        }
                        break;
                    case "CFL_MIsCategoryCode":
                        {
                            ISchedule schedule = UdoFactoryClass.CreateDocument("", ObjectTypes.Schedule);
                            schedule.LoadFromForm(form);
                            var formDataSource = form.ChooseFromLists;
                            var cfl = formDataSource.Item(cflEvent.ChooseFromListUID);
                            // The serviced-items collection is set to the clicked row, so
                            // U_MIClassCode below is that row's class rather than the header's.
                            schedule.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                            try
                            {
                                cfl.SetConditions(PlantMaintenanceTools.GetCategoryChooseFromListConditions(schedule.ServicedMIs.U_MIClassCode, "MI"));
                            }
                            finally
                            {
                                Memory.ReleaseComObject(cfl);
                                Memory.ReleaseComObject(formDataSource);
                            }
                        }
                        break;
                    case "CFL_MOsCategoryCode":
                        {
                            ISchedule schedule = UdoFactoryClass.CreateDocument("", ObjectTypes.Schedule);
                            schedule.LoadFromForm(form);
                            var formDataSource = form.ChooseFromLists;
                            var cfl = formDataSource.Item(cflEvent.ChooseFromListUID);
                            // This reads the row from the same serviced-items collection; the MO
                            // class for the category filter comes from that row.
                            schedule.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                            try
                            {
                                cfl.SetConditions(PlantMaintenanceTools.GetCategoryChooseFromListConditions(schedule.ServicedMIs.U_MOClassCode, "MO"));
                            }
                            finally
                            {
                                Memory.ReleaseComObject(cfl);
                                Memory.ReleaseComObject(formDataSource);
                            }
                        }
                        break;
                    case "CFL_MIsMiCode":
                        {
                            var formDataSource = form.ChooseFromLists;

                            var cfl = formDataSource.Item(cflEvent.ChooseFromListUID);
                            ISchedule schedule = UdoFactoryClass.CreateDocument("", ObjectTypes.Schedule);
                            schedule.LoadFromForm(form);
                            schedule.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);

                            // The code filter is the header MI code only when the row has none of
                            // its own. For example, with an empty row code and header "MI01", it
                            // passes "MI01"; when the row already holds "MI07", it passes "" so
                            // the code does not restrict the list.
                            var MiCode = string.IsNullOrEmpty(schedule.ServicedMIs.U_MICode) ? schedule.U_MICode : "";
                            // Meter type, class and category prefer the row's value and fall back
                            // to the header's when the row's is empty; a row meter type of "" with
                            // header type "T1" gives "T1".
                            var EMType = string.IsNullOrEmpty(schedule.ServicedMIs.U_EMType) ? schedule.U_MeterType : schedule.ServicedMIs.U_EMType;
                            var MIClass = string.IsNullOrEmpty(schedule.ServicedMIs.U_MIClassCode) ? schedule.U_MIClassCode : schedule.ServicedMIs.U_MIClassCode;
                            var MICategory = string.IsNullOrEmpty(schedule.ServicedMIs.U_MICategoryCode) ? schedule.U_MICategoryCode : schedule.ServicedMIs.U_MICategoryCode;
                            try
                            {
                                cfl.SetConditions(PlantMaintenanceTools.GetMaintenableItemChooseFromListConditions(MIClass, MICategory, EMType, MiCode));
                            }
                            finally
                            {
                                Memory.ReleaseComObject(cfl);
                                Memory.ReleaseComObject(formDataSource);
                            }
                        }
                        break;
                    case "CFL_MIsTemplate":
                        {
                            var formDataSource = form.ChooseFromLists;

                            var cfl = formDataSource.Item(cflEvent.ChooseFromListUID);
                            ISchedule schedule = UdoFactoryClass.CreateDocument("", ObjectTypes.Schedule);
                            schedule.LoadFromForm(form);
                            schedule.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);

                            // The template follows the same rule as the MI code above: the header
                            // template is used only when the row has none, and otherwise "" is
                            // passed.
                            var Template = string.IsNullOrEmpty(schedule.ServicedMIs.U_MOTemplate) ? schedule.U_MOTemplate : "";
                            // MO class and category prefer the row's values and fall back to the
                            // header's.
                            var MOClass = string.IsNullOrEmpty(schedule.ServicedMIs.U_MOClassCode) ? schedule.U_MOClassCode : schedule.ServicedMIs.U_MOClassCode;
                            var MOCategory = string.IsNullOrEmpty(schedule.ServicedMIs.U_MOCategoryCode) ? schedule.U_MOCategoryCode : schedule.ServicedMIs.U_MOCategoryCode;
                            try
                            {
                                cfl.SetConditions(PlantMaintenanceTools.GetMaintenanceOrderTemplateChooseFromListConditions(MOClass, MOCategory, Template));
                            }
                            finally
                            {
                                Memory.ReleaseComObject(cfl);
                                Memory.ReleaseComObject(formDataSource);
                            }
                        }
                        break;
                    case "CFL_MIsEmType":
                        {
                            ISchedule schedule = UdoFactoryClass.CreateDocument("", ObjectTypes.Schedule);
                            schedule.LoadFromForm(form);
                            var formDataSource = form.ChooseFromLists;
                            var cfl = formDataSource.Item(cflEvent.ChooseFromListUID);
                            schedule.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                            
                            var MIClass = string.IsNullOrEmpty(schedule.ServicedMIs.U_MIClassCode) ? schedule.U_MIClassCode : schedule.ServicedMIs.U_MIClassCode;
                            var MICategory = string.IsNullOrEmpty(schedule.ServicedMIs.U_MICategoryCode) ? schedule.U_MICategoryCode : schedule.ServicedMIs.U_MICategoryCode;
                            // Here the MI code prefers the row's own value and falls back to the
                            // header's. This differs from the MI code case above, which passes ""
                            // when the row already has a code.
                            var MiCode = string.IsNullOrEmpty(schedule.ServicedMIs.U_MICode) ? schedule.U_MICode : schedule.ServicedMIs.U_MICode;
                            try
                            {
                                
                                // Meter types for the row are filtered by the resolved class,
                                // category and item code, each taken from the row or, when that is
                                // empty, from the header.
                                cfl.SetConditions(PlantMaintenanceTools.GetEMTypeChooseFromListConditions(MIClass, MICategory, MiCode));
                            }
                            finally
                            {
                                Memory.ReleaseComObject(cfl);
                                Memory.ReleaseComObject(formDataSource);
                            }
                        }
                        break;
                }
            }
            finally
            {
                // Released last, after any case's own releases, and on every path out of the
                // switch, including the early returns in the tool serial case.
                Memory.ReleaseComObject(cflEvent);
                Memory.ReleaseComObject(form);
            }
        }

    }
}
