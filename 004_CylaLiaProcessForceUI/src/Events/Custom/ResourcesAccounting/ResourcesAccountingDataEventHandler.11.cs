/*
 * Handles SAP Business One form data events for the DORBEFEN_ORAC form type, checking and
 * refreshing a resources accounting document around add, update, delete and load. Each "before"
 * handler gets a new document from the UDO factory and fills it from the form. If the check fails
 * or throws, it shows the error in the status bar and calls SetBubbleEvent(false) to stop the
 * action. The update pair shares state: the document filled before the update is kept in tempUdo
 * and written back to the form after it, so the before handler must run first. Handlers freeze the
 * form while working and unfreeze it in finally blocks.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.UDO;
using CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourcesAccounting;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Reflection;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourcesAccounting
{
    [EnableEvent("DORBEFEN_ORAC")]
    internal class ResourcesAccountingDataEventHandler : ApplicationDataEvent
    {
        public ResourcesAccountingDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    // A new document is created for every add, so no values carry over from an
                    // earlier event; the following line copies the current form contents into it.
                    var docUDO = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ResourcesAccounting) as IResourcesAccounting;
                    ((UIUDOBean)docUDO).LoadFromForm(form);
                    // LoadToFormBeforeAdd returning false means the document rejects the add; its
                    // ErrorDescription supplies the message, and SetBubbleEvent(false) stops the
                    // platform from saving.
                    if (!((UIUDOBean)docUDO).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", docUDO.ErrorDescription);
                        SetBubbleEvent(false);

                    }
                } catch (InvalidOperationException ex) {
                  // InvalidOperationException gets the same message, registration and cancel as
                  // any other exception caught below.
                  StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                  Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                  SetBubbleEvent(false);
                } catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    // Unfreezing in finally lets the form redraw even when the check failed or
                    // threw.
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The grid is filled only after a successful add; a failed add leaves the form
                // untouched.
                if (businessObjectInfo.ActionSuccess)
                {
                    ResourceAccountingTitles accountTitles = new ResourceAccountingTitles();
                    SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                    form.Freeze(true);
                    try
                    {
                        Grid grid = form.Items.Item("rscAcct").Specific as Grid;
                        // The number of account rows comes from reflection over the property list
                        // of a fresh document's Accounts object, not from stored data, so adding a
                        // matching property to that type adds a row.
                        PropertyInfo[] accountsProps = (UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ResourcesAccounting) as IResourcesAccounting).Accounts.GetType().GetProperties();
                        int accountsCount = GetAccountsCount(accountsProps);
                        var dTable = grid.DataTable;
                        // Rows.Add(n) appends n rows at once, and the loop then writes titles into
                        // rows 0 to n-1 with GetTitle(i); for a count of 3 that is titles 0, 1 and
                        // 2.
                        dTable.Rows.Add(accountsCount);
                        for (int i = 0; i < accountsCount; i++)
                        {
                            dTable.SetValue("title", i, accountTitles.GetTitle(i));

                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Counts properties whose names start with "U_", except U_Title and U_LineNum. For
        /// example, U_Title, U_LineNum, U_Acct1, U_Acct2 and Code give 2. An empty array gives 0,
        /// so no rows are added.
        /// </summary>
        private int GetAccountsCount(PropertyInfo[] accountsProps)
        {
            int count = 0;

            foreach (PropertyInfo prop in accountsProps)
            {
                if (prop.Name.StartsWith("U_") && !prop.Name.Equals("U_Title") && !prop.Name.Equals("U_LineNum"))
                    count++;
            }

            return count;

        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm; ;
                try
                {
                    // The form is fetched again by FormUID from the application's form collection,
                    // replacing the CurrentForm reference taken above.
                    form = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                    // Stored in the tempUdo field rather than a local because
                    // OnFormDataUpdateAfter reads this same document back.
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ResourcesAccounting) as IResourcesAccounting;
                    ((UIUDOBean)tempUdo).LoadFromForm(form);
                    // A false result from LoadToFormBeforeUpdate cancels the update and shows the
                    // document's ErrorDescription.
                    if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);

                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);

                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }


        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Writes the document kept in tempUdo by OnFormDataUpdateBefore back onto the
                // form. Errors here are shown and registered, but SetBubbleEvent is not called.
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                form.Freeze(true);
                try
                {
                    ((UIUDOBean)tempUdo).LoadToForm(form);
                    form.Freeze(false);
                }
                catch (Exception ex)
                {
                    form.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);

                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var docUDO = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ResourcesAccounting) as IResourcesAccounting;
                    ((UIUDOBean)docUDO).LoadFromForm(form);
                    // CanDelete decides whether the document loaded from the form may be removed;
                    // false cancels the delete with the document's ErrorDescription.
                    if (!docUDO.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", docUDO.ErrorDescription);
                        SetBubbleEvent(false);

                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);

                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Resets the "Load" user data source to "0" before every load. If Item throws,
                    // for instance because the source does not exist yet, the catch creates it as
                    // a short number of size 5 and then sets it.
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            }
            catch (Exception ex)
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

                    var docUDO = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ResourcesAccounting) as IResourcesAccounting;
                    ((UIUDOBean)docUDO).LoadFromForm(form, new string[] { "header" });
                    ((UIUDOBean)docUDO).LoadToForm(form);
                    {
                        // A form not in view mode is set to OK mode after LoadToForm, so the
                        // values just written do not leave it in update mode.
                        if (form.Mode != BoFormMode.fm_VIEW_MODE)
                            form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    // Load errors are shown and registered but do not cancel the event.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_ORAC are handled. All other forms are ignored by this
            // handler.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ORAC";
        }
    }
}
