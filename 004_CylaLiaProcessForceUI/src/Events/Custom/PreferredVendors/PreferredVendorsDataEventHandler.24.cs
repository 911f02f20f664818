/*
 * Runs the data events of the preferred-vendors form, which keeps the UID of its parent form in
 * the ParentForm user data source. Before an update, the parent form must still be open and the
 * document object must accept the form's data. After a successful update, the document is written
 * back, the form returns to OK mode, and the default vendor code is copied into the parent form.
 * The tempUdo field carries the document from a Before handler to its After counterpart. The Load
 * user data source is set to 5 after an update and to 0 before a record load, and the item-event
 * handler reads it to skip matrix loads.
 */
using CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.UI.Events.Chooser.ChooserTypes;
using CylaLia.ProcessForce.UI.Events.Chooser;
using SBODI = SAPbobsCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Chooser.Params;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.PreferredVendors
{
    [EnableEvent("PreferredVendorsForm")]
    public partial class PreferredVendorsDataEventHandler : ApplicationDataEvent
    {
		/// <summary>
		/// Cancels the update with a status-bar message when no parent UID is stored or no form
		/// with that UID can be fetched. The fetched parent form is released at once because it
		/// serves only as an existence check.
		/// </summary>
		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Stored in the field so that OnFormDataUpdateAfter can write this same document back
			// to the form once the update succeeds.
			tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PreferredVendors) as IPreferredVendors;
			var form = businessObjectInfo.CurrentForm;
			try
			{
				var parentFormId = GetParentFormId(form);
				if (string.IsNullOrEmpty(parentFormId))
				{
					StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
					SetBubbleEvent(false);
					return;
				}

				try
				{
					CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ConnectionHolder.Application.Forms.Item(parentFormId));
				}
				catch
				{
					StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
					SetBubbleEvent(false);
					return;
				}
				// The form is frozen only after the parent checks. The finally block unfreezes it
				// on every path, including the early returns.
				form.Freeze(true);
				((tempUdo as UIUDOBean)).LoadFromForm(form);

				// When LoadToFormBeforeUpdate returns false, the save is blocked and the
				// document's ErrorDescription is shown.
				if (!((tempUdo as UIUDOBean)).LoadToFormBeforeUpdate(form))
					SetBubbleEvent(false, tempUdo.ErrorDescription);
			}
			catch (Exception ex)
			{
				// Any exception also blocks the save, so the update doesn't go ahead after an
				// error.
				SetBubbleEvent(false, ex.Message);
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
			}
			finally
			{
				form.Freeze(false);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
			}
		}
		/// <summary>
		/// Runs two independent steps. The first writes the saved document back and runs only when
		/// ActionSuccess is true. The second copies the default vendor to the parent form and runs
		/// whether or not the update succeeded. An error in the first step is reported and doesn't
		/// stop the second.
		/// </summary>
		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
            var form = businessObjectInfo.CurrentForm;
            try
            {
                try
                {
                    form.Freeze(true);
                    if (businessObjectInfo.ActionSuccess)
                    {
                        ((tempUdo as UIUDOBean)).LoadToForm(form);
                        try
                        {
                            var dataSources = form.DataSources;
                            var userDataSources = dataSources.UserDataSources;
                            var loadUserDataSource = userDataSources.Item("Load");
                            try
                            {
                                // Setting Load to 5 makes the item-event handler cancel the next
                                // five matrix loads, lowering the count by 1 each time (5, 4, 3,
                                // 2, 1); at 0 loads go through again. A failure here is ignored.
                                loadUserDataSource.ValueEx = "5";
                            }
                            finally
                            {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(loadUserDataSource);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                            }
                        }
                        catch
                        {

                        }
                        // OK mode marks the form as saved after LoadToForm has changed its
                        // contents.
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }

                try
                {
                    // A fresh document is read from the form after the write-back. This local
                    // hides the tempUdo field inside this block.
                    IPreferredVendors tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PreferredVendors) as IPreferredVendors;
                    (tempUdo as UIUDOBean).LoadFromForm(form);
                    var parentFormId = GetParentFormId(form);
                    if (string.IsNullOrEmpty(parentFormId))
                        return;
                    SAPbouiCOM.Form parentForm = null;
                    try
                    {
                        parentForm = ConnectionHolder.Application.Forms.Item(parentFormId);
                    }
                    catch
                    {

                    }
                    if (parentForm == null)
                        return;
                    // This copies the default vendor code back to the item form. A failure is
                    // reported; the completed save stays.
                    try
                    {
                        SetDefaultVendor(parentForm, tempUdo.GetDefaultVendorCode());
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(parentForm);
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
		/// <summary>
		/// Blocks deletion when the document's CanDelete check fails and shows its
		/// ErrorDescription. Exceptions also block deletion.
		/// </summary>
		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PreferredVendors) as IPreferredVendors;
			var form = businessObjectInfo.CurrentForm;
			try
			{
				form.Freeze(true);
				((tempUdo as UIUDOBean)).LoadFromForm(form);

				if (!tempUdo.CanDelete())
					SetBubbleEvent(false, tempUdo.ErrorDescription);
			}
			catch (Exception ex)
			{
				SetBubbleEvent(false, ex.Message);
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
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
		/// <summary>
		/// Resets Load to 0 before a record is loaded, so the matrix loads for that record aren't
		/// skipped by a count left over from an earlier update. Errors, such as a missing Load data
		/// source, are ignored.
		/// </summary>
		public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var dataSources = form.DataSources;
                var userDataSources = dataSources.UserDataSources;
                var loadUserDataSource = userDataSources.Item("Load");
                try
                {
                    loadUserDataSource.ValueEx = "0";
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(loadUserDataSource);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch
            {

            }
        }
		/// <summary>
		/// Passes the loaded record through a fresh document object and back, so the form shows the
		/// values the document holds after reading it.
		/// </summary>
		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PreferredVendors) as IPreferredVendors;
			var form = businessObjectInfo.CurrentForm;
			try
			{
				form.Freeze(true);
				((tempUdo as UIUDOBean)).LoadFromForm(form);
				((tempUdo as UIUDOBean)).LoadToForm(form);

			}
			catch (Exception ex)
			{
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
			}
			finally
			{
                // Writing values back can leave the form in update mode. Switching back to OK mode
                // keeps a just-loaded record from looking edited.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
				form.Freeze(false);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
			}
		}

		/// <summary>
		/// Limits these handlers to forms of type PreferredVendorsForm.
		/// </summary>
		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			return businessObjectInfo.FormTypeEx == "PreferredVendorsForm";
		}

        /// <summary>
        /// Returns the ParentForm user data source value; an empty value means no parent form is
        /// recorded. The COM references are released whether or not reading the value throws.
        /// </summary>
        private string GetParentFormId(SAPbouiCOM.Form form)
        {
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var parentFormUserDataSource = userDataSources.Item("ParentForm");
            try
            {
                return parentFormUserDataSource.ValueEx;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(parentFormUserDataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
            }
        }
        /// <summary>
        /// Writes vendorCode into the edit text with item UID 16 on the given form; the caller
        /// releases the form itself.
        /// </summary>
        private void SetDefaultVendor(SAPbouiCOM.Form form, string vendorCode)
        {
            var items = form.Items;
            var item = items.Item("16");
            var editText = item.Specific as EditText;
            try
            {
                editText.Value = vendorCode;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(editText);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }
    }
}
