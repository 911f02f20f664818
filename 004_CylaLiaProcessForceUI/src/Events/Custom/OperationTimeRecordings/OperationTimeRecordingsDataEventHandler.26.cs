/*
 * Runs the SAP Business One data events for the operation time recording form, identified by the
 * form type in the attribute and in HandleEvent. Adding is always cancelled. Updates are checked
 * before saving. After saving, the form is refreshed and flagged. Deletes are checked with
 * CanDelete, and loads are refreshed. Each handler builds a new document from the factory and
 * reads it from the form.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
	/// <summary>
	/// This form type string must stay equal to the one compared in HandleEvent, or events will not
	/// be routed here.
	/// </summary>
	[CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OperTimeRec")]
	public class OperationTimeRecordingsDataEventHandler : ApplicationDataEvent
	{
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Cancels every add with no message, so records can never be added through this form.
			base.SetBubbleEvent(false);
		}

		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{

		}

		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			var form = businessObjectInfo.CurrentForm;
			try
			{
				// Stops redrawing while the document reads and writes the form; the finally block
				// releases it even after an exception.
				form.Freeze(true);
				var doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
											   CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
				(doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
				// A false result vetoes the update, and the document's ErrorDescription becomes
				// the message.
				if (!(doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
					base.SetBubbleEvent(false, doc.ErrorDescription);
				else
					base.SetBubbleEvent(true);
			}
			catch(System.Exception ex)
			{
				// Any exception also cancels the update, using its message.
				base.SetBubbleEvent(false, ex.Message);
			}
			finally
			{
				form.Freeze(false);
			}
		}

		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			// The form is looked up by FormUID rather than taken from CurrentForm.
			var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
			try
			{
				form.Freeze(true);
				var doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
											   CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;

				(doc as CylaLia.ProcessForce.API.Core.UDOBean).LoadFromForm(form);
				(doc as CylaLia.ProcessForce.API.Core.UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
				(doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
				try
				{
					// Item throws if "Load" does not exist yet, so the catch creates it as a short
					// number and then sets it.
					form.DataSources.UserDataSources.Item("Load").Value = "1";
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

		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
			var doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
										   CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
			try
			{
				form.Freeze(true);
				(doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
				// The delete goes ahead unless CanDelete returns false.
				if (!doc.CanDelete())
					base.SetBubbleEvent(false, doc.ErrorDescription);
			}
			catch (System.Exception ex)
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
			SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
			try
			{
				form.Freeze(true);
				var doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
											  CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
				(doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
            }
            catch (System.Exception ex)
			{
				base.SetBubbleEvent(false, ex.Message);
			}
			finally
			{
				form.Freeze(false);
			}
		}

		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Ordinal, case-sensitive comparison, so only this exact form type is handled.
			return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTimeRec");
		}
	}
}
