/*
 * Responds to combo-box selections, button presses and form loads on meter reading forms by
 * passing form data through a meter reading document object. Each handler gets that object from
 * the factory, fills it from the form with LoadFromForm, changes it where needed, and writes it
 * back with LoadToForm. COM objects taken from the form are released in finally blocks, and the
 * form is frozen during the button-press and form-load updates.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MeterReading;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    
    
    /// <summary>
    /// Handles item events only for forms of type DORBEFEN_MeterRead.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MeterRead")]
    class MeterReadingEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // In view or find mode, picking a series or a finding leaves the form as it is.
                if (form.Mode == BoFormMode.fm_VIEW_MODE || form.Mode == BoFormMode.fm_FIND_MODE)
                    return;
                switch (itemEvent.ItemUID)
                {
                    case "SeriesCmb":
                        var items = form.Items;
                        var seriesBoxItem = items.Item("SeriesCmb");
                        var seriesBox = seriesBoxItem.Specific as SAPbouiCOM.ComboBox;
                        var selectedValue = seriesBox.Selected;
                        try
                        {
                            string selSeriesValue = selectedValue.Value;
                            var udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OMeterRead) as API.Documents.PlantMaintenance.MeterReading.IMeterReading;
                            udo.LoadFromForm(form);
                            int series = 0;
                            // If the selected value is not an integer, such as "abc", TryParse
                            // leaves series at 0, and that 0 is used for the number lookup below.
                            int.TryParse(selSeriesValue, out series);
                            udo.Series = series;
                            var docNumTbxItem = items.Item("DocNumTbx");
                            var docNumTbx = docNumTbxItem.Specific as SAPbouiCOM.EditText;
                            try
                            {
                                // The number is looked up for udo.Series, so the series must be
                                // assigned first; it is written into DocNumTbx before LoadToForm
                                // runs.
                                docNumTbx.Value = DocumentSeriesTools.GetNextDocumentNumber("DORBEFEN_MeterRead", udo.Series).ToString();
                            }
                            finally
                            {
                                // The text box is released before the item that returned it, which
                                // is the reverse of the order they were obtained.
                                Memory.ReleaseComObject(docNumTbx);
                                Memory.ReleaseComObject(docNumTbxItem);
                            }
                            udo.LoadToForm(form);
                        }
                        finally
                        {
                            // These are released from the innermost object out to the Items
                            // collection, even if reading or loading fails.
                            Memory.ReleaseComObject(selectedValue);
                            Memory.ReleaseComObject(seriesBox);
                            Memory.ReleaseComObject(seriesBoxItem);
                            Memory.ReleaseComObject(items);
                        }

                        break;
                    case "FindingCmb":

                        var template = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OMeterRead) as API.Documents.PlantMaintenance.MeterReading.IMeterReading;
                        template.LoadFromForm(form);
                        (template as API.Documents.PlantMaintenance.MeterReading.MeterReading).SetTemplateMaintenanceOrderProperties();
                        template.LoadToForm(form);
                        break;


                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }
        
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
            switch (itemEvent.ItemUID)
            {
                case "CalcBtn":
                    form.Freeze(true);

                    // InheritTab is selected while the form is frozen, so the calculated values
                    // show on that folder once the freeze is lifted.
                    MeterReadingForm.SelectFolder(form, "InheritTab");
                    try
                    {
                        var udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OMeterRead) as API.Documents.PlantMaintenance.MeterReading.IMeterReading;
                        udo.LoadFromForm(form);
                        (udo as API.Documents.PlantMaintenance.MeterReading.MeterReading).CalculateMeterReadingData();
                        udo.LoadToForm(form);
                        // Moving from OK to update mode marks the form as changed, so the
                        // recalculated values can be saved; forms in add mode are left as they
                        // are.
                        if (form.Mode == BoFormMode.fm_OK_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        
                        // Control states are set last, after the new values are already on the
                        // form.
                        API.Documents.PlantMaintenance.MeterReading.MeterReading.UISetFormControls(form, udo);
                    }
                    catch (Exception e)
                    {
                        
                        // A failed calculation is shown as a short status-bar error instead of
                        // being rethrown.
                        ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                         // Unfreezing happens in finally, so a failed calculation still leaves the
                         // form redrawable.
                         form.Freeze(false);
                    }

                    break;

            }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
           
            Form form = itemEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                // Only new documents are passed through the document object here. With no change
                // between LoadFromForm and LoadToForm, any value the object sets while loading is
                // written to the form.
                if (form.Mode == BoFormMode.fm_ADD_MODE)
                {

                    var udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OMeterRead) as API.Documents.PlantMaintenance.MeterReading.IMeterReading;
                    udo.LoadFromForm(form);
                    udo.LoadToForm(form);
                }
            }
            finally
            { 
                // The freeze is lifted before the form is released, even if loading throws.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
    }
}
