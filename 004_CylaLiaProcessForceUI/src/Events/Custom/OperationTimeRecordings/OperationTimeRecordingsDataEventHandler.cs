/*
 * Handles SAP Business One data events for the operation time recording form: it refuses adds,
 * validates updates and deletes, and rewrites the form after updates and loads. Each handler
 * freezes the form, creates a new operation time recording document through UdoFactoryClass, fills
 * it from the form with LoadFromForm, and unfreezes the form in a finally block. Failed checks and
 * caught exceptions call SetBubbleEvent(false, message) so the action does not go ahead.
 */
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Utils;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
	[EnableEvent("DORBEFEN_OperTimeRec")]
	public class OperationTimeRecordingsDataEventHandler : ApplicationDataEvent
	{
		#region Public Methods

		public OperationTimeRecordingsDataEventHandler() : base()
		{

		}

		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{

			// Every add on this form is refused here, with no message, so records cannot be
			// created through it.
			SetBubbleEvent(false);
		}

		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
		} 

		#region Update

		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form form = businessObjectInfo.CurrentForm;
			try
			{
				form.Freeze(true);
				IOperationTimeRecording operationTimeRecording = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingObject) as IOperationTimeRecording;
				(operationTimeRecording as UIUDOBean).LoadFromForm(form);
			   

			  

				// A false result from LoadToFormBeforeUpdate stops the update and passes the
				// document's ErrorDescription as the reason.
				if (!(operationTimeRecording as UIUDOBean).LoadToFormBeforeUpdate(form))
				{
					SetBubbleEvent(false, operationTimeRecording.ErrorDescription);
					return;
				}

				SetBubbleEvent(true);
			}
			catch (Exception ex)
			{
				SetBubbleEvent(false, ex.Message);
			}
			finally
			{
				form.Freeze(false);
			}
		}

		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Unlike the other handlers, this one looks up the form by FormUID through the
			// application instead of using CurrentForm.
			Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
			// This try has no catch, so an exception from the document calls reaches the caller
			// after the form is unfrozen.
			try
			{
				form.Freeze(true);
				IOperationTimeRecording operationTimeRecording = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingObject) as IOperationTimeRecording;
				(operationTimeRecording as UDOBean).LoadFromForm(form);
				
				(operationTimeRecording as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);

				(operationTimeRecording as UIUDOBean).LoadToForm(form);

				// After each update the user data source "Load" is set to "1". If Item throws
				// because the source does not exist yet, the catch adds it as a short number of
				// size 5 and then sets it.
				try
				{
					var t = form.DataSources.UserDataSources.Item("Load");
					t.Value = "1";
				}
				catch
				{
					form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
					form.DataSources.UserDataSources.Item("Load").Value = "1";
				}
			}
			finally
			{
				form.Freeze(false);
			}
		}

		#endregion
		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form form = businessObjectInfo.CurrentForm;
			IOperationTimeRecording operationTimeRecording = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingObject) as IOperationTimeRecording;
			try
			{
				form.Freeze(true);
				(operationTimeRecording as UIUDOBean).LoadFromForm(form);
				// When CanDelete returns false, the delete is stopped with the document's
				// ErrorDescription. Otherwise the bubble state is left as it was.
				if(!operationTimeRecording.CanDelete())
					SetBubbleEvent(false, operationTimeRecording.ErrorDescription);
			}
			catch (Exception ex)
			{
				SetBubbleEvent(false, ex.Message);
			}
			finally
			{
				form.Freeze(false);
			}
		}
		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form form = businessObjectInfo.CurrentForm;
			try
			{
				form.Freeze(true);
				// The document is filled from the loaded form and then written back to it, in that
				// order.
				IOperationTimeRecording operationTimeRecording = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingObject) as IOperationTimeRecording;
				(operationTimeRecording as UIUDOBean).LoadFromForm(form);
				(operationTimeRecording as UIUDOBean).LoadToForm(form);
			}
			catch (Exception ex)
			{
				SetBubbleEvent(false, ex.Message);
			}
			finally
			{
				form.Freeze(false);
			}
		}

		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Limits this handler to forms of type "DORBEFEN_OperTimeRec"; all other forms are
			// ignored.
			return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTimeRec");
		}
		#endregion
	}
}
