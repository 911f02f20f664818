/*
 * Handles item events on forms of type "DORBEFEN_Trade". It holds back matrix loads while a "Load"
 * counter is positive, copies choose-from-list picks into the trade document, opens the linked
 * class and qualification forms, and redraws the form after a combo change. Each handler reads the
 * form into a fresh ITrade bean with LoadFromForm and works on that bean. Handlers that change
 * data write the whole bean back with LoadToForm. COM objects taken from the event are released in
 * finally blocks, even on early return.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Trade
{
    [EnableEvent("DORBEFEN_Trade")]
    class TradeEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public TradeEventHandler() : base()
        {
            // Fills the base class's ItemsToValidate list with four item IDs of this form; the
            // list grows past its starting capacity of one as items are added.
            ItemsToValidate = new List<string>(1);
            ItemsToValidate.Add("CodeTbx");
            ItemsToValidate.Add("DescTbx");
            ItemsToValidate.Add("DORBEFEN_TRD1");
            ItemsToValidate.Add("DORBEFEN_TRD2");
        }

        /// <summary>
        /// Uses the form's "Load" user data source as a countdown of matrix loads to cancel. For
        /// example, with "2" the next two loads are cancelled (value goes to "1", then "0") and the
        /// third one runs.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            {
                var form = itemEvent.CurrentForm;
                var dataSources = form.DataSources;
                var userDataSources = dataSources.UserDataSources;
                var loadUserDataSource = userDataSources.Item("Load");

                try
                {
                    // A value Convert.ToInt32 cannot parse throws here; the empty catch then lets
                    // the load go ahead and leaves the counter as it is.
                    int loadCount = Convert.ToInt32(loadUserDataSource.ValueEx);

                    if (loadCount > 0)
                    {
                        // Cancels the default load for this event only; the decrement below makes
                        // sure later loads are not blocked forever.
                        SetBubbleEvent(false);
                        loadUserDataSource.ValueEx = (loadCount - 1).ToString();
                    }
                }
                catch
                {
                    // ignore
                }
                finally
                {
                    // Releases the objects in reverse order of how they were obtained, each child
                    // before the object it came from.
                    Memory.ReleaseComObject(loadUserDataSource);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Puts the first selected row of a choose-from-list into the trade document, then writes
        /// the document back to the form.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            {
                var form = itemEvent.CurrentForm;


                var cflEvent = itemEvent.CFL_Event;
                var selectedObjects = cflEvent.SelectedObjects;
                try
                {
                    // In find mode the choice is a search value, so nothing is copied into the
                    // document.
                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                    {
                        return;
                    }

                    if (selectedObjects == null)
                    {
                        return;
                    }

                    var selObjectRows = selectedObjects.Rows;

                    try
                    {
                        if (selObjectRows.Count == 0)
                        {
                            return;
                        }

                        try
                        {
                            // The form is frozen before the reload so it redraws once. The finally
                            // below unfreezes it on every path after this point, including the
                            // early returns inside the switch.
                            form.Freeze(true);

                            // Loads the whole current form into the bean first, so that LoadToForm
                            // only changes the fields set below.
                            var saveBean = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade) as ITrade;
                            (saveBean as UIUDOBean).LoadFromForm(form);

                            switch (cflEvent.ChooseFromListUID)
                            {
                                case "CFLQualifications":
                                    {
                                        // Only row 0 of the selection is read; a row without a
                                        // Code leaves the form unchanged.
                                        if (string.IsNullOrEmpty(selectedObjects.GetValue("Code", 0).ToString()))
                                        {
                                            return;
                                        }

                                        var sCode = selectedObjects.GetValue("Code", 0).ToString();
                                        var sDesc = selectedObjects.GetValue("U_Description", 0).ToString();
                                        var sClass = selectedObjects.GetValue("U_Class", 0).ToString();

                                        saveBean.Qualifications.SetCurrentLine(itemEvent.Row - 1);
                                        saveBean.Qualifications.U_QualificationCode = sCode;
                                        saveBean.Qualifications.U_Description = sDesc;
                                        saveBean.Qualifications.U_Class = sClass;

                                        (saveBean as UIUDOBean).LoadToForm(form);

                                        // Moves an unchanged form into update mode, so the new
                                        // values must be saved before the form is closed.
                                        if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                        {
                                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                        }

                                        break;
                                    }
                                // Sets the header class of the trade; only the Code column of the
                                // selection is used.
                                case "CFL_TRClass":
                                    {
                                        if (string.IsNullOrEmpty(selectedObjects.GetValue("Code", 0).ToString()))
                                        {
                                            return;
                                        }

                                        var sCode = selectedObjects.GetValue("Code", 0).ToString();

                                        saveBean.U_Class = sCode;

                                        (saveBean as UIUDOBean).LoadToForm(form);

                                        if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                        {
                                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                        }
                                        break;
                                    }
                            }
                            // Returning from inside the try still runs both finally blocks, which
                            // unfreeze the form and release the rows.
                            return;
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(selObjectRows);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(selectedObjects);
                    Memory.ReleaseComObject(cflEvent);
                    Memory.ReleaseComObject(form);

                }
            }
        }

        /// <summary>
        /// Opens the class form from the ClassLnk item, but only when the trade has a class set.
        /// The event is not cancelled, so default handling still runs.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    var itemId = itemEvent.ItemUID;
                    switch (itemId)
                    {
                        case "ClassLnk":
                            var saveBean = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade) as ITrade;
                            (saveBean as UIUDOBean).LoadFromForm(form);
                            if (string.IsNullOrEmpty(saveBean.U_Class)) return;
                            // FormDispatcher opens the form registered under this ID; no class
                            // code is passed to it here.
                            CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                            break;
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Handles link arrows in the QualCode and Class columns of the DORBEFEN_TRD2 matrix by
        /// opening the matching form for that row.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // Qualification
                    if (itemEvent.ItemUID == "DORBEFEN_TRD2" && itemEvent.ColUID == "QualCode")
                    {
                        try
                        {
                            var saveBean = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade) as ITrade;
                            (saveBean as UIUDOBean).LoadFromForm(form);
                            // Converts the 1-based matrix row to the bean's 0-based line before
                            // reading the qualification code.
                            saveBean.Qualifications.SetCurrentLine(itemEvent.Row - 1);
                            if (string.IsNullOrEmpty(saveBean.Qualifications.U_QualificationCode)) return;
                            CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_Qual").LoadForm();
                            return;
                        }
                        finally
                        {
                            // Runs whether or not the form was opened, including on an empty code
                            // or an exception, so the default link action never runs for this
                            // column.
                            SetBubbleEvent(false);
                        }

                    }

                    // Class
                    if (itemEvent.ItemUID == "DORBEFEN_TRD2" && itemEvent.ColUID == "Class")
                    {
                        try
                        {
                            var saveBean = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade) as ITrade;
                            (saveBean as UIUDOBean).LoadFromForm(form);
                            saveBean.Qualifications.SetCurrentLine(itemEvent.Row - 1);
                            // Uses the class stored on the qualification line, not the trade
                            // header class used by ClassLnk.
                            if (string.IsNullOrEmpty(saveBean.Qualifications.U_Class)) return;
                            CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();

                            return;
                        }
                        finally
                        {
                            // Cancels the default link action here as well, for the same reasons
                            // as in the qualification branch.
                            SetBubbleEvent(false);
                        }

                    }
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            {
                // Skips the round trip when the user picked the value that was already selected.
                if (itemEvent.ItemChanged)
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        // Reads the form into a new bean and writes it straight back. The form
                        // then shows the values as the bean holds them after the combo change.
                        var documentBean = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade) as ITrade;
                        (documentBean as UIUDOBean).LoadFromForm(form);
                        (documentBean as UIUDOBean).LoadToForm(form);
                    }
                    finally
                    {
                        // Unfreezes before releasing, since the form object is still needed for
                        // the call.
                        form.Freeze(false);
                        Memory.ReleaseComObject(form);
                    }
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            {
                // Makes this handler take events only from forms of type "DORBEFEN_Trade".
                return itemEvent.FormTypeEx == "DORBEFEN_Trade";
            }
        }
    }
}
