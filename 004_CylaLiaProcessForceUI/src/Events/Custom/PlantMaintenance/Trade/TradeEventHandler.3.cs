/*
 * Reacts to SAP Business One UI events on forms whose FormTypeEx is "DORBEFEN_Trade": matrix
 * loads, choose-from-list picks, button presses, matrix link arrows and combo selections. Most
 * handlers build an empty ITrade document from UdoFactoryClass and fill it from the form with
 * LoadFromForm. They then read or change it, and some write it back with LoadToForm. Every COM
 * object taken from the event is released in a finally block. "Before" handlers call
 * SetBubbleEvent(false) to stop the client's own handling of the event.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Trade
{
    [EnableEvent("DORBEFEN_Trade")]
    class TradeEventHandler : ApplicationItemEvent
    {
        public TradeEventHandler()
        {
            // Hands the base class the IDs of two form fields and the two DORBEFEN_TRD items that
            // it should validate.
            ItemsToValidate = new List<string>(1);
            ItemsToValidate.Add("CodeTbx");
            ItemsToValidate.Add("DescTbx");
            ItemsToValidate.Add("DORBEFEN_TRD1");
            ItemsToValidate.Add("DORBEFEN_TRD2");
        }

        /// <summary>
        /// The "Load" user data source works as a countdown. While it holds a positive number, each
        /// matrix load is cancelled and the number drops by one. For example, "2" suppresses two
        /// loads (2→1, 1→0), and the third load goes ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form oForm = itemEvent.CurrentForm;
                DataSources oDataSources = oForm.DataSources;
                UserDataSources oUserSources = oDataSources.UserDataSources;
                UserDataSource oUDS = oUserSources.Item("Load");


                try
                {
                    // An empty or non-numeric value makes Convert throw, and the empty catch
                    // swallows it, so the load then proceeds normally.
                    int i = Convert.ToInt32(oUDS.ValueEx);

                    if (i > 0)
                    {
                        SetBubbleEvent(false);
                        oUDS.ValueEx = (i - 1).ToString();
                    }
                }
                catch
                { }
                finally
                {
                    // Released in reverse order of acquisition, from the leaf data source back up
                    // to the form.
                    Memory.ReleaseComObject(oUDS);
                    Memory.ReleaseComObject(oUserSources);
                    Memory.ReleaseComObject(oDataSources);
                    Memory.ReleaseComObject(oForm);
                }
            }
            catch (System.Exception) { throw; }
        }

        /// <summary>
        /// Copies the first selected row of a choose-from-list into the Trade document. It does
        /// nothing in find mode, when nothing is selected, or when the selection has no rows.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form oForm = itemEvent.CurrentForm;
                IChooseFromListEvent oCFLEvent = itemEvent.CFL_Event;
                DataTable oSelectedData = oCFLEvent.SelectedObjects;
                try
                {
                    if (oForm.Mode == BoFormMode.fm_FIND_MODE)
                        return;
                    if (oSelectedData == null)
                        return;
                    DataRows rows = oSelectedData.Rows;
                    try
                    {
                        if (rows.Count == 0)
                            return;
                        try
                        {
                            // The form stays frozen while the document is reloaded and written
                            // back, and the inner finally always unfreezes it, including on the
                            // early returns below.
                            oForm.Freeze(true);
                            // The blank document is filled from the form first, so the edit lands
                            // on the current form state and LoadToForm writes everything back
                            // together.
                            ITrade Trd = (ITrade)UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
                            (Trd as UIUDOBean).LoadFromForm(oForm);

                            switch (oCFLEvent.ChooseFromListUID)
                            {
                                case "CFLQualifications":
                                    // Only row 0 of the selection is read, so any further selected
                                    // rows are ignored.
                                    string selected_Code = oSelectedData.GetValue("Code", 0).ToString();
                                    string selected_Desc = oSelectedData.GetValue("U_Description", 0).ToString();
                                    string selected_Class = oSelectedData.GetValue("U_Class", 0).ToString();
                                    // An empty code leaves the form untouched. The finally blocks
                                    // still unfreeze it and release the COM objects.
                                    if (string.IsNullOrEmpty(selected_Code))
                                        return;

                                    Trd.Qualifications.SetCurrentLine(itemEvent.Row - 1);
                                    Trd.Qualifications.U_QualificationCode = selected_Code;
                                    Trd.Qualifications.U_Description = selected_Desc;
                                    Trd.Qualifications.U_Class = selected_Class;

                                    (Trd as UIUDOBean).LoadToForm(oForm);

                                    // A value written by code does not move the form out of OK
                                    // mode. Switching to update mode marks the record as changed
                                    // so it can be saved.
                                    if (oForm.Mode == BoFormMode.fm_OK_MODE)
                                    {
                                        oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                    break;
                                // This list sets the class on the Trade header rather than on a
                                // qualification line.
                                case "CFL_TRClass":
                                    string selected_Code2 = oSelectedData.GetValue("Code", 0).ToString();
                                    if (string.IsNullOrEmpty(selected_Code2))
                                        return;

                                    Trd.U_Class = selected_Code2;

                                    (Trd as UIUDOBean).LoadToForm(oForm);
                                    if (oForm.Mode == BoFormMode.fm_OK_MODE)
                                    {
                                        oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                    break;

                                default: break;
                            }
                        }
                        finally
                        {
                            oForm.Freeze(false);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(rows);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(oSelectedData);
                    Memory.ReleaseComObject(oCFLEvent);
                    Memory.ReleaseComObject(oForm);
                }
            }
            catch (System.Exception) { throw; }
        }

        /// <summary>
        /// Pressing "ClassLnk" loads the "DORBEFEN_Class" form only when the header class is
        /// filled. The bubble flag is left alone, so the press is still handled normally
        /// afterwards.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form oForm = itemEvent.CurrentForm;
                try
                {
                    switch (itemEvent.ItemUID)
                    {
                        case "ClassLnk":
                            ITrade Trd = (ITrade)UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
                            (Trd as UIUDOBean).LoadFromForm(oForm);

                            if (string.IsNullOrEmpty(Trd.U_Class))
                                return;

                            FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                            break;

                        default:break;
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(oForm);
                }
            }
            catch (System.Exception) { throw; }
        }

        /// <summary>
        /// Covers link arrows in the QualCode and Class columns of the DORBEFEN_TRD2 matrix. For
        /// each column, the line of the clicked row is read and the related form is loaded only
        /// when that line's value is non-empty.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form oForm = itemEvent.CurrentForm;
                try
                {
                    if (itemEvent.ItemUID == "DORBEFEN_TRD2" && itemEvent.ColUID == "QualCode")
                    {
                        try
                        {
                            ITrade Trd = (ITrade)UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
                            (Trd as UIUDOBean).LoadFromForm(oForm);

                            Trd.Qualifications.SetCurrentLine(itemEvent.Row - 1);

                            if (string.IsNullOrEmpty(Trd.Qualifications.U_QualificationCode))
                                return;

                            FormDispatcher.Dispatch("DORBEFEN_Qual").LoadForm();
                        }
                        finally
                        {
                            // Runs in finally, so the client's default link action is cancelled
                            // for these two columns even when the value is empty or loading
                            // throws.
                            SetBubbleEvent(false);
                        }                        
                    }

                    if (itemEvent.ItemUID == "DORBEFEN_TRD2" && itemEvent.ColUID == "Class")
                    {
                        try
                        {
                            ITrade Trd = (ITrade)UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
                            (Trd as UIUDOBean).LoadFromForm(oForm);

                            Trd.Qualifications.SetCurrentLine(itemEvent.Row - 1);

                            if (string.IsNullOrEmpty(Trd.Qualifications.U_Class))
                                return;

                            FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                        }
                        finally
                        {
                            SetBubbleEvent(false);
                        }
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(oForm);
                }
            }
            catch (System.Exception) { throw; }
        }

        /// <summary>
        /// Runs only when the combo value actually changed. It rebuilds the document from the form
        /// and writes it straight back to the form under freeze.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged)
                {
                    Form oForm = itemEvent.CurrentForm;
                    try
                    {
                        oForm.Freeze(true);
                        ITrade Trd = (ITrade)UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
                        (Trd as UIUDOBean).LoadFromForm(oForm);
                        (Trd as UIUDOBean).LoadToForm(oForm);
                    }
                    finally
                    {
                        oForm.Freeze(false);
                        Memory.ReleaseComObject(oForm);
                    }
                }
            }
            catch (System.Exception) { throw; }
        }

        /// <summary>
        /// Returns true only for forms whose FormTypeEx equals "DORBEFEN_Trade", the same ID named
        /// in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                bool formIsSupported = itemEvent.FormTypeEx == "DORBEFEN_Trade";
                return formIsSupported;
            }
            catch (System.Exception) { throw; }
        }
    }
}
