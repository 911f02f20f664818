/*
 * Handles SAP Business One data events for the preferred vendors form and hands validation and
 * form syncing to a preferred-vendors UDO object built by UdoFactoryClass. Before an update or a
 * delete, the handler loads the form into a new object kept in tempUdo and cancels the event if
 * that object rejects the change. The update-after handler reuses that same tempUdo, so it depends
 * on the update-before handler having run first. Each handler freezes the form while it works and
 * releases its COM references in finally blocks. An update also needs the parent form named in the
 * ParentForm user data source to still be open.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors;
using SAPbouiCOM;
using NLog;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.Utils.Services.SettingsCache;
using CylaLia.ProcessForce.API.Exceptions;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PreferredVendors
{
    /// <summary>
    /// The attribute names the same form type that HandleEvent checks, so only this form's data
    /// events reach these overrides.
    /// </summary>
    [EnableEvent("PreferredVendorsForm")]
    public class PreferredVendorsDataEventHandler : ApplicationDataEvent
    {
        public PreferredVendorsDataEventHandler()
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // tempUdo is replaced on every update and delete attempt, and
                // OnFormDataUpdateAfter reads whatever object the latest before handler stored.
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_T_PROCESSFORCE_PREFERREDVENDORS) as IPreferredVendors;
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

                try
                {
                    // An empty ParentForm value means no parent was recorded, so the update is
                    // refused with a status bar message before any data is read.
                    var parentFormId = GetParentFormId(form);
                    if (string.IsNullOrEmpty(parentFormId))
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedErr" +
                                                      "or");
                        SetBubbleEvent(false);
                        return;
                    }
                    try
                    {
                        // Forms.Item throws when no open form has that ID, so this lookup works as
                        // a check that the parent is still open. The returned reference is only
                        // needed for that check and is released at once.
                        Memory.ReleaseComObject(ConnectionHolder.Application.Forms.Item(parentFormId));
                    }
                    catch
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedErr" +
                                                      "or");
                        SetBubbleEvent(false);
                        return;
                    }

                    // The finally block unfreezes and releases the form even when loading or
                    // validation throws, so the UI is never left frozen.
                    form.Freeze(true);
                    (tempUdo as UIUDOBean).LoadFromForm(form, true);

                    // When LoadToFormBeforeUpdate returns false, the update is cancelled and the
                    // object's ErrorDescription is passed along as the reason.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, tempUdo.ErrorDescription);
                }
                catch (System.Exception ex)
                {
                    // Any exception cancels the update as well as being logged and shown, so a
                    // failure during validation cannot let the write go through.
                    SetBubbleEvent(false, ex.Message);
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, showUser: true, ex: ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    // The form is refreshed from tempUdo only after a successful write. A failed
                    // write leaves the form as the user left it.
                    if (businessObjectInfo.ActionSuccess)
                    {
                        (tempUdo as UIUDOBean).LoadToForm(form);

                        try
                        {
                            //nie wiedziec czemu kiedy zapisano rekord sabper nie odznacza pole wskazujące dodanie dokumentu
                            //więc reseujemy 
                            DataSources dataSources = form.DataSources;
                            UserDataSources userDataSources = dataSources.UserDataSources;
                            var datasource = userDataSources.Item("Load");
                            try
                            {
                                // Any failure while setting the Load user data source is
                                // swallowed, so the form still reaches OK mode below.
                                datasource.ValueEx = 5.ToString();
                            }
                            finally
                            {
                                Memory.ReleaseComObject(datasource);
                                Memory.ReleaseComObject(userDataSources);
                                Memory.ReleaseComObject(dataSources);
                            }
                        }
                        catch
                        {

                        }
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, showUser: true, ex: ex);
                }
                finally
                {
                    // The form is unfrozen here but not released, because the next block still
                    // reads from it. It is released in the later finally block.
                    form.Freeze(false);
                }

                try
                {
                    // A fresh object is loaded from the already refreshed form instead of reusing
                    // tempUdo, so AfterUpdate works from the values now shown on the form.
                    var udoPvForm = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_T_PROCESSFORCE_PREFERREDVENDORS) as IPreferredVendors;
                    (udoPvForm as UIUDOBean).LoadFromForm(form);

                    var parentFormId = GetParentFormId(form);
                    if (string.IsNullOrEmpty(parentFormId))
                    {
                        return;
                    }

                    // A failed lookup is treated the same as a closed parent form: the method
                    // returns quietly with nothing shown to the user.
                    Form parentFrom = null;
                    try
                    {
                        parentFrom = ConnectionHolder.Application.Forms.Item(parentFormId);
                    }
                    catch
                    {

                    }
                    if (parentFrom == null)
                    {
                        return;
                    }

                    (udoPvForm as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);

                    // Selecting the parent makes it the active form at the moment the menu is
                    // activated. Focus then moves back to this form.
                    parentFrom.Select();
                    Memory.ReleaseComObject(parentFrom);
                    ConnectionHolder.Application.Menus.Item("1304").Activate();
                    form.Select();
                    SetBubbleEvent(false);
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, showUser: true, ex: ex);
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }

            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_T_PROCESSFORCE_PREFERREDVENDORS) as IPreferredVendors;
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    (tempUdo as UIUDOBean).LoadFromForm(form);

                    // If CanDelete returns false, the delete is cancelled and the object's
                    // ErrorDescription is passed along as the reason.
                    if (!tempUdo.CanDelete())
                        SetBubbleEvent(false, tempUdo.ErrorDescription);
                }
                catch (System.Exception ex)
                {
                    // Exceptions cancel the delete, the same way failures cancel an update.
                    SetBubbleEvent(false, ex.Message);
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, showUser: true, ex: ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // A separate local object is used instead of tempUdo, so loading a record
                    // leaves any state held for a pending update untouched.
                    var udoItemMasterData= UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_T_PROCESSFORCE_PREFERREDVENDORS) as IPreferredVendors;
                    (udoItemMasterData as UIUDOBean).LoadFromForm(form, true);
                    (udoItemMasterData as UIUDOBean).LoadToFormAfterLoad(form);
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, showUser: true, ex: ex);
                }
                finally
                {
                    // Writing values into the form during load can leave it in update mode.
                    // Resetting it to OK mode in finally runs even when loading failed, so the
                    // freshly loaded record does not look modified.
                    if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;

                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Returns true only for forms whose FormTypeEx is exactly "PreferredVendorsForm";
                // events from any other form type are ignored.
                return businessObjectInfo.FormTypeEx == "PreferredVendorsForm";
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the parent form's unique ID from the ParentForm user data source. An empty result
        /// tells callers that no parent is linked.
        /// </summary>
        private string GetParentFormId(Form form)
        {
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var userDataSource = userDataSources.Item("ParentForm");
            try
            {
                // ValueEx is read before the finally block runs, so the returned string is still
                // valid after the three COM wrappers are released.
                return userDataSource.ValueEx;
            }
            finally
            {
                Memory.ReleaseComObject(userDataSource);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
            }
        }
    }
}
