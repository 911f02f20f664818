/*
 * Handles SAP Business One UI item events for forms of type "DORBEFEN_Trade": matrix loads,
 * choose-from-list picks, link and button presses, and combo changes. Handlers that touch data
 * build a trade document through the factory, fill it from the form with LoadFromForm, change
 * fields, then write it back with LoadToForm, so the form carries the state between events. COM
 * objects read from the event or form are released in finally blocks once each handler finishes.
 */
using System;
using System.Collections.Generic;

using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.Core.DI.Tools;
using PostSharp.Patterns.Diagnostics;

using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Trade
{
    [EnableEvent("DORBEFEN_Trade")]
    class TradeEventHandler : ApplicationItemEvent
    {
        public TradeEventHandler()
            : base()
        {
            // Item IDs handed to the base class for validation; "DORBEFEN_TRD2" is the matrix
            // whose qualification lines are edited and linked below.
            ItemsToValidate = new List<string>() {

                "CodeTbx",
                "DescTbx",
                "DORBEFEN_TRD1",
                "DORBEFEN_TRD2"
            };
        }

        [Log]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            DataSource dataSource = form.DataSources;
            UserDataSources userDataSources = dataSource.UserDataSources;

            // The "Load" user data source works as a countdown: while it is positive, each matrix
            // load is cancelled and the count drops by one. For example, a value of "2" blocks the
            // next two loads and leaves "0", so the third load goes through.
            UserDataSource load = userDataSources.Item("Load");

            try
            {
                // A non-numeric value makes the conversion throw, and the empty catch then lets
                // the load go on unchanged.
                int count = Convert.ToInt32(load.ValueEx);
                if (count > 0)
                {
                    SetBubbleEvent(false);
                    load.ValueEx = (--count).ToString();
                }
            }
            catch
            {
            }
            finally
            {
                // Released in reverse order of acquisition, innermost object first.
                Memory.ReleaseComObject(load);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(form);
            }
        }

        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent cfl_event = itemEvent.CFL_Event;
            DataTable dataTable = cfl_event.SelectedObjects;

            try
            {
                // In find mode, or when nothing was picked, no values are written to the form.
                if (form.Mode == BoFormMode.fm_FIND_MODE ||
                    dataTable == null)
                {
                    return;
                }

                DataRows rows = dataTable.Rows;

                try
                {
                    if (rows.Count == 0)
                    {
                        return;
                    }

                    try
                    {
                        //Freeze Screen
                        form.Freeze(true);

                        // Created with an empty key; its content comes entirely from the form in
                        // the next call.
                        ITrade trade = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OTrade);

                        ((UIUDOBean)trade).LoadFromForm(form);

                        switch (cfl_event.ChooseFromListUID)
                        {
                            //Qualifications
                            case "CFLQualifications":

                                // Only the first selected row (index 0) is used, even if several
                                // rows were chosen.
                                string code = dataTable.GetValue("Code", 0).ToString();
                                string desc = dataTable.GetValue("U_Description", 0).ToString();
                                string _class = dataTable.GetValue("U_Class", 0).ToString();

                                if (string.IsNullOrEmpty(code))
                                    return;

                                // The event row is shifted down by one before selecting the line,
                                // so event row 3 selects line index 2.
                                trade.Qualifications.SetCurrentLine(itemEvent.Row - 1);

                                trade.Qualifications.U_QualificationCode = code;
                                trade.Qualifications.U_Description = desc;
                                trade.Qualifications.U_Class = _class;

                                ((UIUDOBean)trade).LoadToForm(form);

                                // Only OK mode is switched to Update mode so the change can be
                                // saved; any other mode, such as Add, is left as it is.
                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;

                                break;

                            //Classes
                            case "CFL_TRClass":

                                string Class_code = dataTable.GetValue("Code", 0).ToString();

                                if (string.IsNullOrEmpty(Class_code))
                                    return;

                                // Sets the header class, unlike the qualifications case, which
                                // writes to the current line.
                                trade.U_Class = Class_code;

                                ((UIUDOBean)trade).LoadToForm(form);

                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;

                                break;

                        }
                    }
                    finally
                    {
                        // Runs even on the early returns inside the switch, so an empty code never
                        // leaves the form frozen.
                        form.Freeze(false);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(rows);
                }
            }
            finally
            {
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(cfl_event);
                Memory.ReleaseComObject(form);
            }
        }

        [Log]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            try
            {

                // Only "ClassLnk" is handled; the event keeps bubbling, so the item's default
                // behaviour still runs.
                switch (itemEvent.ItemUID)
                {
                    case "ClassLnk":

                        ITrade trade = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OTrade);
                        ((UIUDOBean)trade).LoadFromForm(form);

                        // The class form is opened only when the header class on the form is
                        // filled in.
                        if (!string.IsNullOrEmpty(trade.U_Class))
                            FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();

                        break;
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        [Log]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            try
            {
                // Both branches act only on the "DORBEFEN_TRD2" matrix, one for the qualification
                // code column and one for the class column.
                if (itemEvent.ItemUID == "DORBEFEN_TRD2"
                    && itemEvent.ColUID == "QualCode")
                {
                    try
                    {
                        ITrade trade = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OTrade);
                        ((UIUDOBean)trade).LoadFromForm(form);

                        // The pressed row is shifted down by one to pick the matching
                        // qualification line.
                        trade.Qualifications.SetCurrentLine(itemEvent.Row - 1);

                        if (!string.IsNullOrEmpty(trade.Qualifications.U_QualificationCode))
                            FormDispatcher.Dispatch("DORBEFEN_Qual").LoadForm();
                        else
                            return;
                    }
                    finally
                    {
                        // Bubbling is stopped in every case, including the early return for an
                        // empty code, so the default link action never runs for this column.
                        SetBubbleEvent(false);
                    }
                }

                if (itemEvent.ItemUID == "DORBEFEN_TRD2"
                    && itemEvent.ColUID == "Class")
                {
                    try
                    {
                        ITrade trade = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OTrade);
                        ((UIUDOBean)trade).LoadFromForm(form);

                        trade.Qualifications.SetCurrentLine(itemEvent.Row - 1);

                        // The class form opens only for rows that have a class set.
                        if (!string.IsNullOrEmpty(trade.Qualifications.U_Class))
                            FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                    }
                    finally
                    {
                        // As with the code column, the default link action is suppressed even when
                        // no class form is opened.
                        SetBubbleEvent(false);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        [Log]
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Nothing happens unless the selection actually changed.
            if (itemEvent.ItemChanged)
            {
                Form form = itemEvent.CurrentForm;

                try
                {
                    //Freeze Screen
                    form.Freeze(true);

                    //Create Object
                    ITrade trade = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OTrade);
                    ((UIUDOBean)trade).LoadFromForm(form);

                    ((UIUDOBean)trade).LoadToForm(form);
                }
                finally
                {
                    //Unfreeze Screen
                    form.Freeze(false);

                    // The form is unfrozen before it is released, even if loading fails.
                    Memory.ReleaseComObject(form);
                }
            }
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to events raised on the trade form type, the same type named in
            // the class attribute.
            return itemEvent.FormTypeEx == "DORBEFEN_Trade";
        }
    }
}
