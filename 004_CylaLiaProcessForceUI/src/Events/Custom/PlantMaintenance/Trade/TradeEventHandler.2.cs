/*
 * Handles UI events on the trade form. It cancels matrix loads while a "Load" counter is above
 * zero, and writes choose-from-list picks into the trade document. It also opens the class or
 * qualification forms from link presses, and rewrites the form after a combo change. Each handler
 * builds a new trade document from the UDO factory, fills it with LoadFromForm, edits it, and
 * writes it back with LoadToForm, so no state is kept between events. COM objects taken from the
 * event are released in finally blocks. Form.Freeze brackets every rewrite.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade;


namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Trade
{
    [EnableEvent("DORBEFEN_Trade")]
    class TradeEventHandler : ApplicationItemEvent
    {
        public TradeEventHandler()
        {
            // After these adds the inherited ItemsToValidate list holds four UIDs: the code and
            // description items and both trade matrices.
            ItemsToValidate = new System.Collections.Generic.List<string>(1);
            ItemsToValidate.Add("CodeTbx");
            ItemsToValidate.Add("DescTbx");
            ItemsToValidate.Add("DORBEFEN_TRD1");
            ItemsToValidate.Add("DORBEFEN_TRD2");
        }

        /// <summary>
        /// Uses the "Load" user data source as a countdown of matrix loads to cancel. With a value
        /// of "2", the first two loads are cancelled as the value drops to "1" and then "0", and
        /// the third load goes through.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form Form = itemEvent.CurrentForm;
                var dataSources = Form.DataSources;
                var userDataSources = dataSources.UserDataSources;
                var userDataSource = userDataSources.Item("Load");

                try
                {
                    // If the value cannot be parsed as an integer, the empty catch below swallows
                    // the error and the load goes ahead.
                    var load = Convert.ToInt32(userDataSource.ValueEx);

                    if (load > 0)
                    {
                        // Passing false to SetBubbleEvent cancels this before-event so the matrix
                        // load does not run.
                        SetBubbleEvent(false);
                        userDataSource.ValueEx = (load - 1).ToString();
                    }
                }
                catch
                {
                    // ignored
                }
                finally
                {
                    // Releases are done in reverse order of acquisition, from the data source back
                    // up to the form.
                    Memory.ReleaseComObject(userDataSource);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(Form);
                }
            }
            catch (Exception ex)
            {
                // A bare throw rethrows the exception with its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Copies the first selected row of a choose-from-list into the trade. Nothing happens in
        /// find mode or when no rows were selected.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form Form = itemEvent.CurrentForm;

                var cflEvent = itemEvent.CFL_Event;
                var selectedObjects = cflEvent.SelectedObjects;
                try
                {
                    // In find mode the fields hold search criteria, so picks are not written into
                    // the document there.
                    if (Form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE && selectedObjects != null)
                    {
                        var selectedObjectsRows = selectedObjects.Rows;
                        try
                        {
                            if (selectedObjectsRows.Count > 0)
                            {
                                try
                                {
                                    Form.Freeze(true);
                                    // The document is rebuilt from the current form contents so
                                    // that the LoadToForm call below writes back every field, not
                                    // only the picked one.
                                    var trade = (ITrade)UdoFactoryClass.CreateDocument("", ObjectTypes.TradeUDO);
                                    trade.LoadFromForm(Form);
                                    switch (cflEvent.ChooseFromListUID)
                                    {
                                        case "CFLQualifications":
                                            // Only row 0 of the selection is read, even if several
                                            // rows were chosen.
                                            string code = selectedObjects.GetValue("Code", 0).ToString();
                                            string desc = selectedObjects.GetValue("U_Description", 0).ToString();
                                            string cl = selectedObjects.GetValue("U_Class", 0).ToString();

                                            if (!string.IsNullOrEmpty(code))
                                            {
                                                // Matrix rows are numbered from one and document
                                                // lines from zero, so a pick on matrix row 3 edits
                                                // line index 2.
                                                trade.Qualifications.SetCurrentLine(itemEvent.Row - 1);
                                                trade.Qualifications.U_QualificationCode = code;
                                                trade.Qualifications.U_Description = desc;
                                                trade.Qualifications.U_Class = cl;

                                                trade.LoadToForm(Form);
                                                // Moving an OK-mode form to update mode marks it as
                                                // changed so the new values can be saved.
                                                if (Form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                                    Form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                            }
                                            break;
                                        // This choose-from-list fills the trade's own class rather
                                        // than a qualification line.
                                        case "CFL_TRClass":
                                            string classCode = selectedObjects.GetValue("Code", 0).ToString();

                                            if (!string.IsNullOrEmpty(classCode))
                                            {
                                                trade.U_Class = classCode;

                                                trade.LoadToForm(Form);
                                                if (Form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                                    Form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                            }
                                            break;
                                        default:
                                            break;
                                    }

                                }
                                finally
                                {
                                    // Unfreezing in finally keeps the form from staying frozen if
                                    // any step above throws.
                                    Form.Freeze(false);
                                }
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(selectedObjectsRows);
                        }
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(selectedObjects);
                    Memory.ReleaseComObject(cflEvent);
                    Memory.ReleaseComObject(Form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// When the ClassLnk item is pressed and the trade has a class, opens the Class form. The
        /// event is not cancelled here.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form Form = itemEvent.CurrentForm;
                try
                {
                    if (itemEvent.ItemUID == "ClassLnk")
                    {
                        var trade = (ITrade)UdoFactoryClass.CreateDocument("", ObjectTypes.TradeUDO);
                        trade.LoadFromForm(Form);
                        // The trade is read from the form only to check that a class is set, so an
                        // empty class opens nothing.
                        if (!string.IsNullOrEmpty(trade.U_Class))
                        {
                            var form = FormDispatcher.Dispatch("DORBEFEN_Class");
                            form.LoadForm();
                        }
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(Form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Handles link arrows in the qualification matrix "DORBEFEN_TRD2". The QualCode column opens
        /// the Qualification screen and the Class column opens the Class screen.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form Form = itemEvent.CurrentForm;
                try
                {
                    // Both branches read the qualification line under the pressed row, using the
                    // same row-minus-one mapping as the choose-from-list handler.
                    if (itemEvent.ItemUID == "DORBEFEN_TRD2" && itemEvent.ColUID == "QualCode")
                    {
                        try
                        {
                            var trade = (ITrade)UdoFactoryClass.CreateDocument("", ObjectTypes.TradeUDO);
                            trade.LoadFromForm(Form);
                            trade.Qualifications.SetCurrentLine(itemEvent.Row - 1);

                            if (!string.IsNullOrEmpty(trade.Qualifications.U_QualificationCode))
                            {
                                var form = FormDispatcher.Dispatch("DORBEFEN_Qual");
                                form.LoadForm();
                            }
                        }
                        finally
                        {
                            // Because this sits in finally, the default link action is cancelled
                            // for this column even when the code is empty or loading fails.
                            SetBubbleEvent(false);
                        }
                    }
                    // This is a separate if rather than else-if, but the column UID cannot equal
                    // both names, so at most one branch runs.
                    if (itemEvent.ItemUID == "DORBEFEN_TRD2" && itemEvent.ColUID == "Class")
                    {
                        try
                        {
                            var trade = (ITrade)UdoFactoryClass.CreateDocument("", ObjectTypes.TradeUDO);
                            trade.LoadFromForm(Form);
                            trade.Qualifications.SetCurrentLine(itemEvent.Row - 1);

                            if (!string.IsNullOrEmpty(trade.Qualifications.U_Class))
                            {
                                var form = FormDispatcher.Dispatch("DORBEFEN_Class");
                                form.LoadForm();
                            }
                        }
                        finally
                        {
                            // Cancelled unconditionally for the same reason as the qualification
                            // column above.
                            SetBubbleEvent(false);
                        }
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(Form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// After a combo box value changes, rewrites the form from a document loaded from it.
        /// Whatever LoadFromForm and LoadToForm derive from the new value is shown again.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Events where the selection did not change are ignored, so the form is not
                // rewritten needlessly.
                if (itemEvent.ItemChanged)
                {
                    SAPbouiCOM.Form Form = itemEvent.CurrentForm;
                    try
                    {
                        Form.Freeze(true);
                        var trade = (ITrade)UdoFactoryClass.CreateDocument("", ObjectTypes.TradeUDO);
                        trade.LoadFromForm(Form);
                        // The form is frozen during this write-back so it is drawn once instead of
                        // after every field change.
                        trade.LoadToForm(Form);
                    }
                    finally
                    {
                        Form.Freeze(false);
                        Memory.ReleaseComObject(Form);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Only events from forms of type "DORBEFEN_Trade" reach this handler.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // The comparison is ordinal and case-sensitive.
                return (itemEvent.FormTypeEx == "DORBEFEN_Trade");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
