/*
 * Drives a quality control test pool form's item events: choosing a transaction type, validating
 * the test protocol number and warehouse fields, and resizing. Each data handler builds a fresh
 * pool document from the factory, loads it from the form, adjusts fields and, where values change,
 * writes it back with LoadToForm. Form updates run inside Freeze(true), and every handler that
 * freezes undoes it in a finally block so a failure does not leave the form frozen.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.MenuInfo;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTestPool;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using SAPbouiCOM;
using System;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTest;
using FormTools = CylaLia.ProcessForce.API.UI.Tools.FormTools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTestPool
{
    [EnableEvent("DORBEFEN_QCPool")]
    partial class QualityControlTestPoolEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Updates the form after a transaction type is chosen; with itemChanged false the stored
        /// manufacturing and business partner fields are kept and only enabling and the series,
        /// link and choose-from-list setup run.
        /// </summary>
        internal static void TransactionTypeComboBoxSelectedAfter(Form form, bool itemChanged = true)
        {
            try
            {
                form.Freeze(true);
                IQualityControlTestPool qualityControlTestPool =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OQCPOL);
                qualityControlTestPool.LoadFromForm(form);
                form.Items.Item("MnfSerCmb").Enabled = true;
                form.Items.Item("MnfDcNTbx").Enabled = true;
                // The manufacturing operation code field is editable only when the transaction
                // type is "MO".
                form.Items.Item("MnfOCdTbx").Enabled =
                    qualityControlTestPool.U_TransType == "MO";
                if (itemChanged)
                {
                    // Clears the manufacturing order, operation and business partner fields so no
                    // values stay from the previously selected transaction document.
                    qualityControlTestPool.U_MnfOrder = 0;
                    qualityControlTestPool.U_MnfOprCode = "";
                    qualityControlTestPool.U_BpCode = "";
                    qualityControlTestPool.DS_ManufacturingDocNum = "";
                    qualityControlTestPool.DS_ManufacturingOperationName = "";
                    qualityControlTestPool.DS_ManufacturingOperationStatus = "";
                    qualityControlTestPool.DS_ManufacturingOperationTableCode = "";
                    qualityControlTestPool.DS_ManufacturingSeries = "";
                    ((ProcessForce.API.Documents.QualityControl.QualityControlTestPool.QualityControlTestPool) qualityControlTestPool)
                        .CalculateParametersFromQualityPlan();
                    // The cleared fields and plan-derived parameters are written to the form
                    // before the controls are set from the same document.
                    qualityControlTestPool.LoadToForm(form);
                    if (qualityControlTestPool.U_ParamsFromQPlan == YesNoType.Yes)
                    {
                        FormTools.SetControlsOnQCTestPoolForm(form, qualityControlTestPool);
                    }
                }

                // This setup runs whether or not itemChanged is true, so the series list, default
                // series, link object and choose-from-list always follow the current transaction
                // type.
                QualityControlTestTools.RefreshDocumentSeriesComboBox(form, qualityControlTestPool.U_TransType);
                QualityControlTestTools.SetDefaultSeriesForTransactionDocument(form,
                    qualityControlTestPool.U_TransType);
                QualityControlTestTools.SetLinkObjectTransactionDocument(form, qualityControlTestPool.U_TransType);
                QualityControlTestTools.SetChooseFromListTransactionDocument(form, qualityControlTestPool.U_TransType);
            }
            catch (Exception ex)
            {
                // The error is registered and not rethrown, so the caller continues after the
                // finally block unfreezes the form.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // The protocol number branch runs only when the field's value actually changed.
            if (itemEvent.ItemUID == "TstPrNTbx" && itemEvent.ItemChanged)
            {
                var qualityControlTestPool =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OQCPOL) as IQualityControlTestPool;
                try
                {
                    form.Freeze(true);
                    qualityControlTestPool.LoadFromForm(form);
                    string u_TestProtocolNo = qualityControlTestPool.U_TestProtocolNo;
                    // Blanks the protocol number and assigns the same value back, so the property
                    // setter runs again even though the final value is unchanged.
                    qualityControlTestPool.U_TestProtocolNo = "";
                    qualityControlTestPool.U_TestProtocolNo = u_TestProtocolNo;
                    // Empty fields get defaults: status "CR" with the company date, test status
                    // "TD" and transaction type "PG"; fields that already hold values are left
                    // untouched.
                    if (string.IsNullOrEmpty(qualityControlTestPool.U_Status))
                    {
                        qualityControlTestPool.U_Status = "CR";
                        qualityControlTestPool.U_Created = ConnectionHolder.GetCompanyDate("");
                    }

                    if (string.IsNullOrEmpty(qualityControlTestPool.U_TestStatus))
                    {
                        qualityControlTestPool.U_TestStatus = "TD";
                    }

                    if (string.IsNullOrEmpty(qualityControlTestPool.U_TransType))
                    {
                        qualityControlTestPool.U_TransType = "PG";
                    }

                    qualityControlTestPool.LoadToForm(form);
                    FormTools.SetControlsOnQCTestPoolForm(form, qualityControlTestPool);
                }
                catch (Exception ex)
                {
                    // A failure is both shown on the status bar and registered with the exception
                    // handler.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError",
                        ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }

                // Returning here keeps the warehouse branch from being checked for the same event.
                return;
            }

            // Unlike the protocol branch, this runs on every validate of the warehouse field, and
            // LoadFromForm sits outside the try, so its exceptions are not caught here.
            if (itemEvent.ItemUID == "WhsCodTbx")
            {
                var qualityControlTestPool =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OQCPOL) as IQualityControlTestPool;
                qualityControlTestPool.LoadFromForm(form);

                try
                {
                    form.Freeze(true);
                    // The bin code field is editable only when ItemUtils reports the warehouse as
                    // bin-enabled.
                    form.Items.Item("BinCodTbx").Enabled =
                        ItemUtils.CkeckBinEbabledWarehouse(string.Empty, qualityControlTestPool.U_WhsCode);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // When the helper flags resize events as disabled, nothing here runs, including the
            // button repositioning.
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;
            var form = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
            // The general resizer only runs for a visible form.
            if (form.Visible)
                formresizer.Resize(ref form);
            
            Items items = form.Items;
            Item item1 = items.Item("1");
            Item item2 = items.Item("2");
            Item rectangleForm = items.Item("rectangle");
            try
            {
                form.Freeze(true);
                // Places both buttons 23 units below the rectangle's bottom edge; a rectangle at
                // top 300 with height 200 puts them at 523.
                int newPositionForButtons = rectangleForm.Top + rectangleForm.Height + 23;
                item1.Top = newPositionForButtons;
                item2.Top = newPositionForButtons;
            }
            finally
            {
                form.Freeze(false);
                // The COM objects taken from the form are released in reverse order of retrieval
                // once the form is unfrozen.
                Memory.ReleaseComObject(rectangleForm);
                Memory.ReleaseComObject(item2);
                Memory.ReleaseComObject(item1);
                Memory.ReleaseComObject(items);
            }
        }
    }
}
