/*
 * Handles the data events of the preferred vendors form, working through a preferred vendor
 * document created by the factory. Before an update it checks that the parent form named in the
 * form's ParentForm user data source is still open, then lets the document check the form contents
 * and cancel the save. After an update it writes the document back into the form and copies the
 * default vendor code into the parent form. The tempUdo field links the two update handlers, so
 * the before handler must run before the after handler for each save. Deletes are cancelled when
 * the document refuses them, loads run the document's after-load step, and COM handles are
 * released in finally blocks.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PreferredVendors
{
    [EnableEvent("PreferredVendorsForm")]
    public partial class PreferredVendorsDataEventHandler: CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public PreferredVendorsDataEventHandler()
        {

        }

        /// <summary>
        /// Cancels the save unless the parent form is still open and the document accepts the form
        /// data. It also leaves in tempUdo the document that OnFormDataUpdateAfter later writes
        /// back, so that handler depends on this one having run for the same save.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ptPreferredVendor) as IPreferredVendors;

                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // An empty ParentForm value means no owning form is recorded, so the save is
                    // stopped with a status bar message instead of going ahead.
                    string parenFormId = GetParentFormId(form);
                    if (string.IsNullOrEmpty(parenFormId))
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                        SetBubbleEvent(false);
                        return;
                    }
                    try
                    {
                        // Looking the form up by its id serves as the open check: if Forms.Item
                        // throws, the parent is treated as closed and the save is stopped with the
                        // same message. On success the returned handle is released at once, since
                        // only the lookup mattered.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ConnectionHolder.Application.Forms.Item(parenFormId));
                    }
                    catch
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                        SetBubbleEvent(false);
                        return;
                    }
                    form.Freeze(true);
                    ((tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean) ).LoadFromForm(form, true);
                    // LoadFromForm with true reads the current form values into tempUdo.
                    // LoadToFormBeforeUpdate returns false to reject the save, and its
                    // ErrorDescription becomes the message for the cancelled event.
                    if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, tempUdo.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception here also cancels the save, so a check that fails part way
                    // through never lets the data through.
                    SetBubbleEvent(false, ex.Message);
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // This finally block also runs on the early returns above. Freeze(false) is
                    // therefore called even when Freeze(true) was not, and the form handle is
                    // released on every path.
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }

            }
           
            
            catch (Exception)
            {              
                throw;
            }
        }
        /// <summary>
        /// If the save succeeded, it copies tempUdo back into the form, writes "5" into the Load
        /// user data source and returns the form to OK mode. It then builds a new document from the
        /// form, pushes that document's default vendor code into the parent form and calls
        /// AfterUpdate.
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
                        if (businessObjectInfo.ActionSuccess)
                        {
                            (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                            try
                            {
                                var datasource = form.DataSources;
                                var userDataSources = datasource.UserDataSources;
                                // Failures while reading or writing the Load data source are
                                // ignored by the empty catch, so the switch to OK mode below still
                                // happens.
                                var userDataSource = userDataSources.Item("Load");
                                try
                                {
                                    userDataSource.ValueEx = "5";
                                }
                                finally
                                {
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(datasource);
                                }
                            }
                            catch { }
                            // Setting OK mode after LoadToForm keeps the form from staying in
                            // update mode because of the values just written.
                            form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;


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
                        // This second block runs whether or not the save succeeded. ActionSuccess
                        // is passed on to AfterUpdate instead of deciding whether the block runs.
                        var obj = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ptPreferredVendor) as IPreferredVendors;
                        (obj as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        var parentFormId = GetParentFormId(form);
                        
                        if(string.IsNullOrEmpty(parentFormId))
                        {
                            return;
                        }
                        SAPbouiCOM.Form parentForm = null;
                        try
                        {
                            parentForm = ConnectionHolder.Application.Forms.Item(parentFormId);
                        }
                        catch { }
                        // If the parent form is not recorded or cannot be found, the method
                        // returns before AfterUpdate and SetBubbleEvent, and the parent's default
                        // vendor is left unchanged.
                        if(parentForm == null)
                        {
                            return;
                        }
                        SetDefaultVendor(parentForm, obj.GetDefaultVendorCode());
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(parentForm);
                        (obj as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);

                        // Reached only after the parent form was found and its vendor field was
                        // written.
                        SetBubbleEvent(false);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                }


                finally
                {
                    // Only the current form is released here; parentForm is released after its use.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
                    }

            

            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Reads the form into a new document stored in tempUdo and cancels the delete with that
        /// document's ErrorDescription when CanDelete returns false. An exception cancels the
        /// delete too.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                tempUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ptPreferredVendor) as IPreferredVendors;

                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    if (!tempUdo.CanDelete())
                    {
                        SetBubbleEvent(false, tempUdo.ErrorDescription);
                    }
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

            
            
            catch (Exception)
            {
                throw;
            }
        }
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
        /// The document reads the loaded form values with LoadFromForm and the true flag, then
        /// fills the form back through LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var obj = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptPreferredVendor) as IPreferredVendors;
                    (obj as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                    (obj as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Filling the form after a load can put it into update mode. Switching back to
                    // OK mode keeps a freshly loaded record from showing as changed.
                    if(form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }

            
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// This class handles only events whose FormTypeEx equals "PreferredVendorsForm", the same
        /// form type named in EnableEvent.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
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
        /// Returns the value of the ParentForm user data source, which may be empty. The value is
        /// read before the finally block releases the data source objects in reverse order of how
        /// they were obtained.
        /// </summary>
        private string GetParentFormId(SAPbouiCOM.Form form)
        {
            var ds = form.DataSources;
            var userDatasources = ds.UserDataSources;
            var parentForm = userDatasources.Item("ParentForm");
            try
            {
                return parentForm.ValueEx;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(parentForm);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDatasources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
            }
        }
        /// <summary>
        /// Writes vendorCode into the edit text of item "16" on the given form. The caller owns
        /// that form and releases it.
        /// </summary>
        private void SetDefaultVendor(SAPbouiCOM.Form form, string vendorCode)
        {           
            var items = form.Items;
            var tbItem = items.Item("16");
            var editText = tbItem.Specific as SAPbouiCOM.EditText;
            try
            {
                editText.Value = vendorCode;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(editText);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tbItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }

        }
    }
}
