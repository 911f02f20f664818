/*
 * Narrows the choose-from-list pickers on a meter reading form, registered under the
 * "DORBEFEN_MeterRead" key, to the codes or orders that fit what is already entered on that form.
 * Before a list opens, a meter reading document is filled from the form, and the list UID decides
 * which query runs through PlantMaintenanceTools.GetData and with which field values. The returned
 * rows become conditions on a key column of that list. When a query returns no rows, the event is
 * stopped and a status bar message names the values that were used. The COM objects taken from the
 * form and the event are released in finally blocks: one per list selector, and an outer one for
 * the event data, the list collection and the form.
 */
using System.Collections.Generic;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MeterRead")]
    class MeterReadingEventHandler : ApplicationItemEvent
    {
        public MeterReadingEventHandler() : base()
        {
            // Four item IDs are listed; the initial capacity of 1 only sizes the backing array,
            // and the list grows as the initializer adds each item.
            ItemsToValidate = new List<string>(1) { "SeriesCmb", "MiCodeTbx", "ValueTbx", "DORBEFEN_MRD1" };
        }
        /// <summary>
        /// Runs before a choose-from-list opens; lists whose UID matches no case pass through with
        /// no conditions set and no bubble change.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The form, the event's list data and the form's list collection are kept in locals so
            // that the outer finally can release each one.
            Form form = itemEvent.CurrentForm;
            var cflEvent = itemEvent.CFL_Event;
            var chooseFromLists = form.ChooseFromLists;

            try
            {
                // The document is created through the factory and loaded from the form, so every
                // filter below reads the values currently shown on the form.
                IMeterReading meterReading = (IMeterReading)Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Meter_Reading);
                ((UIUDOBean)meterReading).LoadFromForm(form);

                // Each case leaves the switch with a break from inside its try, so that case's
                // finally releases its selector before the outer finally runs.
                switch (cflEvent.ChooseFromListUID)
                {
                    //Meter
                    case "CFLMICodes":
                        {
                            // DataSelectorType is set to the list UID only for this list; the
                            // other cases leave it unchanged.
                            DataSelectorType = cflEvent.ChooseFromListUID;
                            var miCodesSelector = chooseFromLists.Item(cflEvent.ChooseFromListUID);
                            try
                            {
                            // An entered physical code takes priority: only MI codes linked to it
                            // are offered, and the broader query below is skipped.
                            if(!string.IsNullOrEmpty(meterReading.U_PhysicalMICode))
                            {
                                var physicalMiCodes = PlantMaintenanceTools.GetData(MeterReadingResources.GetMiCodesWithSpecifiedPhysicalMi,
                                                                                    meterReading.U_PhysicalMICode);
                                if(physicalMiCodes.Count == 0)
                                {
                                    // Example: if U_PhysicalMICode holds a code with no linked
                                    // rows, the count is 0, the bubble flag is set to false and
                                    // the message shows that code, so the list does not open with
                                    // nothing to pick.
                                    SetBubbleEvent(false);
                                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoMiCodesAvailableForSelectedPhysicalMi", 
                                                                                         meterReading.U_PhysicalMICode);
                                    break;
                                }
                                

                                // GetConditions turns the returned rows into conditions on the
                                // "Code" column, so the list shows only those codes.
                                miCodesSelector.SetConditions(PlantMaintenanceTools.GetConditions(physicalMiCodes, "Code"));
                                break;
                            }
                            // With no physical code entered, the rows of GetMiCodesNotInterhited,
                            // a query that takes no parameter, decide what the list offers.
                            var miCodes = PlantMaintenanceTools.GetData(MeterReadingResources.GetMiCodesNotInterhited);
                            if(miCodes.Count == 0)
                            {
                                SetBubbleEvent(false);
                                CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoMiCodesAvailable");
                                break;
                            }
                            miCodesSelector.SetConditions(PlantMaintenanceTools.GetConditions(miCodes, "Code"));
                            break;
                            }
                            finally
                            {
                                // The selector is released on every path through the case,
                                // including the early exits on empty results.
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(miCodesSelector);
                            }
                        }
                    case "CFLMeterTypes":
                        {
                            var emTypesSelector = chooseFromLists.Item(cflEvent.ChooseFromListUID);
                            try
                            {
                                // When both U_PhysicalMICode and U_MICode are filled, only the
                                // physical code is used to filter meter types.
                                if (!string.IsNullOrEmpty(meterReading.U_PhysicalMICode))
                                {
                                    var emTypesWithPhysicalMi = PlantMaintenanceTools.GetData(MeterReadingResources.GetEmTypesWithSpecifiedPhysicalMi,
                                                                                              meterReading.U_PhysicalMICode);
                                    if (emTypesWithPhysicalMi.Count == 0)
                                    {
                                        SetBubbleEvent(false);
                                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoEmTypesAvailableForSelectedPhysicalMiCode",
                                                                                             meterReading.U_PhysicalMICode);
                                        break;
                                    }
                                    
                                    emTypesSelector.SetConditions(PlantMaintenanceTools.GetConditions(emTypesWithPhysicalMi, "Code"));
                                    break;
                                }
                                // Without a physical code, meter types are filtered by U_MICode,
                                // which is passed as the parameter even when it is empty.
                                var emTypesWithSpecifiedMi = PlantMaintenanceTools.GetData(MeterReadingResources.GetEmTypesWithSpecifiedMiCode,
                                                                                           meterReading.U_MICode);
                                // An empty result stops the list and shows a message without any
                                // values, unlike the physical-code branch, which passes the code.
                                if(emTypesWithSpecifiedMi.Count == 0)
                                {
                                    SetBubbleEvent(false);
                                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoEmTypesWhichAreAssignedToAnyMiCode");
                                    break;
                                }
                                emTypesSelector.SetConditions(PlantMaintenanceTools.GetConditions(emTypesWithSpecifiedMi, "Code"));
                                break;
                            }
                            finally
                            {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(emTypesSelector);
                            }
                        }
                    // Four branches are tested in order, most specific first: MI code and meter
                    // type, MI code only, meter type only, then neither. Example: with U_MICode
                    // filled and U_MeterType empty, the first test fails and the second runs
                    // GetPhysicalMiCodesWithSpecifiedMiCode with the MI code alone.
                    case "CFLPhsMICodes":
                        {
                            var physicalMiCodesSelector = chooseFromLists.Item(cflEvent.ChooseFromListUID);
                            try
                            {
                                if(!string.IsNullOrEmpty(meterReading.U_MICode) && !string.IsNullOrEmpty(meterReading.U_MeterType))
                                {
                                    // Both values are passed in the order MI code, then meter
                                    // type, and the message on an empty result uses that same
                                    // order.
                                    var physicalMiCodes = PlantMaintenanceTools.GetData(MeterReadingResources.GetPhysicalMiCodesWithSpecifiedMiCodeAndEmType, 
                                                                                        meterReading.U_MICode,
                                                                                        meterReading.U_MeterType);
                                    if(physicalMiCodes.Count == 0)
                                    {
                                        SetBubbleEvent(false);
                                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoPhysicalMiCodesAvailableForSelectedMiCodeAndEmType",
                                                                                             meterReading.U_MICode, meterReading.U_MeterType);
                                        break;
                                    }
                                    physicalMiCodesSelector.SetConditions(PlantMaintenanceTools.GetConditions(physicalMiCodes, "Code"));
                                    break;
                                }
                                if (!string.IsNullOrEmpty(meterReading.U_MICode))
                                {
                                    var physicalMiCodes = PlantMaintenanceTools.GetData(MeterReadingResources.GetPhysicalMiCodesWithSpecifiedMiCode,
                                                                                        meterReading.U_MICode);
                                    if (physicalMiCodes.Count == 0)
                                    {
                                        SetBubbleEvent(false);
                                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoPhysicalMiCodesAvailableForSelectedMiCode",
                                                                                             meterReading.U_MICode);
                                        break;
                                    }
                                    physicalMiCodesSelector.SetConditions(PlantMaintenanceTools.GetConditions(physicalMiCodes, "Code"));
                                    break;
                                }
                                // Reached only when U_MICode is empty, so the physical codes are
                                // filtered by meter type alone.
                                if (!string.IsNullOrEmpty(meterReading.U_MeterType))
                                {
                                    var physicalMiCodes = PlantMaintenanceTools.GetData(MeterReadingResources.GetPhysicalMiCodesWithSpecifiedEmType,
                                                                                        meterReading.U_MeterType);
                                    if (physicalMiCodes.Count == 0)
                                    {
                                        SetBubbleEvent(false);
                                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoPhysicalMiCodesAvailableForSelectedEmType",
                                                                                             meterReading.U_MeterType);
                                        break;
                                    }                            
                                    physicalMiCodesSelector.SetConditions(PlantMaintenanceTools.GetConditions(physicalMiCodes, "Code"));
                                    break;
                                }
                                // Neither field is filled, so the query without parameters
                                // supplies the physical codes.
                                var physicalMiCodesNotAssigned = PlantMaintenanceTools.GetData(MeterReadingResources.GetPhysicalMiCodes);
                                if (physicalMiCodesNotAssigned.Count == 0)
                                {
                                    SetBubbleEvent(false);
                                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoPhysicalMiCodesWhichAreAssignedToAnyMiCode");
                                    break;
                                }
                                physicalMiCodesSelector.SetConditions(PlantMaintenanceTools.GetConditions(physicalMiCodesNotAssigned, "Code"));
                                break;
                            }
                            finally
                            {
                                // Released after whichever of the four branches ran.
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(physicalMiCodesSelector);
                            }
                        }
                    // Maintenance orders depend on an MI code: when none is entered, the list is
                    // blocked and the user is told to select one first, before any query runs.
                    case "CFLMainOrders":
                        {
                            var orders = chooseFromLists.Item(cflEvent.ChooseFromListUID);
                            try
                            {
                                if(string.IsNullOrEmpty(meterReading.U_MICode))
                                {
                                    SetBubbleEvent(false);
                                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_FirstYouNeedToSelectMICode");
                                    break;
                                }
                                // Only the MI code is passed; the message on an empty result
                                // mentions release status and shows that code.
                                var mainOrders = PlantMaintenanceTools.GetData(MeterReadingResources.GetMaintenanceOrders, 
                                                                               meterReading.U_MICode);
                                if(mainOrders.Count == 0)
                                {
                                    SetBubbleEvent(false);
                                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoMaintenanceOrdersInReleaseStatus",
                                                                                         meterReading.U_MICode);
                                    break;
                                }
                                // Orders are matched on the "DocEntry" column rather than on
                                // "Code".
                                orders.SetConditions(PlantMaintenanceTools.GetConditions(mainOrders, "DocEntry"));
                                break;
                            }
                            finally
                            {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(orders);
                            }
                        }
                }
            }
            finally
            {
                // Runs after any case, and also when an exception leaves the try, so the event
                // data, the list collection and the form are released on every exit.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cflEvent);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(chooseFromLists);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
    }
    
}
