/*
 * Handles data events on license plate forms in the SAP Business One UI. Before an add, it builds
 * a license plate document from the active form and lets that document decide whether the add goes
 * ahead. After the add, it reports the result and resets the form for the next entry. When a
 * record loads outside OK mode, it stores the plate's warehouse code per form UID in
 * LicensePlateJournalEventStorage, and before an update it compares the stored original and
 * current codes to decide whether to change the warehouse. The licplateobject field carries the
 * document from the add-before handler to the add-after handler, so those two must run in that
 * order.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Services;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.LicencePlate;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.LicesnePlate
{
    internal partial class LicensePlateDataEventHandler : ApplicationDataEvent
    {
        public LicensePlateDataEventHandler() : base() { }

        /// <summary>
        /// Holds the document built in OnFormDataAddBefore so OnFormDataAddAfter can report the add
        /// result on the same object; each new add replaces it.
        /// </summary>
        private ILicencePlate licplateobject;

        #region Add

        [Log()]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form activeform = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                // Creates an empty license plate document and fills it from the form. The boolean
                // returned by LoadToFormBeforeAdd becomes the bubble-event flag, so false cancels
                // the add.
                licplateobject = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otLicencePlate) as ILicencePlate;
                licplateobject.LoadFromForm(activeform);
                SetBubbleEvent(licplateobject.LoadToFormBeforeAdd(activeform));
            }
            catch (UDOException ex)
            {
                // When an exception is thrown, AfterAdd(false) tells the document the add did not
                // happen, and the add is cancelled with the exception message.
                licplateobject.AfterAdd(false);
                SetBubbleEvent(false, ex.Message);
            }
            catch (Exception ex)
            {
                licplateobject.AfterAdd(false);
                SetBubbleEvent(false, ex.Message);
            }
        }

        [Log()]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Passes whether the add succeeded. A fresh empty document is then loaded into the
                // form, the warehouse field gets focus, and the form returns to add mode for the
                // next plate.
                licplateobject.AfterAdd(businessObjectInfo.ActionSuccess);
                SAPbouiCOM.Form activeform = ConnectionHolder.Application.Forms.ActiveForm;
                (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otLicencePlate) as ILicencePlate).LoadToForm(activeform);
                (activeform.Items.Item("lplWhsCode").Specific as SAPbouiCOM.EditText).Active = true;
                activeform.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #endregion Add

        #region Update

        [Log()]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Both dictionaries are filled per form UID in OnFormDataLoadAfter. If this form
                // UID was never stored, the indexer throws, which the catch blocks below turn into
                // a cancelled update.
                if (LicensePlateJournalEventStorage.WarehouseOriginalCode[businessObjectInfo.FormUID] != LicensePlateJournalEventStorage.WarehouseCurrentCode[businessObjectInfo.FormUID])
                {
                    SAPbouiCOM.Form activeForm = businessObjectInfo.CurrentForm;
                    ILicencePlate licPlate = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otLicencePlate) as ILicencePlate;
                    licPlate.LoadFromForm(activeForm);
                    // Calls ChangeWarehouseCode first with the original code and false, then with
                    // the current code and true.
                    licPlate.ChangeWarehouseCode(LicensePlateJournalEventStorage.WarehouseOriginalCode[businessObjectInfo.FormUID], false);
                    licPlate.ChangeWarehouseCode(LicensePlateJournalEventStorage.WarehouseCurrentCode[businessObjectInfo.FormUID], true);

                    // Resets both entries to the plate's warehouse so a later update with no
                    // further change skips this block. For example, original W1 and current W2
                    // both become W2.
                    LicensePlateJournalEventStorage.WarehouseOriginalCode[businessObjectInfo.FormUID] = licPlate.U_WhsCode;
                    LicensePlateJournalEventStorage.WarehouseCurrentCode[businessObjectInfo.FormUID] = licPlate.U_WhsCode;
                }
            }
            catch (UDOException ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
        }

        #endregion Update



        [Log()]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form activeform = businessObjectInfo.CurrentForm;
                // In OK mode, the BatchNumbers and SerialNumbers tables are emptied so rows from
                // the previously shown record are not added again.
                if (activeform.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                {
                    #region remove last data, prevent duplication of df

                    DataTable BatchNumbersDT = activeform.DataSources.DataTables.Item("BatchNumbers");
                    if (BatchNumbersDT.Rows.Count > 0)
                        BatchNumbersDT.Rows.Clear();
                    DataTable SerialNumbersDT = activeform.DataSources.DataTables.Item("SerialNumbers");
                    if (SerialNumbersDT.Rows.Count > 0)
                        SerialNumbersDT.Rows.Clear();

                    #endregion remove last data, prevent duplication of df
                }
                // Outside OK mode, the plate's warehouse code is stored as both the original and
                // current value for this form UID. Existing keys are overwritten rather than
                // added, so repeated loads do not hit a duplicate-key error. The document is then
                // written back to the form.
                if (activeform.Mode != SAPbouiCOM.BoFormMode.fm_OK_MODE)
                {
                    ILicencePlate licPlate = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otLicencePlate) as ILicencePlate;
                    licPlate.LoadFromForm(activeform);
                    if (LicensePlateJournalEventStorage.WarehouseOriginalCode.ContainsKey(activeform.UniqueID))
                        LicensePlateJournalEventStorage.WarehouseOriginalCode[activeform.UniqueID] = licPlate.U_WhsCode;
                    else
                        LicensePlateJournalEventStorage.WarehouseOriginalCode.Add(activeform.UniqueID, licPlate.U_WhsCode);

                    if (LicensePlateJournalEventStorage.WarehouseCurrentCode.ContainsKey(activeform.UniqueID))
                        LicensePlateJournalEventStorage.WarehouseCurrentCode[activeform.UniqueID] = licPlate.U_WhsCode;
                    else
                        LicensePlateJournalEventStorage.WarehouseCurrentCode.Add(activeform.UniqueID, licPlate.U_WhsCode);
                    licPlate.LoadToForm(activeform);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [Log()]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_LicPlate are handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_LicPlate");
        }
    }
}
