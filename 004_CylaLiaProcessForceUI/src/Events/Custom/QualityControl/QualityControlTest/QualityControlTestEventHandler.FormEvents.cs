/*
 * Part of the handler for forms of type DORBEFEN_QCTest. It clears a set of user data sources when
 * the form status changes and reacts to data selector results. A result can open a complaint, or
 * load the test document from the form into an IQualityControlTest2 object, change it, and write
 * it back. The result goes through the revision code or through serial/batch lines at
 * DataSelectorRowNo, chosen by DataSelectorType. On activation it hands focus to a child form
 * named in "ChildUID". Private helpers look up a numbering series name and map two-letter
 * transaction codes to object type strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Items;
using SAPbouiCOM;
using CylaLia.Core;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;

using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    /// <summary>
    /// Handles item, menu and data-selection events only for forms of type DORBEFEN_QCTest.
    /// </summary>
    partial class QualityControlTestEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Clears the listed user data sources in order; if one key is missing, the exception stops
        /// the loop and the remaining sources keep their values.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                Form form = menuEvent.CurrentForm;

                form.DataSources.UserDataSources.Item("UsdCntDs").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("TPrlTCDs").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("CmplNoDs").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("CmplDnoDs").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("InspTCDs").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("NInsTCDs").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("NcDNumDs").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("NcSerDs").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("TrMfDNmDs").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("TrMfSerDs").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("TrMfONmDs").ValueEx = string.Empty;

            }
            // if keys does not exists than exception so ignore it
            catch { }
          }

        /// <summary>
        /// Reacts only to the "DORBEFEN_OpenComplaint" selection; when several rows are chosen,
        /// only the first row's DocEntry is opened.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, CylaLia.Core.UI.Tools.DataSelector.DataSelectotEventArgs evargs)
        {
            if (evargs.MasterFormTypeEx == "DORBEFEN_QCTest")
            {
                var values = evargs.Values;
                #region Multiple Selection
                if (values != null && values.Count > 0)
                {
                    if (evargs.Type == "DORBEFEN_OpenComplaint")
                    {
                        FormOpener.OpenDocumentForm("DORBEFEN_CPL", values.First().Value["DocEntry"].ToString(), ObjectTypes.Complaint);
                    }
                }

            }
                #endregion
        }
        /// <summary>
        /// Runs only when a data selector is active and the given form is a QC test. The form is
        /// frozen while the document is rebuilt and unfrozen in finally.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_QCTest")
            {
                Form parentForm = ConnectionHolder.Application.Forms.Item(FormUid);
                try
                {
                    parentForm.Freeze(true);
                    // Needs at least one selected row whose first entry holds values; otherwise
                    // the form is just unfrozen and the selector disposed.
                    if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                    {
                        switch (DataSelectorType)
                        {
                            #region TestCode
                            case "CFL_RevisionCode":
                                // A blank test document is filled from the form, changed, and
                                // written back, so the form is updated as a whole document, not
                                // field by field.
                                IQualityControlTest2 qualityControlTest = (IQualityControlTest2)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                                qualityControlTest.LoadFromForm(parentForm, true);

                                // Only the first selected row's U_Code is used as the revision
                                // code.
                                qualityControlTest.U_RevCode = (string)data[data.Keys[0]]["U_Code"];

                                qualityControlTest.LoadToForm(parentForm);
                                // A new document stays in add mode; an existing one is switched to
                                // update mode so the change can be saved.
                                if (parentForm.Mode != BoFormMode.fm_ADD_MODE)
                                    parentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;
                            #endregion
                            #region SerialLot Numbers
                            // All four serial selector types share the same handling.
                            case "CFL_SerialNo":
                            case "CFL_SerialSS":
                            case "CFL_SerialIS":
                            case "CFL_SerialBI":
                                IQualityControlTest2 qualityControlTestUDOBean = (IQualityControlTest2)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                                qualityControlTestUDOBean.LoadFromForm(parentForm, true);
                                // Filling starts at the line the selector was opened from. Each
                                // selected row is written to the current serial line and then Add
                                // is called.
                                qualityControlTestUDOBean.SerialNumbers.SetCurrentLine(DataSelectorRowNo);
                                for (int i = 0; i < data.Keys.Count; i++)
                                {
                                    // The casts need SysSerial to be an int and the other three
                                    // values strings. A mismatch throws InvalidCastException,
                                    // which is registered as an error below.
                                    qualityControlTestUDOBean.SerialNumbers.U_SysNumber = ((int)data[data.Keys[i]]["SysSerial"]);
                                    qualityControlTestUDOBean.SerialNumbers.U_BatchId = ((string)data[data.Keys[i]]["BatchId"]);
                                    qualityControlTestUDOBean.SerialNumbers.U_SuppSerial = ((string)data[data.Keys[i]]["SuppSerial"]);
                                    qualityControlTestUDOBean.SerialNumbers.U_IntrSerial = ((string)data[data.Keys[i]]["IntrSerial"]);
                                    qualityControlTestUDOBean.SerialNumbers.Add();
                                }
                                qualityControlTestUDOBean.LoadToForm(parentForm);
                                if (parentForm.Mode != BoFormMode.fm_ADD_MODE)
                                    parentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;
                                #endregion
                        }
                    }
                }
                catch (Exception ex)
                { Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex); }
                finally
                { parentForm.Freeze(false); DataSelectorForm.Dispose(); DataSelectorHolder.Dispose(); }
            }
        }
        /// <summary>
        /// Filters every item event so this handler acts only on DORBEFEN_QCTest forms.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_QCTest";
        }
        /// <summary>
        /// When "ChildUID" names an open child form, the event is stopped and that form is
        /// selected, so the child stays in front of the QC test form.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
            try
            {
                string childUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildUID").ValueEx;
                if (!string.IsNullOrEmpty(childUID))
                {
                    SetBubbleEvent(false);
                    ConnectionHolder.Application.Forms.Item(childUID).Select();
                }
            }

            // if keys does not exists than exception so ignore it
            catch { }

        }

        /// <summary>
        /// Reads SeriesName from NNM1 where ObjectCode equals type and Series equals id. With no
        /// match, it returns the description of the last valid value in the "MnfSerCmb" combo box.
        /// </summary>
        private string GetSeriesName(int id, string type, Form form)
        {
            var qry = new CylaLia.Core.DI.Database.QueryManager();
            qry.SimpleTableName = "NNM1";
            qry.SetSimpleResultFields("SeriesName");
            qry.SetSimpleWhereFields("ObjectCode", "Series");
            using (var rs = qry.ExecuteSimpleParameters("", type, id))
            {
                if (rs.RecordCount == 0)
                {
                    ComboBox cmb = form.Items.Item("MnfSerCmb").Specific as ComboBox;
                    return cmb.ValidValues.Item(cmb.ValidValues.Count - 1).Description;
                }
                return rs.Fields.Item("SeriesName").Value;
            }
        }

        /// <summary>
        /// Maps a two-letter code to an object type string, for example "SD" gives "15" and "PR"
        /// gives "DORBEFEN_PickReceipt". "BT", "ST" and "IT" all give "67", and any other code
        /// gives an empty string.
        /// </summary>
        private string GetTransactionType(string transType)
        {
            switch (transType)
            {
                case "PG": return "20";
                case "PR": return "DORBEFEN_PickReceipt";
                case "GR": return "59";
                case "PP": return "22";
                case "PI": return "18";
                case "SS": return "17";
                case "SD": return "15";
                case "SI": return "13";
                case "BT":case "ST":
                case "IT": return "67";
                default: return "";
            }
        }

        /// <summary>
        /// The layout XML is resolved against the process's current directory, so it is found only
        /// when that directory holds the UI folder.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            formresizer = new Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\QualityControl\QualityControlTest\DORBEFEN_QualityControlTestForm.xml");
        }
    }
}
