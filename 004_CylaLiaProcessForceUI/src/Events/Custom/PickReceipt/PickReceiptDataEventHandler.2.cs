/*
 * Handles the form data events (add, update, delete and load) of forms whose type is
 * "DORBEFEN_PickReceipt" by copying the form into a pick receipt document object and back again.
 * One lazily created document object is shared by every handler method, so each method calls Clean
 * on it and reloads it from the form before it uses it. Before-events cancel the action through
 * SetBubbleEvent with a message. When serial or batch quantities do not match, they also open the
 * selector at the first line managed by serial ("S") or by batch ("B"). After-events pass the
 * action's success flag to the document and refresh the form.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Goods;
using CylaLia.ProcessForce.API.Documents.Inventory;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.API.Documents.ProductionOrder;
using CylaLia.ProcessForce.CostAccounting;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;
using DBDataSource = CylaLia.ProcessForce.Database.DBDataSource;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [EnableEvent("DORBEFEN_PickReceipt")]
    class PickReceiptDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Removes the rows of the four licence plate data tables on the given form, while the
        /// tables themselves stay defined on the form.
        /// </summary>
        public static void ClearLicencePlateDataTables(Form frm)
        {
            var _dataSources = frm.DataSources;

            var tables = new string[]
            {
                "LPLHeader",
                "LPLItems",
                "LPLBatchNumbers",
                "LPLSerialNumbers"
            };

            foreach (var table in tables)
            {
                _dataSources.DataTables.Item(table).Rows.Clear();
            }
        }

        /// <summary>
        /// Stays null until udo is first read, or until something assigns null through the setter.
        /// </summary>
        private IPickReceipt _udo;

        /// <summary>
        /// On first use this creates the document from an empty string and the PickReceipt object
        /// type. That one instance then serves every event this handler receives, which is why each
        /// event cleans and reloads it.
        /// </summary>
        private IPickReceipt udo
        {
            get
            {
                if (_udo == null)
                {
                    _udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickReceipt);
                }
                return _udo;
            }
            set
            {
                _udo = value;
            }
        }

        public PickReceiptDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Freezes the form while the document is loaded from it with loadUpdate true.
        /// LoadToFormBeforeAdd then writes the document back, and if it returns false the add is
        /// cancelled with the document's error text.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                udo.Clean();
                udo.LoadFromForm(form, loadUpdate: true);

                if (!udo.LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                // The add is cancelled first, then the selector opens on the first serial-managed
                // line so that the user can correct the quantities.
                SetBubbleEvent(false, ex.Message);
                PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception ex)
            {
                // Any other exception also cancels the add. If the exception wraps a serial or
                // batch mismatch as its InnerException, it goes to the same selector as the direct
                // catches above.
                SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                    {
                        PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                    }
                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                    {
                        PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                    }
                }
            }
            finally
            {
                // Unfreezing in finally keeps the form from staying frozen if ShowSelector throws
                // inside a catch block.
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // The document learns whether the add succeeded before the form is touched.
            udo.AfterAdd(businessObjectInfo.ActionSuccess);

            try
            {
                form.Freeze(true);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Unlike add, update does not freeze the form. The steps run in this order: reload,
        /// regenerate picked items, validate quantities, write back, then check inventory limits.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            string validationError;

            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                udo.Clean();
                udo.LoadFromForm(form, loadUpdate: true);

                // The returned flag tells whether regenerating the picked items for all lines
                // changed any data.
                var dataChanged = PickReceiptHelper.GeneratePickItemsForAllLines(form, udo, true);
                (udo as API.Documents.PickReceipt.PickReceipt).ValidatePickedItemsQuantity();
                // The form is written back before the dataChanged check, so it shows the
                // regenerated lines even when the update is then cancelled.
                udo.LoadToForm(form);
                // If nothing changed, the update is cancelled without any message.
                if (!dataChanged)
                {
                    SetBubbleEvent(false);
                    return;
                }

                // This check runs only after the picked items have been regenerated and validated.
                // When limits are exceeded, the message from the out parameter is shown.
                if (!PickReceiptEventHandler.ValidateInventoryLimits(udo, out validationError))
                {
                    SetBubbleEvent(false, validationError);
                    return;
                }

                if (!udo.LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                    {
                        PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                    }
                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                    {
                        PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                    }
                }
            }
        }

        /// <summary>
        /// Errors here go to the status bar as a short error message instead of going through
        /// SetBubbleEvent.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                udo.AfterUpdate(businessObjectInfo.ActionSuccess);
                udo.LoadToForm(form);
                try
                {
                    // Sets the "Load" user data source to "1". If reading it fails, for example
                    // because it has not been added yet, it is created as a short number of size 5
                    // and then set.
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Loads the document from the form without loadUpdate, then lets CanDelete decide whether
        /// the delete may go ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                udo.Clean();
                udo.LoadFromForm(form);
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// After a record loads, the document is rebuilt from the form and LoadToFormAfterLoad
        /// applies its post-load changes. Errors are shown through ExceptionHandler and nothing is
        /// cancelled.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                udo.Clean();
                udo.LoadFromForm(form);

                udo.LoadToFormAfterLoad(form);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.DisplayException(ex.Message, ex, false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Returns true only when FormTypeEx exactly equals "DORBEFEN_PickReceipt". The comparison
        /// is ordinal and case-sensitive, so "dorbefen_pickreceipt" gives false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            var type = businessObjectInfo.FormTypeEx;
            return type.Equals("DORBEFEN_PickReceipt");
        }
    }
}
