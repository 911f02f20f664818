/*
 * Reacts to SAP Business One form data events for one form type, passing each add, update, delete
 * and load event through an operation time recording document object. HandleEvent admits only
 * matching forms. Each handler except add-before and add-after freezes the form and builds a fresh
 * document from the factory. It loads that document's values from the form, then validates,
 * post-processes or writes them back, and unfreezes the form in a finally block. Most failures
 * become SetBubbleEvent(false) with a message.
 */
using System;
using System.Windows.Forms;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
	[EnableEvent("DORBEFEN_OperTimeRec")]
	public class OperationTimeRecordingsDataEventHandler: ApplicationDataEvent
	{
		public OperationTimeRecordingsDataEventHandler()
		{
		}
		
		/// <summary>
		/// Calls SetBubbleEvent(false) every time, with no message and without reading the form.
		/// </summary>
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo) { base.SetBubbleEvent(false); }

		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo) { }
		
		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo){
			SAPbouiCOM.Form form;

			form = businessObjectInfo.CurrentForm;
			try
			{
				// Freeze stops redraw while values are read and rewritten; the finally block
				// releases it even when loading throws, and a throw becomes a false bubble
				// carrying the exception text.
				form.Freeze(true);

				IOperationTimeRecording oOperationTimeRecording = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes._PFOperTimeRec) as IOperationTimeRecording;
				(oOperationTimeRecording as UIUDOBean).LoadFromForm(form);
				// A false result cancels the update with the object's ErrorDescription; true lets
				// it proceed.
				if(!(oOperationTimeRecording as UIUDOBean).LoadToFormBeforeUpdate(form))
					base.SetBubbleEvent(false, oOperationTimeRecording.ErrorDescription);
				else
					base.SetBubbleEvent(true);
			}
			catch (Exception ex)
			{
				base.SetBubbleEvent(false, ex.Message);
			}
			finally
			{
				form.Freeze(false);
			}
		}

		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			SAPbouiCOM.Form form;

			// Here the form is looked up from the application by FormUID instead of taken from
			// CurrentForm.
			form = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);

			// There is no catch, so exceptions from these steps propagate to the caller, though
			// the finally block still unfreezes the form.
			try
			{
				form.Freeze(true);

				IOperationTimeRecording oOperationTimeRecording = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes._PFOperTimeRec) as IOperationTimeRecording;
				(oOperationTimeRecording as UDOBean).LoadFromForm(form);
				(oOperationTimeRecording as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
				(oOperationTimeRecording as UIUDOBean).LoadToForm(form);

				// Item throws when the "Load" source does not exist yet, so the first call adds it
				// as a short number of size 5 and then sets it; later calls only set it.
				try
				{
					form.DataSources.UserDataSources.Item("Load").Value = "1";
				}
				catch
				{
					form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
					form.DataSources.UserDataSources.Item("Load").Value = "1";
				}
			}
			finally
			{
				form.Freeze(false);
			}
		}

		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			SAPbouiCOM.Form form;

			form = businessObjectInfo.CurrentForm;
			// This is created outside the try, so a factory failure is not turned into a cancelled
			// bubble.
			IOperationTimeRecording oOperationTimeRecording = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes._PFOperTimeRec) as IOperationTimeRecording;
			try
			{
				form.Freeze(true);
				(oOperationTimeRecording as UIUDOBean).LoadFromForm(form);
				// When CanDelete returns true nothing is set here, leaving the bubble state
				// unchanged.
				if (!oOperationTimeRecording.CanDelete())
					base.SetBubbleEvent(false, oOperationTimeRecording.ErrorDescription);
			}
			catch (Exception ex)
			{
				base.SetBubbleEvent(false, ex.Message);
			}
			finally
			{
				form.Freeze(false);
			}
		}

		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{

			SAPbouiCOM.Form form;

			form = businessObjectInfo.CurrentForm;
			try
			{
				form.Freeze(true);

				IOperationTimeRecording oOperationTimeRecording = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes._PFOperTimeRec) as IOperationTimeRecording;
				(oOperationTimeRecording as UIUDOBean).LoadFromForm(form);
				(oOperationTimeRecording as UIUDOBean).LoadToForm(form);
			}
			catch (Exception ex)
			{
				base.SetBubbleEvent(false, ex.Message);
			}
			finally
			{
				form.Freeze(false);
			}
		}

		/// <summary>
		/// The comparison is exact and case-sensitive against the same string as the EnableEvent
		/// attribute.
		/// </summary>
		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTimeRec");
		}
	}
}
