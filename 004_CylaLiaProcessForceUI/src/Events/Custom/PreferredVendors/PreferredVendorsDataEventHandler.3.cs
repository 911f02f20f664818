/*
 * Handles data events for forms of type "PreferredVendorsForm". It validates and vetoes saves and
 * deletions through a document object built by UdoFactoryClass, and after a save it refreshes the
 * form and its parent form. The id of the parent form is kept in the "ParentForm" user data
 * source. The tempUdo field links the update handlers: OnFormDataUpdateBefore fills it from the
 * form, and OnFormDataUpdateAfter writes it back, so the before-update event must run first. Each
 * handler releases the COM handle of the event's form when it finishes.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors;
using SAPbouiCOM;
using BoFormMode = SAPbouiCOM.BoFormMode;
using String = System.String;

namespace CylaLia.ProcessForce.UI.Events.Custom.PreferredVendors
{
    /// <summary>
    /// HandleEvent checks the same form type string, so the two must be changed together.
    /// </summary>
    [EnableEvent("PreferredVendorsForm")]
    public class PreferredVendorsDataEventHandler : ApplicationDataEvent
    {
        public PreferredVendorsDataEventHandler()
        {
        }

        /// <summary>
        /// A new document object is stored in tempUdo on every call, before any check. The
        /// after-update handler therefore always sees the object from the latest before-update
        /// event, even when that update was refused.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            tempUdo =
                UdoFactoryClass.CreateDocument("", ObjectTypes.PreferredVendorsForm) as IPreferredVendors;

            var form = businessObjectInfo.CurrentForm;
            try
            {
                // An empty parent id means no parent form is recorded, and the update is refused
                // with a status-bar message.
                var parentFormId = GetParentFormId(form);

                if (String.IsNullOrEmpty(parentFormId))
                {
                    StatusBarTools.DisplayMessage(
                        "DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                    SetBubbleEvent(false);
                    return;
                }

                try
                {
                    // This lookup only checks that the parent form is still open, because
                    // Forms.Item throws for an unknown id. The handle is not needed further, so it
                    // is released at once.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ConnectionHolder.Application.Forms.Item(parentFormId));
                }
                catch
                {
                    StatusBarTools.DisplayMessage(
                        "DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                    SetBubbleEvent(false);
                    return;
                }

                // The early returns above still pass through the finally block, which calls
                // Freeze(false) and releases the form.
                form.Freeze(true);

                (tempUdo as UIUDOBean)
                    .LoadFromForm(form, true);

                // A false result refuses the update and shows the object's ErrorDescription. A
                // true result lets the save go ahead.
                if ((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form) == false)
                    SetBubbleEvent(false, (tempUdo as IUDOBean).ErrorDescription);
            }
            catch (Exception ex)
            {
                // An unexpected exception refuses the save and is also logged and displayed.
                SetBubbleEvent(false, ex.Message);
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                // The form handle from businessObjectInfo is released here, so it must not be used
                // after this method returns.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs after the save. The first block rewrites the form only on success. The second block
        /// refreshes the parent form whether or not the save succeeded.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                try
                {
                    form.Freeze(true);
                    // Only a successful save copies tempUdo back into the form and resets the
                    // "Load" source and the mode.
                    if (businessObjectInfo.ActionSuccess)
                    {
                        (tempUdo as UIUDOBean).LoadToForm(form);
                        try
                        {
                            var dataSources = form.DataSources;
                            var userDataSources =
                                dataSources.UserDataSources;
                            var contextDataSource =
                                userDataSources.Item("Load");
                            try
                            {
                                // The value "5" is written as text. Any failure while reaching or
                                // setting "Load", such as the source not existing, is swallowed by
                                // the empty catch, so the mode reset below still runs.
                                contextDataSource.ValueEx =
                                    5.ToString();
                            }
                            finally
                            {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(contextDataSource);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                            }
                        }
                        catch
                        {
                        }

                        // Setting OK mode marks the just-saved form as having no pending changes.
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }

                try
                {
                    // This is a separate object read from the current form, not tempUdo.
                    // AfterUpdate on it is told whether the save succeeded.
                    var udo =
                        UdoFactoryClass.CreateDocument(
                            string.Empty,
                            ObjectTypes.PreferredVendorsForm) as IPreferredVendors;

                    (udo as UIUDOBean).LoadFromForm(form);

                    String parentFormId = GetParentFormId(form);

                    if (String.IsNullOrEmpty(parentFormId))
                    {
                        return;
                    }

                    Form parentForm = null;

                    // An id that no longer resolves leaves parentForm null, and the refresh is
                    // skipped without a message, unlike the before-update check.
                    try
                    {
                        parentForm = ConnectionHolder.Application.Forms.Item(parentFormId);
                    }
                    catch
                    {
                    }

                    if (parentForm == null)
                    {
                        return;
                    }

                    (udo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);

                    // The order matters. The parent is selected so that menu "1304" is activated
                    // on it, and then this form is selected again so focus returns here.
                    parentForm.Select();
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(parentForm);
                    ConnectionHolder.Application.Menus.Item("1304").Activate();
                    form.Select();

                    // An exception in this refresh block is reported; the committed save stays.
                    SetBubbleEvent(false);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Refuses a deletion when the document object's CanDelete returns false or an exception
        /// occurs. This handler also replaces tempUdo.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            tempUdo =
                UdoFactoryClass.CreateDocument("", ObjectTypes.PreferredVendorsForm) as IPreferredVendors;

            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                (tempUdo as UIUDOBean).LoadFromForm(form);
                if ((tempUdo as IUDOBean).CanDelete() == false)
                    SetBubbleEvent(false, (tempUdo as IUDOBean).ErrorDescription);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Reads the loaded record into a document object, then lets it adjust the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                try
                {
                    form.Freeze(true);
                    IPreferredVendors udo =
                        UdoFactoryClass.CreateDocument(String.Empty,
                            ObjectTypes.PreferredVendorsForm) as IPreferredVendors;
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // The form is put back into OK mode if it is in update mode, so values written
                    // during loading do not leave the record marked as changed.
                    if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                    form.Freeze(false);
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive.
            return businessObjectInfo.FormTypeEx == "PreferredVendorsForm";
        }

        /// <summary>
        /// Returns the text in the "ParentForm" user data source. If that source is missing, Item
        /// throws to the caller, whose catch block handles it. The three COM wrappers are released
        /// only after the string has been read, and the returned string is not affected by their
        /// release.
        /// </summary>
        private String GetParentFormId(Form form)
        {
            var dataSources = form.DataSources;
            var userDataSources =
                dataSources.UserDataSources;
            var dataSource = userDataSources.Item("ParentForm");
            try
            {
                return dataSource.ValueEx;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
            }
        }
    }
}
