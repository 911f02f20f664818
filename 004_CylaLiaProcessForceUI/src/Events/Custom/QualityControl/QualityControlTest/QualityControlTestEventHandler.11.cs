/*
 * Handles events for forms of type "DORBEFEN_QCTest": on a status change it blanks a fixed set of
 * user data sources, and after a data selector returns rows it opens a complaint, appends serial
 * number lines or sets a revision code. Both selection handlers load the form into a quality
 * control test document, change that document and write it back to the form. They then switch the
 * form to update mode unless it is in add mode. The second handler freezes the form while it works
 * and always disposes the selector objects at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    [EnableEvent("DORBEFEN_QCTest")]
    class QualityControlTestEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Sets eleven user data sources to empty strings; the empty catch discards any exception,
        /// so if one name is missing, the resets after it are skipped without notice.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                var grid = menuEvent.CurrentForm;
                grid.DataSources.UserDataSources.Item("UsdCntDs").ValueEx = string.Empty;
                grid.DataSources.UserDataSources.Item("TPrlTCDs").ValueEx = string.Empty;
                grid.DataSources.UserDataSources.Item("CmplNoDs").ValueEx = string.Empty;
                grid.DataSources.UserDataSources.Item("CmplDnoDs").ValueEx = string.Empty;
                grid.DataSources.UserDataSources.Item("InspTCDs").ValueEx = string.Empty;
                grid.DataSources.UserDataSources.Item("NInsTCDs").ValueEx = string.Empty;
                grid.DataSources.UserDataSources.Item("NcDNumDs").ValueEx = string.Empty;
                grid.DataSources.UserDataSources.Item("NcSerDs").ValueEx = string.Empty;
                grid.DataSources.UserDataSources.Item("TrMfDNmDs").ValueEx = string.Empty;
                grid.DataSources.UserDataSources.Item("TrMfSerDs").ValueEx = string.Empty;
                grid.DataSources.UserDataSources.Item("TrMfONmDs").ValueEx = string.Empty;
            }
            catch {}
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (evargs.MasterFormTypeEx == "DORBEFEN_QCTest" && evargs.Values != null)
            {
                var values = evargs.Values;

                // An empty selection returns before the form is looked up.
                if (values.Count == 0)
                    return;

                var form = ConnectionHolder.Application.Forms.Item(FormUID);

                // Only the first selected row is checked for having at least one column.
                if (values.Count > 0 && values[values.Keys[0]].Count > 0)
                {
                    switch (evargs.Type)
                    {
                        // Opens the complaint whose DocEntry is in the first selected row; any
                        // further rows are ignored.
                        case "DORBEFEN_OpenComplaint":

                            string openComplaintType = "DORBEFEN_CPL";
                            var openComplaintData = values.First();
                            FormOpener.OpenDocumentForm(openComplaintType, openComplaintData.Value["DocEntry"].ToString(), ObjectTypes.Complaint);

                            break;

                        case "CFL_SerialNo":
                        case "CFL_SerialSS":
                        case "CFL_SerialIS":
                        case "CFL_SerialBI":

                            // An empty key gives a new document, which LoadFromForm fills with the
                            // form's current values so that changes build on what is shown.
                            var document = (IQualityControlTest2)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                            (document as UIUDOBean).LoadFromForm(form);

                            // Starts at the serial line given by DataSelectorRowNo; each selected
                            // row is written to the current line and then Add is called, so three
                            // rows lead to three Add calls. The casts throw if a value is not an
                            // int or string.
                            document.SerialNumbers.SetCurrentLine(DataSelectorRowNo);
                            for (int i = 0; i < values.Keys.Count; i++)
                            {
                                document.SerialNumbers.U_SysNumber = (int)values[values.Keys[i]]["SysSerial"];
                                document.SerialNumbers.U_BatchId = (string)values[values.Keys[i]]["BatchId"];
                                document.SerialNumbers.U_SuppSerial = (string)values[values.Keys[i]]["SuppSerial"];
                                document.SerialNumbers.U_IntrSerial = (string)values[values.Keys[i]]["IntrSerial"];
                                document.SerialNumbers.Add();
                            }

                            (document as UIUDOBean).LoadToForm(form);

                            // Marks the form as changed so that the user can save; a form in add
                            // mode keeps that mode.
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }

                            break;
                    }
                }
            }
        }

        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            // Runs only while the selector holder has a form id and the target form has the QC
            // test type.
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_QCTest")
            {
                var form = ConnectionHolder.Application.Forms.Item(FormUid);
                try
                {
                    // Freezing stops redrawing during the write-back; the finally block always
                    // unfreezes the form.
                    form.Freeze(true);
                    if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                    {
                        if (DataSelectorType == "CFL_RevisionCode")
                        {
                            var doc = (IQualityControlTest2)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                            (doc as UIUDOBean).LoadFromForm(form);
                            // Only U_Code from the first selected row is used, even if more rows
                            // were chosen.
                            doc.U_RevCode = (string)data[data.Keys[0]]["U_Code"];
                            (doc as UIUDOBean).LoadToForm(form);
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }

                    }
                }
                catch (Exception e)
                {
                    // Errors are reported through ExceptionHandler rather than rethrown, so the
                    // caller never sees them.
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    // The selector form and holder are disposed on success and on error alike.
                    DataSelectorForm.Dispose();
                    DataSelectorHolder.Dispose();
                }

            }
        }
    }
}
