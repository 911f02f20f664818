/*
 * Handles SAP Business One data events for the test protocol template form, with HandleEvent
 * limiting it to that form type. Before add and update, a fresh template document is built through
 * UdoFactoryClass and filled from the form, and its form-check method decides whether the action
 * goes ahead; a failure cancels the event through SetBubbleEvent with a translated message. Update
 * before and update after share the class-level tempForm and tempUdo, so update after relies on
 * update before having run first. After add and before delete, the user data sources TemGrNmDs and
 * TemUseDs are cleared, and delete is refused unless the document allows it. After load, the
 * document is written back to the form and its controls are set.
 */
using System;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ProductQualityCard;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate;
using CylaLia.ProcessForce.API.Documents.QualityControl.GroupOfTest;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;


using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate
{
    [EnableEvent("DORBEFEN_TestTempl")]
    internal partial class TestProtocolTemplateDataEventHandler : ApplicationDataEvent
	{
		public TestProtocolTemplateDataEventHandler()
		{
		}
		/// <summary>
		/// Builds the document from the form and calls LoadToFormBeforeAdd on it. A false result
		/// cancels the add and shows the document's ErrorDescription. An exception also cancels the
		/// add, and is registered as well.
		/// </summary>
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
		 Form tempForm = null;
		 ITestProtocolTemplate tempUdo = null;
		 tempForm = businessObjectInfo.CurrentForm;
		 try
		 {
			 // Freezing stops the form from redrawing while data moves. The finally block
			 // unfreezes and releases the form whether or not an exception was raised.
			 tempForm.Freeze(true);
			 tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ProcessForce_QualityControl_TestProtocolTemplateObjectCode);
			 (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
			 if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
			 {
				 this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { tempUdo.ErrorDescription }));
			 }
		 }
		 catch (Exception e)
		 {
			 this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { e.Message }));
			 ExceptionHandler.RegisterError(e.Message, true, e);
		 }
		 finally
		 {
			 tempForm.Freeze(false);
			 Memory.ReleaseComObject(tempForm);
		 }
			}
		/// <summary>
		/// Clears the two user data sources once the record is added. The Item lookups run before
		/// the try, so a missing data source is not caught here. Errors while setting the values
		/// are ignored.
		/// </summary>
		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
		 Form tempForm = null;
		 DataSource dataSource = null;
		 UserDataSources userds = null;
		 UserDataSource uds = null;
		 UserDataSource dsSVal = null;
		 tempForm = businessObjectInfo.CurrentForm;
		 dataSource = tempForm.DataSources;
		 userds = dataSource.UserDataSources;
		 uds = userds.Item("TemGrNmDs");
		 dsSVal = userds.Item("TemUseDs");

		 try
		 {
			 tempForm.Freeze(true);

			 uds.ValueEx = "";
			 dsSVal.ValueEx = "";

		 }
		 catch (Exception)
		 {
		 }
		 finally
		 {
			 tempForm.Freeze(false);
			 // Releases the COM objects from the innermost data source out to the form.
			 Memory.ReleaseComObject(dsSVal);
			 Memory.ReleaseComObject(uds);
			 Memory.ReleaseComObject(userds);
			 Memory.ReleaseComObject(dataSource);
			 Memory.ReleaseComObject(tempForm);
		 }
		 }
		/// <summary>
		/// Sets the class-level tempForm and tempUdo, which OnFormDataUpdateAfter reuses, instead
		/// of locals. Unlike add, this method does not freeze the form.
		/// </summary>
		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				tempForm = businessObjectInfo.CurrentForm;
				tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ProcessForce_QualityControl_TestProtocolTemplateObjectCode);
				(tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
				if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
				{
					this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { tempUdo.ErrorDescription }));
				}
			}
			catch (Exception e)
			{
				this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { e.Message }));
				ExceptionHandler.RegisterError(e.Message, true, e);
			}
		}
		/// <summary>
		/// First writes the document kept from update before back to the form, and shows any error
		/// on the status bar. It then sets OK mode on success and marks the "Load" user data
		/// source.
		/// </summary>
		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
		 Form sapForm = null;
		 try
		 {
			 (tempUdo as UIUDOBean).LoadToForm(tempForm);
			 tempForm.Freeze(false);
		 }
		 catch (Exception e)
		 {
			 tempForm.Freeze(false);
			 StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] {e.Message});
			 ExceptionHandler.RegisterError(e.Message, true, e);
		 }
		 sapForm = businessObjectInfo.CurrentForm;
		 try
		 {
			 sapForm.Freeze(true);

			 if (businessObjectInfo.ActionSuccess)
			 {
				 sapForm.Mode = BoFormMode.fm_OK_MODE;
				 try
				 {
					 // Item throws when "Load" does not exist yet. The catch then adds it as a
					 // short number of size 5 and sets it to "1".
					 sapForm.DataSources.UserDataSources.Item("Load").Value = "1";
				 }
				 catch
				 {
					 sapForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
					 sapForm.DataSources.UserDataSources.Item("Load").Value = "1";
				 }
			 }
		 }
		 finally
		 {
			 sapForm.Freeze(false);
			 Memory.ReleaseComObject(sapForm);
			 // Releases the form reference kept since update before, along with the one taken in
			 // this event.
			 Memory.ReleaseComObject(tempForm);
		 }
		 }
		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{

			Form tmpForm = null;
			DataSource dataSource = null;
			UserDataSources userds = null;
			UserDataSource uds = null;
			UserDataSource dsSVal = null;

			tmpForm = businessObjectInfo.CurrentForm;
			try
			{
				tmpForm.Freeze(true);

				ITestProtocolTemplate obj = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ProcessForce_QualityControl_TestProtocolTemplateObjectCode);
				(obj as UIUDOBean).LoadFromForm(tmpForm, true);
				// When CanDelete is false, the delete is cancelled and the method returns. The
				// outer finally still unfreezes and releases tmpForm.
				if (!obj.CanDelete())
				{
					this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
					return;
				}
				dataSource = tmpForm.DataSources;
				userds = dataSource.UserDataSources;
				uds = userds.Item("TemGrNmDs");
				dsSVal = userds.Item("TemUseDs");

				// Clears the user data sources only once the delete is allowed. The inner finally
				// releases those COM objects even if clearing fails.
				try
				{
					try
					{
						uds.ValueEx = "";
						dsSVal.ValueEx = "";

					}
					catch (Exception)
					{
					}
				}
				finally
				{
					Memory.ReleaseComObject(dsSVal);
					Memory.ReleaseComObject(uds);
					Memory.ReleaseComObject(userds);
					Memory.ReleaseComObject(dataSource);
				}
			}
			catch (Exception e)
			{
				this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { e.Message }));
				ExceptionHandler.RegisterError(e.Message, true, e);
			}
			finally
			{
				tmpForm.Freeze(false);
				Memory.ReleaseComObject(tmpForm);
			}

		}
		/// <summary>
		/// Loads the document from the form, writes it back with LoadToFormAfterLoad, and then sets
		/// the form's controls from the document's state.
		/// </summary>
		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
		 Form tempForm = null;
		 tempForm = businessObjectInfo.CurrentForm;
		 try
		 {
			 tempForm.Freeze(true);

			 ITestProtocolTemplate tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ProcessForce_QualityControl_TestProtocolTemplateObjectCode);
			 (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
			 (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);

			 FormTools.SetControlsOnQCTestProtocolTemplateForm(tempForm, tempUdo);

			 // A form in view mode stays in view mode. Any other mode becomes OK mode after a
			 // load.
			 if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
			 {
				 tempForm.Mode = BoFormMode.fm_OK_MODE;
			 }
		 }
		 catch (Exception e)
		 {
			 StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { e.Message});
			 ExceptionHandler.RegisterError(e.Message, true, e);
		 }
		 finally
		 {
			 tempForm.Freeze(false);
			 Memory.ReleaseComObject(tempForm);
		 }
		}
		/// <summary>
		/// FormTypeEx must exactly match the id given in the EnableEvent attribute.
		/// </summary>
		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Only events from the DORBEFEN_TestTempl form are handled by this class.
			return businessObjectInfo.FormTypeEx == "DORBEFEN_TestTempl";


		}
	}
}
