/*
 * Handles the SAP Business One data events of the "DORBEFEN_ItmIgdData" form. Before an add,
 * update or delete, it builds an item ingredient data document from the form and checks it. If the
 * check fails, it shows a status bar error and cancels the operation with SetBubbleEvent(false).
 * An update is split across two events that share the tempForm and tempUdo fields.
 * OnFormDataUpdateBefore fills them and leaves the form frozen, and OnFormDataUpdateAfter reloads
 * the form from that document and unfreezes it, so the two must run in that order. A "Load" user
 * data source is set to "0" before a record loads and to "6" after an update, and the item name
 * and unit fields are cleared after an add or a delete.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.ItemIngredientData;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.ItemIngredientData
{
    
    [EnableEvent("DORBEFEN_ItmIgdData")]
    internal partial class ItemIngredientDataDataEventHandler : global::CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        /// <summary>
        /// The document starts empty and is filled from the form's current values.
        /// LoadToFormBeforeAdd then checks it against the form, and a false result cancels the add,
        /// showing the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while the document reads and writes
                    // it. The finally block unfreezes it on every path, including validation
                    // exceptions.
                    form.Freeze(true);
                    var doc = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.udoItemIngredientData) as IItemIngredientData;
                    (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    if (!(doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { doc.ErrorDescription });
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    // An exception also cancels the add, so a record whose check did not finish is
                    // never saved. The error is shown and also registered.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ex.Message });
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// This handler has no finally block, unlike the add and delete handlers. On success the
        /// form stays frozen and the document stays in tempUdo until OnFormDataUpdateAfter reloads
        /// the form and unfreezes it. Only the two failure paths unfreeze here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.udoItemIngredientData) as IItemIngredientData;
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);
                // A false result cancels the update. In that case the after-event is not expected
                // to run, so the form is unfrozen at once.
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { tempUdo.ErrorDescription });
                    SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Uses the tempForm and tempUdo stored by OnFormDataUpdateBefore, so it reloads the
        /// document that was checked before the save rather than building a new one.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Add throws when a "Load" source already exists, so the empty catch turns
                    // this into "create it if missing".
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                }
                catch (Exception)
                { }
                try
                {
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                    // This ends the freeze begun in OnFormDataUpdateBefore. The catch below
                    // unfreezes as well, so the form is not left frozen when reloading fails.
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                try
                {
                    // Writing "6" to the marker is not checked; any error here is ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "6";
                }
                catch (Exception)
                { }

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Deletion is allowed only if CanDelete, called on a document read from the form, returns
        /// true. Otherwise the document's ErrorDescription is shown and the delete is cancelled.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.udoItemIngredientData) as IItemIngredientData;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { udo.ErrorDescription });
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { ex.Message });
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, a document is read from the form and written back to it with
        /// LoadToForm. The certificate data is then cleared.
        /// </summary>
        public override void OnFormDataLoadAfter(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var frm = businessObjectInfo.CurrentForm;
                try
                {
                    frm.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.udoItemIngredientData) as IItemIngredientData;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(frm);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(frm);
                    ItemIngredientDataFormHelper.ClearCertificates(businessObjectInfo.CurrentForm);

                    // Any mode other than view is set to OK mode, the mode of an unchanged record,
                    // after these writes made by code. View mode is kept as it is.
                    if (frm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        frm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    // Load errors are only shown and registered. This is an after-event and the
                    // handler does not call SetBubbleEvent.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { ex.Message });
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            bool canHandle;

            // Only the exact form type string "DORBEFEN_ItmIgdData" is handled, the same value
            // given to EnableEvent.
            canHandle = businessObjectInfo.FormTypeEx == "DORBEFEN_ItmIgdData";

            return canHandle;
        }

        /// <summary>
        /// The form is looked up by FormUID through the application's form collection. Item throws
        /// when "Load" does not exist yet, so the catch creates it (short number, size 5) and then
        /// sets it. Either way the marker is "0" before the record loads.
        /// </summary>
        public override void OnFormDataLoadBefore(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var frm = global::CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    frm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    frm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    frm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The base handling runs first, and then the item name and unit fields are
                // blanked.
                base.OnFormDataAddAfter(ref businessObjectInfo);
                ClearUserDataSources(businessObjectInfo);               
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteAfter(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                base.OnFormDataDeleteAfter(ref businessObjectInfo);
                ClearUserDataSources(businessObjectInfo);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Blanks the ItmNme and ItmUom user data sources, then releases the COM wrappers in the
        /// reverse order they were taken. The empty catch ignores any error, such as a missing data
        /// source, and the finally block always unfreezes the form.
        /// </summary>
        [SuppressMessage("ReSharper", "EmptyGeneralCatchClause")]
        private static void ClearUserDataSources(PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);
                var dataSources = frm.DataSources;
                var userDataSources = dataSources.UserDataSources;

                UserDataSource itmName = userDataSources.Item("ItmNme"),
                    itmUom = userDataSources.Item("ItmUom");
                itmName.ValueEx = "";                
                itmUom.ValueEx = "";
               
              
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmUom);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmName);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(userDataSources);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dataSources);

            }
            catch
            {
            }
            finally
            {
                frm.Freeze(false);
            }
        }
    }

}
