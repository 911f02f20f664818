/*
 * Handles business-object data events for the "PreferredVendorsForm" form in the SAP Business One
 * UI, blocking or following up on update, delete and load. Before an update or delete, the factory
 * builds a preferred-vendor document from the form contents and asks it to validate. A failed
 * check cancels the event with SetBubbleEvent(false) and the document's ErrorDescription. The
 * update-before handler keeps this document in tempUdo, and the update-after handler later writes
 * it back to the form, so the two depend on running in that order. Both update handlers find the
 * parent form through the "ParentForm" user data source read by GetParentFormId, and each handler
 * freezes the form while it works and releases the COM objects it takes in finally blocks.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors;
using System;


namespace CylaLia.ProcessForce.UI.Events.Custom.PreferredVendors
{
    [EnableEvent("PreferredVendorsForm")]
    public partial class PreferredVendorsDataEventHandler : ApplicationDataEvent
    {
        public PreferredVendorsDataEventHandler() : base()
        {

        }

        /// <summary>
        /// Cancels the update when the parent form id in "ParentForm" is empty or that form is no
        /// longer open. Otherwise it reads the form into tempUdo and lets the document adjust the
        /// form before the save; any exception also cancels the save.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in the field, not a local, so OnFormDataUpdateAfter can reuse the same
                // document after the save.
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PreferredVendor) as IPreferredVendors;
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    string parentFormId = GetParentFormId(form);
                    if (string.IsNullOrEmpty(parentFormId))
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                        SetBubbleEvent(false);
                        return;
                    }
                    // Forms.Item is called only to test that the parent form still exists, and the
                    // returned reference is released at once. A throw means the form is gone, so
                    // the update is refused with the same message as the empty-id case.
                    try { Memory.ReleaseComObject(ConnectionHolder.Application.Forms.Item(parentFormId)); }
                    catch
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                        SetBubbleEvent(false);
                        return;
                    }
                    // Freezing comes after the early returns; those exit inside this try, so the
                    // finally still unfreezes and releases form on every path.
                    form.Freeze(true);

                    (tempUdo as UIUDOBean).LoadFromForm(form, true);
                    // A false result cancels the save and passes the document's ErrorDescription
                    // with the cancellation.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, tempUdo.ErrorDescription);
                        return;
                    }


                }
                catch (Exception e)
                {
                    // The failure both cancels the update and is logged and shown to the user.
                    SetBubbleEvent(false, e.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);

                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs after the save. On success it writes tempUdo back to the form, sets "Load" and
        /// returns the form to OK mode. It then builds a fresh document from the form, calls its
        /// AfterUpdate, selects the parent form, activates menu "1304" and gives focus back to this
        /// form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    try
                    {
                        form.Freeze(true);
                        // On a failed save the form is left as it is, but the parent-form steps
                        // below still run and pass ActionSuccess as false to AfterUpdate.
                        if (businessObjectInfo.ActionSuccess)
                        {
                            (tempUdo as UIUDOBean).LoadToForm(form);
                            try
                            {
                                var ds = form.DataSources;
                                var uds = ds.UserDataSources;
                                // Errors while setting "Load" are swallowed by the empty catch, so
                                // they do not stop the mode change below.
                                var loadUds = uds.Item("Load");
                                try
                                {
                                    loadUds.ValueEx = 5.ToString();
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(loadUds);
                                    Memory.ReleaseComObject(uds);
                                    Memory.ReleaseComObject(ds);
                                }
                            }
                            catch { }
                            // Setting OK mode after the values are written back keeps the form
                            // from showing them as unsaved changes.
                            form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;

                        }

                    }
                    catch (Exception e)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                    }
                    finally
                    {

                        form.Freeze(false);
                    }
                    try
                    {
                        // A new document is read from the form as it now stands, separate from
                        // tempUdo.
                        var newCompUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PreferredVendor) as IPreferredVendors;

                        (newCompUdo as UIUDOBean).LoadFromForm(form);
                        // An empty id, or a parent form that cannot be fetched, ends the handler
                        // quietly here without calling AfterUpdate or changing focus; unlike the
                        // before handler, no message is shown.
                        string parentFormId = GetParentFormId(form);
                        if (string.IsNullOrEmpty(parentFormId))
                        {
                            return;
                        }
                        SAPbouiCOM.Form parentForm = null;
                        try { parentForm = ConnectionHolder.Application.Forms.Item(parentFormId); }
                        catch { }
                        if (parentForm == null)
                        {
                            return;
                        }
                        (newCompUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                        // The parent form is selected before menu "1304" is activated, then focus
                        // returns to this form.
                        parentForm.Select();
                        Memory.ReleaseComObject(parentForm);
                        ConnectionHolder.Application.Menus.Item("1304").Activate();
                        form.Select();
                        SetBubbleEvent(false);

                    }
                    catch (Exception e)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Loads the form into a new document and cancels the delete with its ErrorDescription when
        /// CanDelete returns false; an exception cancels it too.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PreferredVendor) as IPreferredVendors;
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    (tempUdo as UIUDOBean).LoadFromForm(form);
                    if (!tempUdo.CanDelete())
                    {
                        SetBubbleEvent(false, tempUdo.ErrorDescription);
                    }


                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);

                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Does no work; the try only rethrows.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Does no work; the try only rethrows.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

            }
            catch (Exception)
            {

                throw;
            }
        }
        /// <summary>
        /// After data loads into the form, a document is built from the form and
        /// LoadToFormAfterLoad adjusts the form from it.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // This local hides the tempUdo field, so loading never replaces the document
                    // kept between the update handlers.
                    var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PreferredVendor) as IPreferredVendors;
                    (tempUdo as UIUDOBean).LoadFromForm(form, true);
                    (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);
                }
                catch (Exception e)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    // Runs even after an error, so changes made while filling the form do not
                    // leave it in update mode.
                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE) form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Claims only events from forms whose FormTypeEx is exactly "PreferredVendorsForm".
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                return businessObjectInfo.FormTypeEx == "PreferredVendorsForm";
            }
            catch (Exception)
            {

                throw;
            }

        }
        /// <summary>
        /// Returns the ValueEx of the "ParentForm" user data source and releases the data source
        /// objects in finally once the value is read. Callers treat an empty result as having no
        /// parent form.
        /// </summary>
        private string GetParentFormId(SAPbouiCOM.Form form)
        {
            var ds = form.DataSources;
            var uds = ds.UserDataSources;
            var parentUds = uds.Item("ParentForm");
            try
            {
                return parentUds.ValueEx;
            }
            finally
            {
                Memory.ReleaseComObject(parentUds);
                Memory.ReleaseComObject(uds);
                Memory.ReleaseComObject(ds);
            }
        }
    }
}
