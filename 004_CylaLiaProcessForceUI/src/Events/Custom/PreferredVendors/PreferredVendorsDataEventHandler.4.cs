/*
 * Handles SAP Business One data events for the "PreferredVendorsForm" form type, using a
 * preferred-vendors UDO document to check and move data between the form and the business object.
 * Before an update it checks that the parent form recorded in the "ParentForm" user data source is
 * still open, then loads the form into a new document kept in tempUdo, which may veto the update.
 * After a successful update, tempUdo writes back to the form; a second document read from the form
 * then runs its after-update step, and a menu command is activated with the parent form selected.
 * Deletes can be vetoed through CanDelete, and after a load the document adjusts the form. The
 * handlers that work on the form freeze it meanwhile and release the COM objects they obtain.
 */
using System;
using System.Linq;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.TypeExtensions;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PreferredVendors
{
    [EnableEvent("PreferredVendorsForm")]
    public class PreferredVendorsDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public PreferredVendorsDataEventHandler():base()
        {
        }
        #region Events
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // tempUdo is created fresh on each update-before call and kept for
                // OnFormDataUpdateAfter, which writes it back to the form, so that handler depends
                // on this one having run first.
                tempUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Document_ItemDetails_PreferredVendors) as IPreferredVendors;
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // An empty ParentForm value is treated the same as a closed parent, with the
                    // same message, and the update is cancelled before the form is frozen or read.
                    var formParentId = GetParentFormId(form);
                    if (string.IsNullOrEmpty(formParentId))
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                        SetBubbleEvent(false);
                        return;
                    }
                    try
                    {
                        // The lookup only tests whether a form with that ID is open: Forms.Item
                        // throws if it is not, and the catch cancels the update. A form it does
                        // find is released at once.
                        var parentForm = ConnectionHolder.Application.Forms.Item(formParentId);
                        Memory.ReleaseComObject(parentForm);
                    }
                    catch
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                        SetBubbleEvent(false);
                        return;
                    }
                    
                    // The outer finally unfreezes and releases the form on every path, including
                    // the early returns above and below.
                    form.Freeze(true);
                    (tempUdo as UIUDOBean).LoadFromForm(form, true);
                    // A false result cancels the update, and the document's ErrorDescription
                    // becomes the message.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, tempUdo.ErrorDescription);
                        return;
                    }

                }
                catch (Exception ex)
                {
                    // An exception blocks the save as well as being logged and displayed, rather
                    // than letting the update go through.
                    SetBubbleEvent(false, ex.Message);
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception e)
            {
                throw;
            }
                
        }
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    try
                    {

                        form.Freeze(true);
                        // tempUdo's data is written back only when the update succeeded; otherwise
                        // the form keeps its current contents and mode.
                        if (businessObjectInfo.ActionSuccess)
                        {
                            (tempUdo as UIUDOBean).LoadToForm(form);
                            try
                            {
                                DataSource dataSources = form.DataSources;
                                UserDataSources userDataSources = dataSources.UserDataSources;
                                UserDataSource userDataSource = userDataSources.Item("Load");
                                // The "Load" user data source is set before the form's mode
                                // changes. If the data source is missing, the empty catch swallows
                                // the error, so the form still reaches OK mode.
                                try { userDataSource.ValueEx = "5"; }
                                finally
                                {
                                    Memory.ReleaseComObject(userDataSource);
                                    Memory.ReleaseComObject(userDataSources);
                                    Memory.ReleaseComObject(dataSources);
                                }
                            }
                            catch { }
                            // Resetting to OK mode after LoadToForm keeps the rewritten values
                            // from leaving the form marked as changed.
                            form.Mode = BoFormMode.fm_OK_MODE;
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        // The form is unfrozen here, before other forms are selected below, so it
                        // is not left frozen while focus moves.
                        form.Freeze(false);
                    }
                    try
                    {
                        // A second document is read from the form as it now stands, instead of
                        // reusing tempUdo. Its AfterUpdate runs whether or not the action
                        // succeeded, because it receives the result as an argument.
                        var obj = (Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Document_ItemDetails_PreferredVendors) as IPreferredVendors);
                        (obj as UIUDOBean).LoadFromForm(form);

                        var formParentId = GetParentFormId(form);
                        // If there is no recorded parent, or the parent is closed, this handler
                        // returns quietly, with no message, unlike the before-update case.
                        if (string.IsNullOrEmpty(formParentId))
                            return;

                        SAPbouiCOM.Form parentForm = null;
                        try { parentForm = ConnectionHolder.Application.Forms.Item(formParentId); }
                        catch { }
                        if (parentForm == null)
                            return;
                        (obj as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                        // The parent form is selected so that menu "1304" is activated while it is
                        // the active form, and focus then returns to this form.
                        parentForm.Select();
                        Memory.ReleaseComObject(parentForm);
                        ConnectionHolder.Application.Menus.Item("1304").Activate();
                        form.Select();
                        SetBubbleEvent(false);
                        return;
                    }
                    catch (Exception ex)
                    {
                        // Failures in the parent-form steps are only logged and displayed; they do
                        // not undo the update that already happened.
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                }
                finally
                {
                    // The form is released here, after both inner blocks; parentForm was released
                    // just after it was selected.
                    Memory.ReleaseComObject(form);
                }
            }
            catch(Exception e)
            {
                throw;
            }
            
        }
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Document_ItemDetails_PreferredVendors) as IPreferredVendors;
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // The whole form is loaded into tempUdo before CanDelete is asked, so the
                    // check sees the current form values.
                    form.Freeze(true);
                    (tempUdo as UIUDOBean).LoadFromForm(form);
                    // When CanDelete refuses, its ErrorDescription is shown and the deletion is
                    // cancelled.
                    if (!tempUdo.CanDelete())
                    {
                        SetBubbleEvent(false, tempUdo.ErrorDescription);
                        return;
                    }

                }
                catch (Exception ex)
                {
                    // An exception during loading or checking also cancels the deletion.
                    SetBubbleEvent(false, ex.Message);
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch(Exception e)
            {
                throw;
            }
        }
        public override void OnFormDataDeleteAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // No work is done after a delete.
                return;
            }
            catch(Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // No work is done before a load.
            try
            {
                
            }
            catch(Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // A new document is read from the freshly loaded form, and LoadToFormAfterLoad
                    // then lets it adjust the form's contents.
                    IPreferredVendors obj = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Document_ItemDetails_PreferredVendors) as IPreferredVendors;
                    (obj as UIUDOBean).LoadFromForm(form,true);
                    (obj as UIUDOBean).LoadToFormAfterLoad(form);
                }
                catch (Exception ex) { ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex); }
                finally
                {
                    // If those adjustments left the form in update mode, it is reset to OK mode so
                    // that freshly loaded data does not appear edited. This runs even when the
                    // load handling threw.
                    if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch(Exception e) { throw; }
        }
        /// <summary>
        /// Accepts only events whose FormTypeEx equals "PreferredVendorsForm"; events from any
        /// other form type are not handled.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                return businessObjectInfo.FormTypeEx == "PreferredVendorsForm";
            }
            catch(Exception e) { throw; }
        }
        #endregion
        #region Public



        #endregion
        #region private

        /// <summary>
        /// Returns the parent form ID held in the form's "ParentForm" user data source. The value
        /// is read before the finally releases the three COM wrappers, so callers receive a plain
        /// string. Any exception from the lookup goes to the caller's catch.
        /// </summary>
        private string GetParentFormId(Form form)
        {
            DataSource dataSources = form.DataSources;
            UserDataSources userDataSources = dataSources.UserDataSources;
            UserDataSource userDataSource = userDataSources.Item("ParentForm");
            try
            {
                return userDataSource.ValueEx;
            }
            finally
            {
                Memory.ReleaseComObject(userDataSource);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
            }
        }
        #endregion

    }
}
