/*
 * Handles item events on the meter reading form. A link pressed in the MICode or MeterType column
 * of matrix DORBEFEN_MRD1 loads the form into a meter reading document, moves to the clicked row
 * and opens the related form. Before a matrix load, a counter in the "Load" user data source is
 * checked, and the load is suppressed while the counter is positive. Clicks route the findings
 * combo, the "1" button in add mode, and the propagate, close and cancel buttons to helper
 * methods. Each handler releases the COM objects it obtained in a finally block.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using DI = CylaLia.Core.DI;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    [EnableEvent("DORBEFEN_MeterRead")]
    partial class MeterReadingEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var myForm = itemEvent.CurrentForm;          
            
            try
            {
                if (itemEvent.ItemUID == "DORBEFEN_MRD1" && itemEvent.ColUID == "MICode")
                {
                    IMeterReading meterReading = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OPLR);
                    (meterReading as UIUDOBean).LoadFromForm(myForm);
                    meterReading.Inheritences.SetCurrentLine(itemEvent.Row-1);
                    // The master data form opens only when the row actually holds a main item
                    // code.
                    if(!string.IsNullOrEmpty(meterReading.Inheritences.U_MICode))
                    FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", meterReading.Inheritences.U_MICode, ObjectTypes.DORBEFEN_OMAI);                
                }

                if (itemEvent.ItemUID == "DORBEFEN_MRD1" && itemEvent.ColUID == "MeterType")
                {
                    IMeterReading meterReading = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OPLR);
                    (meterReading as UIUDOBean).LoadFromForm(myForm);
                    meterReading.Inheritences.SetCurrentLine(itemEvent.Row-1);
                    // The meter type value only decides whether the form opens; the EMType form is
                    // loaded without that value as a key.
                    if(!string.IsNullOrEmpty(meterReading.Inheritences.U_MeterType))
                        FormDispatcher.Dispatch("DORBEFEN_EMType").LoadForm();
                }
            }            	
            finally
            {
                DI.Tools.Memory.ReleaseComObject(myForm);
            }
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var myForm = itemEvent.CurrentForm;
            var dataSources = myForm.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var userDataSource = userDataSources.Item("Load");
            try
            {                
                // A non-numeric or empty value makes Convert.ToInt32 throw, and the empty catch
                // lets the load proceed unchanged.
                int iValue = Convert.ToInt32(userDataSource.ValueEx);
                // With a counter of 2, the next two loads are cancelled, leaving 1 and then 0, and
                // the third load runs.
                if (iValue > 0)
                {
                    SetBubbleEvent(false);
                    userDataSource.ValueEx = ((iValue) - 1).ToString();
                }
            }
            catch
            {
                
            }
            finally
            {
                // Releases the objects in reverse order of acquisition, innermost first.
                DI.Tools.Memory.ReleaseComObject(userDataSource);
                DI.Tools.Memory.ReleaseComObject(userDataSources);
                DI.Tools.Memory.ReleaseComObject(dataSources);
                DI.Tools.Memory.ReleaseComObject(myForm);               
            }          
        }
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
            switch (itemEvent.ItemUID)
            {
                case "FindingCmb":
                    FillFindingsComboBox(form);
                    break;
                case "1":
                    // The "1" button gets extra handling only in add mode.
                    if (form.Mode == BoFormMode.fm_ADD_MODE)
                    {
                        AddMeterReadingDocument(form);
                    }
                    break;
                case "PrpgtBtn":
                    PropagateReadingData(form);
                    break;
                case "CloseBtn":
                    CloseDocument(form);
                    break;
                case "CancelBtn":
                    CancelDocument(form);
                    break;
            }
            }
            finally
            {
                DI.Tools.Memory.ReleaseComObject(form);
            }
        }
    }
}
