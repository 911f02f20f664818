/*
 * Handles data events of the preferred-vendors form, which is opened from a parent form whose id
 * is kept in the form's ParentForm user data source. Before an update it checks that the parent
 * form still exists and lets a document object validate the form. After a successful update it
 * reloads the form from that object, and after any update it copies the default vendor code back
 * to the parent form. Before a delete it asks a document object whether deletion is allowed, and
 * after a load it refreshes the form. Each COM object these handlers take from a form is released
 * once used.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors;
using SAPbouiCOM;
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PreferredVendors
{
    /// <summary>
    /// The form type named here is the same one HandleEvent compares against, so both must change
    /// together.
    /// </summary>
    [EnableEvent("PreferredVendorsForm")]
    public class PreferredVendorsDataEventHandler : ApplicationDataEvent
    {
        public PreferredVendorsDataEventHandler()
        {
        }

        #region [Form Data Update]

        /// <summary>
        /// Calling SetBubbleEvent(false) anywhere in this handler cancels the save.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // tempUdo is shared with OnFormDataUpdateAfter, which reloads the form from it, so
                // the after handler depends on this one having run for the same save.
                this.tempUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.piPreferredVendors) as API.Documents.ItemDetails.PreferredVendors.IPreferredVendors;
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

                try
                {
                    // An empty id is treated the same as a closed parent form: the save is
                    // cancelled, because the default vendor could not be written back afterwards.
                    string parentFormId = GetParentFormId(form);
                    if (string.IsNullOrEmpty(parentFormId))
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                        SetBubbleEvent(false);
                        return;
                    }
                    try
                    {
                        // The lookup only proves the parent form is still open, so the returned
                        // object is released at once; any exception from it is treated as a closed
                        // parent and cancels the save.
                        Memory.ReleaseComObject(ConnectionHolder.Application.Forms.Item(parentFormId));
                    }
                    catch
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                        SetBubbleEvent(false);
                        return;
                    }

                    // The early returns above also pass through the finally block, so
                    // Freeze(false) and the release of form run there too, even though the form
                    // was never frozen.
                    form.Freeze(true);
                    (tempUdo as API.Core.UIUDOBean).LoadFromForm(form, true);

                    // When the document rejects the form contents, the save is cancelled and its
                    // ErrorDescription is passed as the message.
                    if(!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, tempUdo.ErrorDescription);
                }
                catch (Exception exc)
                {
                    // Any exception cancels the save and is also registered and displayed, so a
                    // failure never lets the update go through silently.
                    SetBubbleEvent(false, exc.Message);
                    ExceptionHandler.RegisterErrorAndDisplay(exc.Message, exc: exc);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs after the save attempt; businessObjectInfo.ActionSuccess tells whether it
        /// succeeded.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                
                try
                {
                    try
                    {
                        form.Freeze(true);
                        // Only a successful save reloads the form from tempUdo, which
                        // OnFormDataUpdateBefore filled from the form.
                        if (businessObjectInfo.ActionSuccess)
                        {
                            (tempUdo as API.Core.UIUDOBean).LoadToForm(form);

                            try
                            {
                                DataSource dataSource = form.DataSources;
                                UserDataSources userDataSources = dataSource.UserDataSources;
                                // A missing "Load" data source is swallowed by the empty catch
                                // below, and the form is still set to OK mode.
                                UserDataSource userDataSource = userDataSources.Item("Load");
                                try
                                {
                                   userDataSource.ValueEx = 5.ToString();
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(userDataSource);
                                    Memory.ReleaseComObject(userDataSources);
                                    Memory.ReleaseComObject(dataSource);
                                }
                            }
                            catch
                            { }

                            // Setting OK mode after the reload keeps the just-saved form from
                            // showing as changed.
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


                    // This step runs whether or not the save succeeded; a failure in it is reported
                    // and does not undo the completed save.
                    try
                    {
                        // A fresh document object is read from the form as it now stands, rather
                        // than reusing tempUdo.
                        IPreferredVendors preferredVendors = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.piPreferredVendors) as IPreferredVendors;
                        (preferredVendors as API.Core.UIUDOBean).LoadFromForm(form);

                        string parentFormId = GetParentFormId(form);
                        // Returning here still runs the outer finally, so form is released.
                        if (string.IsNullOrEmpty(parentFormId))
                            return;
                        
                        Form parentForm = null;
                        try
                        {
                            // The empty catch leaves parentForm null when the parent form has been
                            // closed, and the check below then returns without writing back.
                            parentForm = ConnectionHolder.Application.Forms.Item(parentFormId);
                        }
                        catch
                        { }
                        if (parentForm == null)
                            return;


                        try
                        {
                            // If writing the vendor code throws, AfterUpdate is skipped; the catch
                            // below reports the error and the finally still releases parentForm.
                            SetDefaultVendor(parentForm, preferredVendors.GetDefaultVendorCode());
                            (preferredVendors as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                            SetBubbleEvent(false);
                        }
                        finally
                        {
                            Memory.ReleaseComObject(parentForm);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }                


            }
            catch(Exception exc)
            {
                throw;
            }
        }

        #endregion

        #region [Form Data Delete]

        /// <summary>
        /// The document object is rebuilt from the form so that CanDelete judges the record
        /// currently shown.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                this.tempUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.piPreferredVendors) as API.Documents.ItemDetails.PreferredVendors.IPreferredVendors;
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    (tempUdo as API.Core.UIUDOBean).LoadFromForm(form);

                    // A refused delete is cancelled with the document's ErrorDescription as the
                    // message.
                    if (!tempUdo.CanDelete())
                        SetBubbleEvent(false, tempUdo.ErrorDescription);
                }
                catch (Exception exc)
                {
                    SetBubbleEvent(false, exc.Message);
                    ExceptionHandler.RegisterErrorAndDisplay(exc.Message, exc: exc);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        #endregion

        #region [Form Data Load]

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

        }
        /// <summary>
        /// Any exception here is only registered and displayed; the loaded data stays on the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    API.Documents.ItemDetails.PreferredVendors.IPreferredVendors customTimeUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.piPreferredVendors) as API.Documents.ItemDetails.PreferredVendors.IPreferredVendors;

                    (customTimeUDO as API.Core.UIUDOBean).LoadFromForm(form, true);
                    (customTimeUDO as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                }
                catch (Exception exc)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
                }
                finally
                {
                    // Writing values back in LoadToFormAfterLoad can switch the form to update
                    // mode; resetting it to OK mode shows the freshly loaded record as unchanged.
                    if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        #endregion

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "PreferredVendorsForm";
        }

        #region [Helpers]

        /// <summary>
        /// Returns the ParentForm user data source value, which may be empty; callers treat empty
        /// as having no parent form to update. The value is read before the finally block releases
        /// the three COM objects.
        /// </summary>
        private string GetParentFormId(Form form)
        {
            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
            SAPbouiCOM.UserDataSource userDataSource = userDataSources.Item("ParentForm");
            try
            {
                return userDataSource.ValueEx;
            }
            finally
            {
                Memory.ReleaseComObject(userDataSource);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
            }
        }
        /// <summary>
        /// Writes vendorCode into item "16" of the given form, which must be an EditText. The
        /// caller keeps ownership of form; only the objects obtained here are released.
        /// </summary>
        private void SetDefaultVendor(Form form, string vendorCode)
        {
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item itm = items.Item("16");
            SAPbouiCOM.EditText edTemp = itm.Specific as SAPbouiCOM.EditText;
            try
            {
                edTemp.Value = vendorCode;
            }
            finally
            {
                Memory.ReleaseComObject(edTemp);
                Memory.ReleaseComObject(itm);
                Memory.ReleaseComObject(items);
            }
        }


        #endregion

    }
}
