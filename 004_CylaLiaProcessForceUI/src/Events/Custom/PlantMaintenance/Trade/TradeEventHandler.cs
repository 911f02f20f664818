/*
 * Handles item events on the DORBEFEN_Trade form. It holds back matrix loads while a "Load"
 * counter is above zero, writes values picked from choose-from-lists into the trade record, and
 * opens the class or qualification form from links. Most handlers build an ITrade through
 * UdoFactoryClass, fill it from the form with LoadFromForm, read or change it, and write it back
 * with LoadToForm. COM objects taken from the event are released in finally blocks, and every form
 * freeze is undone there too.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.DI.Tools;
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Trade
{
    [EnableEvent("DORBEFEN_Trade")]
    internal class TradeEventHandler : ApplicationItemEvent
    {
        public TradeEventHandler()
        {
            // Four item IDs are added, so the list grows past the initial capacity of one it is
            // created with.
            ItemsToValidate = new List<string>(1);
            ItemsToValidate.Add("CodeTbx");
            ItemsToValidate.Add("DescTbx");
            ItemsToValidate.Add("DORBEFEN_TRD1");
            ItemsToValidate.Add("DORBEFEN_TRD2");
        }

        public override void OnMatrixLoadBefore(String FormUID, ref PItemEvent itemEvent)
        {
            Form formToClear = itemEvent.CurrentForm;
            DataSource dataSources = formToClear.DataSources;
            UserDataSources userDataSources = dataSources.UserDataSources;
            // The "Load" user data source acts as a countdown of matrix loads still to be held
            // back.
            UserDataSource userDataSource = userDataSources.Item("Load");
            try
            {
                // A value that is empty or not numeric makes Convert.ToInt32 throw. The empty
                // catch below swallows that, so the load goes ahead.
                int val = Convert.ToInt32(userDataSource.ValueEx);
                if(val > 0)
                {
                    // Cancels this load and counts down. Starting at "2", the next two loads are
                    // cancelled (2 to 1, then 1 to 0) and the third goes through.
                    SetBubbleEvent(false);
                    userDataSource.ValueEx = (val-1).ToString();
                };
            }
            catch
            {
            }
            finally
            {
                // Released from the innermost object out to the form, whether or not the
                // conversion threw.
                Memory.ReleaseComObject(userDataSource);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(formToClear);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var cflEvent = itemEvent.CFL_Event;
            var table = cflEvent.SelectedObjects;
            try
            {
                // In find mode the form holds search criteria rather than a record, so picks are
                // not copied in.
                if (form.Mode == BoFormMode.fm_FIND_MODE)
                    return;

                if (table == null)
                    return;

                var row = table.Rows;
                try
                {
                    // An empty selection leaves the form as it is.
                    if (row.Count == 0)
                        return;

                    try
                    {
                        // Freezing stops the form from redrawing while LoadToForm rewrites it. The
                        // inner finally always unfreezes it.
                        form.Freeze(true);

                        // The document is filled from the form first, so LoadToForm writes back
                        // the user's unsaved values along with the picked ones.
                        ITrade document = UdoFactoryClass.CreateDocument("", ObjectTypes.frmTrade) as ITrade;
                        (document as UIUDOBean).LoadFromForm(form);
                        switch(cflEvent.ChooseFromListUID)
                        {
                            case "CFLQualifications":
                                // Only the first selected row, index 0, is read.
                                var par = table.GetValue("Code", 0).ToString();
                                var desc = table.GetValue("U_Description", 0).ToString();
                                var class1 = table.GetValue("U_Class", 0).ToString();
                                if (!string.IsNullOrEmpty(par))
                                {
                                    document.Qualifications.SetCurrentLine(itemEvent.Row - 1);
                                    document.Qualifications.U_QualificationCode = par;
                                    document.Qualifications.U_Description = desc;
                                    document.Qualifications.U_Class = class1;
                                    (document as UIUDOBean).LoadToForm(form);
                                    // Moving from OK to update mode marks the record as changed by
                                    // the pick.
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;
                            case "CFL_TRClass":
                                var code = table.GetValue("Code", 0).ToString();
                                // A pick with an empty code changes nothing.
                                if (string.IsNullOrEmpty(code)) break;
                                document.U_Class = code;
                                (document as UIUDOBean).LoadToForm(form);
                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(row);
                }
            }
            finally
            {
                Memory.ReleaseComObject(table);
                Memory.ReleaseComObject(cflEvent);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnItemPressedBefore(String FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // The header class link opens the class form only when the record has a class.
                if(itemEvent.ItemUID == "ClassLnk")
                {
                    var inputDoc = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.frmTrade) as ITrade;    
                    (inputDoc as UIUDOBean).LoadFromForm(form);
                    if(!string.IsNullOrEmpty(inputDoc.U_Class))
                        FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                };
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnMatrixLinkPressedBefore(String FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // A link in the QualCode column opens the qualification form, but only for a line
                // that has a qualification code.
                if (itemEvent.ItemUID == "DORBEFEN_TRD2" && itemEvent.ColUID == "QualCode")
                {
                    try
                    {
                        var inputDoc = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.frmTrade) as ITrade;
                        (inputDoc as UIUDOBean).LoadFromForm(form);
                        inputDoc.Qualifications.SetCurrentLine(itemEvent.Row - 1);
                        if (!string.IsNullOrEmpty(inputDoc.Qualifications.U_QualificationCode))
                            FormDispatcher.Dispatch("DORBEFEN_Qual").LoadForm();
                    }
                    finally
                    {
                        // The default link action is cancelled in every case, whether the form
                        // opened or the lookup threw.
                        SetBubbleEvent(false);
                    }
                };
                // The class screen opens only for a line that has a class.
                if (itemEvent.ItemUID == "DORBEFEN_TRD2" && itemEvent.ColUID == "Class")
                {
                    try
                    {
                        var inputDoc = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.frmTrade) as ITrade;
                        (inputDoc as UIUDOBean).LoadFromForm(form);
                        inputDoc.Qualifications.SetCurrentLine(itemEvent.Row - 1);
                        if (!string.IsNullOrEmpty(inputDoc.Qualifications.U_Class))
                            FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                    }
                    finally
                    {
                        SetBubbleEvent(false);
                    }
                };
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs only when the selection actually changed the value.
            if(itemEvent.ItemChanged)
            {
                var form = itemEvent.CurrentForm;
                try 
                {
                    form.Freeze(true);
                    // The form is passed through the document and back with nothing changed in
                    // between, so the document rewrites the form from its own values.
                    ITrade document = UdoFactoryClass.CreateDocument("", ObjectTypes.frmTrade) as ITrade;
                    (document as UIUDOBean).LoadFromForm(form);
                    (document as UIUDOBean).LoadToForm(form);
                }
                finally 
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
        }
        /// <summary>
        /// Only events from the form type named in the EnableEvent attribute are handled.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_Trade";
        }
    }
}
