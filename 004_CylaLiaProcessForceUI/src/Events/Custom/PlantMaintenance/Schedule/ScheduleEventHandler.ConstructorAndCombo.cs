/*
 * Handles events on the plant maintenance schedule form. The constructor lists the item IDs to
 * validate and prepares the resize and restore helpers from the form's XML layout. Matrix loads
 * can be suppressed by a countdown held in the "Load" user data source. Combo changes either
 * reload the material and tool lists for the chosen template line, or rebuild an ISchedule
 * document from the form to check frequency and warning constraints. Every COM object taken from
 * the form is released in a finally block.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    partial class ScheduleEventHandler : ApplicationItemEvent
    {
        public ScheduleEventHandler() : base()
        {
            CurrentTemplateRowNo = -1;
            ItemsToValidate = new List<string>(1);
            ItemsToValidate.Add("CodeTbx");
            ItemsToValidate.Add("MiCodeTbx");
            ItemsToValidate.Add("MetTypeTbx");
            ItemsToValidate.Add("DORBEFEN_PMS1");
            ItemsToValidate.Add("DORBEFEN_PMS2");
            ItemsToValidate.Add("DORBEFEN_PMS3");
            ItemsToValidate.Add("DORBEFEN_PMS4");
            ItemsToValidate.Add("DORBEFEN_PMS5");
            ItemsToValidate.Add("DORBEFEN_PMS6");
            ItemsToValidate.Add("DORBEFEN_PMS7");
            ItemsToValidate.Add("DORBEFEN_PMS8");
            ItemsToValidate.Add("DORBEFEN_PMS9");
            ItemsToValidate.Add("CT_PFPMS10");
            ItemsToValidate.Add("CT_PFPMS11");
            CurrentTemplateRowNo = -1;
            // The layout path is built from the process's current working directory, so it
            // resolves only when that directory holds the UI folder.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/PlantMaintenance/Schedule/ScheduleForm.xml");
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }


        /// <summary>
        /// Uses "Load" as a counter of matrix loads to cancel. For example, a value of "2" cancels
        /// this load and stores "1", the next load is cancelled and stores "0", and later loads go
        /// through. If the value isn't a number, Convert throws and the empty catch lets the event
        /// proceed unchanged.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var ds = form.DataSources;
            var userDataSources = ds.UserDataSources;
            var loadUds = userDataSources.Item("Load");
            try
            {
                var load = Convert.ToInt32(loadUds.ValueEx);
                if (load > 0)
                {
                    base.SetBubbleEvent(false);
                    loadUds.ValueEx = (load - 1).ToString();
                }
            }
            catch
            {

            }
            finally
            {
                // The data source objects are released in the reverse of the order they were
                // fetched, and the form is released too, because this method took it from the
                // event.
                Memory.ReleaseComObject(loadUds);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Returns the template line number held in "RTempMO", or -1 when it is empty. Text that
        /// isn't a number throws to the caller. The form belongs to the caller, so only the data
        /// source objects are released here.
        /// </summary>
        int GetCurrentTemplateLineNo(Form form)
        {
            var ds = form.DataSources;
            var userDataSources = ds.UserDataSources;
            var rTempMO = userDataSources.Item("RTempMO");
            try
            {
                if (String.IsNullOrEmpty(rTempMO.ValueEx))
                {
                    return -1;
                }

                return Convert.ToInt32(rTempMO.ValueEx);
            }
            finally
            {
                Memory.ReleaseComObject(rTempMO);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(ds);
            }
        }


        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // Only real value changes are handled, so re-selecting the same entry does
                // nothing.
                if (itemEvent.ItemChanged)
                {
                    switch (itemEvent.ItemUID)
                    {
                        case "RTempMoCmb":
                            try
                            {
                                // Freezing stops the form redrawing between the material and tool
                                // loads. The finally block unfreezes it even if a load throws.
                                form.Freeze(true);
                                // When no template line is selected this is -1, and that value is
                                // passed to both loaders.
                                var ltNumber = GetCurrentTemplateLineNo(form);
                                LoadMaterial(form, ltNumber);
                                LoadTools(form, ltNumber);
                            }
                            finally
                            {
                                form.Freeze(false);
                            }
                            break;
                        case "DORBEFEN_PMS1":
                            switch (itemEvent.ColUID)
                            {
                                case "PeEveryTyp":
                                case "FreqWarTyp":
                                    form.Freeze(true);
                                    try
                                    {
                                        ISchedule udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Schedule);
                                        udo.LoadFromForm(form, true);
                                        udo.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                                        udo.ServicedMIs.CheckFrequencyWarningConstraints();
                                        udo.ServicedMIs.CalculateTriggerAndRequredDate(false);
                                        // The recalculated trigger and required dates are written
                                        // back to the form only when the constraint check and the
                                        // calculation do not throw.
                                        udo.LoadToForm(form);
                                    }
                                    catch (Exception e)
                                    {
                                        // Any failure is shown on the status bar and stops the
                                        // event from bubbling further.
                                        ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                        base.SetBubbleEvent(false);
                                    }
                                    finally
                                    {
                                        form.Freeze(false);
                                    }
                                    break;

                            }
                            break;
                        // These header-level combos only run the constraint check. Nothing is
                        // written back to the form, so the check's only visible effect is the
                        // error path when it throws.
                        case "PEveryTCmb":
                        case "FWarnTCmb":
                            form.Freeze(true);
                            try
                            {
                                ISchedule udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Schedule);
                                udo.LoadFromForm(form);
                                udo.CheckFrequencyWarningConstraints();
                            }
                            catch (Exception e)
                            {
                                ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                base.SetBubbleEvent(false);
                            }
                            finally
                            {
                                form.Freeze(false);
                            }
                            break;

                    }
                }
            }
            finally
            {
                // The form taken from the event is released on every path, including after a
                // caught exception.
                Memory.ReleaseComObject(form);
            }
        }
    }
}
