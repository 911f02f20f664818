/*
 * Runs the data events of the inventory register form: before an add, update or delete it builds
 * an inventory register document from the form's current values and asks it to validate,
 * cancelling the event when the check fails or throws. After a load or update it writes the
 * document back into the form. HandleEvent limits all of this to forms of type "DORBEFEN_InvReg".
 * The update pair shares state: OnFormDataUpdateBefore stores the form and document in tempForm
 * and tempUdo, and OnFormDataUpdateAfter reuses them, so it depends on the before event having run
 * first. Failures are shown on the status bar and passed to ExceptionHandler.
 */
using System;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.InventoryRegister;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.InventoryRegister
{
	[EnableEvent("DORBEFEN_InvReg")]
	internal partial class InventoryRegisterDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
	{
		public InventoryRegisterDataEventHandler()
			: base()
		{
		}
		/// <summary>
		/// The document starts empty and is filled from the form, so LoadToFormBeforeAdd checks
		/// exactly what the user entered. A false result or any exception cancels the add.
		/// </summary>
		public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
		{
			#region Pre operations
			#endregion
			#region Operations
			Form currentForm = businessObjectInfo.CurrentForm;
			try
			{
				// The form stays frozen while the document reads and writes it, and the finally
				// block unfreezes it on every path, including after an exception.
				currentForm.Freeze(true);
				IInventoryRegister Udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.InventoryRegister) as IInventoryRegister;
				(Udo as UIUDOBean).LoadFromForm(currentForm);
				if (!(Udo as UIUDOBean).LoadToFormBeforeAdd(currentForm))
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { Udo.ErrorDescription });
					// Setting the bubble flag to false stops the add from reaching the database.
					this.SetBubbleEvent(false);
				}
			}
			catch (System.Exception exc1)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { exc1.Message });
				ExceptionHandler.RegisterError(exc1.Message, true, exc1);
				this.SetBubbleEvent(false);
			}
			finally
			{
				currentForm.Freeze(false);
			}
			#endregion
			#region Post operations
			#endregion
		}
		public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
		{
			#region Pre operations
			#endregion
			#region Operations
			#endregion
			#region Post operations
			#endregion
		}
		/// <summary>
		/// Validates like the add handler, but keeps the form and document in tempForm and tempUdo
		/// so the after-update handler can write the same document back.
		/// </summary>
		public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
		{
			#region Pre operations
			#endregion
			#region Operations
			try
			{
				tempForm = businessObjectInfo.CurrentForm;
				tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.InventoryRegister) as IInventoryRegister;
				(tempUdo as UIUDOBean).LoadFromForm(tempForm);
				if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { tempUdo.ErrorDescription });
					// A false result from LoadToFormBeforeUpdate cancels the update and shows the
					// document's ErrorDescription.
					this.SetBubbleEvent(false);
				}
			}
			catch (System.Exception exc1)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { exc1.Message });
				ExceptionHandler.RegisterError(exc1.Message, true, exc1);
				this.SetBubbleEvent(false);
			}
			#endregion
			#region Post operations
			#endregion
		}
		/// <summary>
		/// Writes the document kept by the before-update handler back into the stored form, then
		/// sets the "Load" flag.
		/// </summary>
		public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
		{
			#region Pre operations
			#endregion
			#region Operations

			try
			{
				// Any failure to create the "Load" data source is ignored, so a later update on
				// the same form still goes on to reload the document.
				tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
			}
			catch (System.Exception)
			{

			}

			try
			{
				(tempUdo as UIUDOBean).LoadToForm(tempForm);
				// The form is unfrozen on both the success and the error path.
				tempForm.Freeze(false);
			}
			catch (System.Exception exc1)
			{
				tempForm.Freeze(false);
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { exc1.Message });
				ExceptionHandler.RegisterError(exc1.Message, true, exc1);
			}

			try
			{
				// Set only after LoadToForm has run, whether or not that reload succeeded. A
				// failure here is also ignored.
				tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
			}
			catch (System.Exception)
			{
			}
			#endregion
			#region Post operations
			#endregion
		}
		public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
		{
			#region Pre operations
			#endregion

			#region Operations
			Form currentForm = businessObjectInfo.CurrentForm;
			try
			{
				currentForm.Freeze(true);
				IInventoryRegister Udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.InventoryRegister) as IInventoryRegister;
				(Udo as UIUDOBean).LoadFromForm(currentForm);

				// Whether the delete may proceed is decided by the document's CanDelete. When it
				// returns false, the delete is cancelled with its ErrorDescription.
				if (!Udo.CanDelete())
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { Udo.ErrorDescription });
					this.SetBubbleEvent(false);
				}
			}
			catch (System.Exception exc1)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { exc1.Message });
				ExceptionHandler.RegisterError(exc1.Message, true, exc1);
				this.SetBubbleEvent(false);
			}
			finally
			{
				currentForm.Freeze(false);
			}
			#endregion
			#region Post operations
			#endregion
		}
		/// <summary>
		/// Rebuilds the document from the freshly loaded form and writes it back, then picks the
		/// form mode from its status. Because this runs after the load, an error is only reported
		/// and nothing is cancelled.
		/// </summary>
		public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
		{
			#region Pre operations
			#endregion
			#region Operations
			Form currentForm = businessObjectInfo.CurrentForm;
			try
			{
				currentForm.Freeze(true);
				IInventoryRegister Udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.InventoryRegister) as IInventoryRegister;
				(Udo as UIUDOBean).LoadFromForm(currentForm);
				(Udo as UIUDOBean).LoadToForm(currentForm);
				// A Finished register opens in view mode so it cannot be edited. Any other status
				// leaves it in OK mode.
				if (Udo.U_Status == InventoryRegisterStatus.Finished)
					currentForm.Mode = BoFormMode.fm_VIEW_MODE;
				else
					currentForm.Mode = BoFormMode.fm_OK_MODE;

			}
			catch (System.Exception exc1)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { exc1.Message });
				ExceptionHandler.RegisterError(exc1.Message, true, exc1);
			}
			finally
			{
				currentForm.Freeze(false);
			}
			#endregion
			#region Post operations
			#endregion
		}
		public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
		{
			#region Pre operations
			#endregion
			#region Operations
			// The test is an exact, case-sensitive match on "DORBEFEN_InvReg", the same type named
			// in the EnableEvent attribute, so events from any other form type return false.
			bool result = businessObjectInfo.FormTypeEx == "DORBEFEN_InvReg";
			#endregion
			#region Post operations
			return result;
			#endregion
		}
	}
}
