/*
 * Handles SAP Business One form data events for the item ingredient data form by creating an
 * ItmIgdData document through the factory, filling it from the form, then validating it or writing
 * it back. Add, delete and update-before handlers cancel the event with SetBubbleEvent(false) when
 * validation fails or an exception occurs. The update pair shares the tempForm and tempUdo fields:
 * OnFormDataUpdateBefore sets them and leaves the form frozen on success, and
 * OnFormDataUpdateAfter writes the document back and unfreezes. A "Load" user data source works as
 * a flag, set to "0" before a load and "6" after an update.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Forms.Common;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.ItemIngredientData;

using PostSharp.Patterns.Diagnostics;

using System;
using System.Runtime.InteropServices;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.ItemIngredientData
{
	/// <summary>
	/// Formularz Dane skladnika artykułu (Item ingredient data)
	/// </summary>
	[EnableEvent("DORBEFEN_ItmIgdData")]
	internal partial class ItemIngredientDataDataEventHandler : ApplicationDataEvent
	{
		public ItemIngredientDataDataEventHandler() : base()
		{
		}
		/// <summary>
		/// Dodanie wpisu
		/// </summary>
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Read outside the try so the finally block can unfreeze the same form.
			var form = businessObjectInfo.CurrentForm;
			try
			{
				form.Freeze(true);
				// A failed "as" cast gives null, and the resulting NullReferenceException is
				// caught below and cancels the add.
				var udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ItmIgdData) as IItemIngredientData;
				(udo as UIUDOBean).LoadFromForm(form);
				// A false result means validation failed, and ErrorDescription then holds the
				// reason shown to the user.
				if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
				{
					CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    base.SetBubbleEvent(false);
				}
			}
			catch (Exception ex)
			{
				CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
				// The error is logged as well as shown, and bubbling is turned off so the add does
				// not proceed.
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
				base.SetBubbleEvent(false);
			}
			finally
			{
				form.Freeze(false);
			}
		}
		/// <summary>
		/// Aktualizacja -Przed
		/// </summary>
		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
                // Kept in fields so OnFormDataUpdateAfter can reuse the same form and document
                // object.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);

                tempUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ItmIgdData) as IItemIngredientData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    base.SetBubbleEvent(false);
                    // The form is unfrozen only on failure, because there is no finally here; on
                    // success it stays frozen until OnFormDataUpdateAfter unfreezes it.
                    tempForm.Freeze(false);
                }
			}
			catch (Exception ex)
			{
                tempForm.Freeze(false);
				CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
				base.SetBubbleEvent(false);
			}
		}
		/// <summary>
		/// Aktualizacja - po
		/// </summary>
		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
            try
            {
                // Add throws when the source cannot be created, for example if it already exists;
                // the empty catch ignores that so the write-back below still runs.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
            }
            catch (Exception)
            {
            }

			try
			{
				(tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Unfreezes the form that OnFormDataUpdateBefore left frozen.
                tempForm.Freeze(false);
			}
			catch (Exception ex)
			{
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
				// Returning here skips setting the "Load" flag to "6", so a failed write-back
				// leaves the flag unchanged.
				return;
			}
            try
            {
                // Marks the update as finished; errors here are ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "6";
            }
            catch (Exception)
            {
            }
		}
		/// <summary>
		/// Usunięcie wiersza
		/// </summary>
		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			var form = businessObjectInfo.CurrentForm;
			try
			{
				form.Freeze(true);
				var udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ItmIgdData) as IItemIngredientData;
				(udo as UIUDOBean).LoadFromForm(form);
				// CanDelete decides whether the delete may go ahead; on false the event is
				// cancelled with the document's ErrorDescription.
				if (!(udo).CanDelete())
				{
					CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    base.SetBubbleEvent(false);
				}
			}
			catch (Exception ex)
			{
				CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
				base.SetBubbleEvent(false);
			}
			finally
			{
				form.Freeze(false);
			}
		}
		/// <summary>
		/// Load data - po...
		/// </summary>
		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			var form = businessObjectInfo.CurrentForm;
			try
			{
				form.Freeze(true);
				var udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ItmIgdData) as IItemIngredientData;
				(udo as UIUDOBean).LoadFromForm(form);
				(udo as UIUDOBean).LoadToForm(form);
				// The certificate data on the form is cleared after the document has been written
				// to it.
				ItemIngredientDataFormHelper.ClearCertificates(businessObjectInfo.CurrentForm);
				// Any mode other than view becomes OK mode, so filling the form does not leave it
				// marked as changed.
				if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
				{
					form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
				}
			}
			catch (Exception ex)
			{
				CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				form.Freeze(false);
			}
		}

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose FormTypeEx equals "DORBEFEN_ItmIgdData" are handled.
            var result = businessObjectInfo.FormTypeEx == "DORBEFEN_ItmIgdData";
            return result;
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is looked up by FormUID through the application rather than taken from
            // CurrentForm.
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
            try
            {
                // Item throws when "Load" does not exist yet; the catch then creates it and sets
                // it to "0".
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch 
            {
                form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "0";
                
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataAddAfter(ref businessObjectInfo);
            // After a successful add, the item name and unit of measure fields are blanked.
            ClearUserDataSources(businessObjectInfo);
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataDeleteAfter(ref businessObjectInfo);
            // A delete also blanks the same name and unit of measure fields.
            ClearUserDataSources(businessObjectInfo);
        }

        /// <summary>
        /// Sets the "ItmNme" and "ItmUom" user data sources to empty strings; any error, such as a
        /// missing source, is swallowed, and the form is still unfrozen in finally.
        /// </summary>
        private static void ClearUserDataSources(PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                var dataSource = form.DataSources;
                var userDataSources = dataSource.UserDataSources;

                var nameDataSource = userDataSources.Item("ItmNme");
                var uomCodeDataSource = userDataSources.Item("ItmUom");

                nameDataSource.ValueEx = "";
                uomCodeDataSource.ValueEx = "";

                // The COM wrappers are released in reverse order of retrieval: the two data
                // sources first, then the collections that gave them.
                Marshal.ReleaseComObject(uomCodeDataSource);
                Marshal.ReleaseComObject(nameDataSource);
                Marshal.ReleaseComObject(userDataSources);
                Marshal.ReleaseComObject(dataSource);
            }
            catch
            {
            }
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
