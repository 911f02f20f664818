/*
 * Handles UI item events for forms of type "DORBEFEN_MESInspPoint". Pressing the main item link
 * opens the master data form of the main item assigned to the inspection point. The category
 * choose-from-list is filtered by the class currently on the form, and picking a class or a
 * category writes the choice back to the form and moves it from OK to update mode. Each handler
 * builds a fresh inspection point bean from the form's current data, so no state is kept between
 * events. The form and other COM objects a handler takes from the event are released once it is
 * done with them.
 */
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.MESInspectionPoint;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance;

using SAPbouiCOM;

using System;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
    [Core.UI.Attributes.EnableEvent("DORBEFEN_MESInspPoint")]
    internal class MESInspectionPointEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        public MESInspectionPointEventHandler()
        {
        }

        /// <summary>
        /// Reacts only to presses of the "MICodeLnk" item and ignores every other item. If no main
        /// item is assigned, nothing opens.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "MICodeLnk")
                {
                    // Instantiate the UDO bean class that maps the back-end table.
                    IMESInspectionPoint bean = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MESInspectionPoint);

                    // Load current form data to the bean.
                    bean.LoadFromForm(form);

                    // Fecth main item mapped to the inspection point.
                    bean.GetAssignedMI();

                    // Open main item form if found.
                    if (!string.IsNullOrEmpty(bean.DS_MICode))
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", bean.DS_MICode, API.Core.ObjectTypes.MainItem, false);
                }
            }
            finally
            {
                // The release sits in finally so the form reference is freed even when loading the
                // bean or opening the main item form throws.
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Before the list opens, the category list is restricted to categories matching the class
        /// currently on the form. The class list gets no conditions here.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                var cfl_Event = itemEvent.CFL_Event;
                try
                {
                    switch (cfl_Event.ChooseFromListUID)
                    {
                        // This case does nothing, so the class list opens with its own default
                        // conditions.
                        case "CFLClasses":
                            {
                                break;
                            }

                        case "CFLCategories":
                            {
                                var cFLs = form.ChooseFromLists;
                                var oCFL = cFLs.Item(cfl_Event.ChooseFromListUID);
                                try
                                {
                                    IMESInspectionPoint bean = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MESInspectionPoint);
                                    bean.LoadFromForm(form);
                                    // The conditions come from the form's current U_Class together
                                    // with the fixed value "MP". A class changed on the form but
                                    // not yet saved is still used, because the bean is loaded from
                                    // the form and not from the database.
                                    oCFL.SetConditions(PlantMaintenanceTools.GetCategoryChooseFromListConditions(bean.U_Class, "MP"));
                                }
                                finally
                                {
                                    // Releases the list before the collection it came from, which
                                    // is the reverse of the order they were taken.
                                    Core.DI.Tools.Memory.ReleaseComObject(oCFL);
                                    Core.DI.Tools.Memory.ReleaseComObject(cFLs);
                                }

                                break;
                            }
                    }
                }
                finally
                {
                    Core.DI.Tools.Memory.ReleaseComObject(cfl_Event);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                {
                    // Rethrows unchanged, so the original stack trace is kept. The catch does no
                    // other work.
                    throw;
                }
            }
        }

        /// <summary>
        /// After a selection, only the first row of the selected objects is read. Any further
        /// selected rows are ignored.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                var cfl_Event = itemEvent.CFL_Event;
                try
                {
                    var dataTable = cfl_Event.SelectedObjects;
                    try
                    {
                        switch (cfl_Event.ChooseFromListUID)
                        {
                            case "CFLClasses":
                                {
                                    // A null selection leaves the form untouched.
                                    if (dataTable is null)
                                        break;
                                    ;
                                    IMESInspectionPoint bean = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MESInspectionPoint);
                                    bean.LoadFromForm(form);
                                    // This reads the "Code" column of row 0. An empty code skips
                                    // the update, so the form and its mode stay as they were.
                                    var classCode = dataTable.GetValue("Code", 0).ToString();
                                    if (!string.IsNullOrEmpty(classCode))
                                    {
                                        bean.U_Class = classCode;
                                        bean.U_Category = ""; // Clear the category field when change the class
                                        bean.LoadToForm(form);
                                        // Only OK mode is switched to update, so the edit is seen
                                        // as a pending change. Add and find modes are left as they
                                        // are.
                                        if (form.Mode == BoFormMode.fm_OK_MODE)
                                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }

                                    break;
                                }

                            case "CFLCategories":
                                {
                                    if (dataTable is null)
                                        break;
                                    ;
                                    IMESInspectionPoint bean = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MESInspectionPoint);
                                    bean.LoadFromForm(form);
                                    var categoryCode = dataTable.GetValue("Code", 0).ToString();
                                    if (!string.IsNullOrEmpty(categoryCode))
                                    {
                                        // The class is taken from the chosen category's
                                        // U_ClassCode so the class and category stay consistent.
                                        // For example, picking a category whose U_ClassCode is "A"
                                        // while the form shows class "B" sets the class to "A".
                                        bean.U_Class = dataTable.GetValue("U_ClassCode", 0).ToString();
                                        bean.U_Category = categoryCode;
                                        bean.LoadToForm(form);
                                        if (form.Mode == BoFormMode.fm_OK_MODE)
                                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }

                                    break;
                                }
                        }
                    }
                    finally
                    {
                        // Releases are in the reverse order of acquisition, and they run whichever
                        // case ran, even after an exception.
                        Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                        Core.DI.Tools.Memory.ReleaseComObject(cfl_Event);
                        Core.DI.Tools.Memory.ReleaseComObject(form);
                    }
                }
                catch (Exception ex)
                {
                    {
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Only takes the form from the event and releases it. No validation work is done here.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            Core.DI.Tools.Memory.ReleaseComObject(form);
        }

        /// <summary>
        /// Routes events to this handler only when FormTypeEx exactly matches
        /// "DORBEFEN_MESInspPoint". The comparison is ordinal and case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref Core.UI.Events.PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_MESInspPoint";
        }
    }
}
