/*
 * Handles SAP Business One form data events for the DORBEFEN_TestTempl form. Before an add, update
 * or delete, it builds a fresh test protocol template document from the form and lets that
 * document check or adjust the form. If the document refuses or anything throws, the event is
 * cancelled with a translated message. Add-after and an allowed delete clear the TemGrNmDs and
 * TemUseDs user data sources, and load-after refreshes the form from the document. Update is split
 * across two calls that share the tempForm and tempUdo fields: the before handler fills them and
 * the after handler reuses them. Most handlers freeze the form while working, then unfreeze it and
 * release COM references in finally blocks.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Settings;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.UDO;
using CylaLia.Core.UI.UDO.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Tools;
using CylaLia.ProcessForce.ProductionOrders;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.UI.Tools.Controls.ListComboBox;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate
{
	[EnableEvent("DORBEFEN_TestTempl")]
	partial class TestProtocolTemplateDataEventHandler : ApplicationDataEvent
	{
		public TestProtocolTemplateDataEventHandler()
			: base()
		{
		}

		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			// The form is taken before the try so the finally block can unfreeze and release it
			// even when building the document fails.
			var currentForm = businessObjectInfo.CurrentForm;
			try
			{
				currentForm.Freeze(true);
				// A new document is created for each event and filled from the form's current
				// values.
				ITestProtocolTemplate udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
				(udo as UIUDOBean).LoadFromForm(currentForm, true);
				// A false result cancels the add, and the document's ErrorDescription goes into
				// the translated add-error message.
				if (!(udo as UIUDOBean).LoadToFormBeforeAdd(currentForm))
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
			}
			catch (Exception exception)
			{
				// Any exception also cancels the add so nothing is saved, and the error is logged.
				SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", exception.Message));
				ExceptionHandler.RegisterError(exception.Message, true, exception);
			}
			finally
			{
				currentForm.Freeze(false);
				// Released only after Freeze(false), which still needs the live COM object.
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentForm);
			}
		}

		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form currentForm = businessObjectInfo.CurrentForm;
			DataSources dataSources = currentForm.DataSources;
			UserDataSources userDataSources = dataSources.UserDataSources;
			SAPbouiCOM.UserDataSource TemplateTypeDS = userDataSources.Item("TemGrNmDs");
			SAPbouiCOM.UserDataSource UsageDS = userDataSources.Item("TemUseDs");
			try
			{
				currentForm.Freeze(true);
				// Both user data sources are emptied whether or not the add succeeded, and errors
				// while clearing are ignored.
				TemplateTypeDS.ValueEx = "";
				UsageDS.ValueEx = "";
			}
			catch
			{
			}
			finally
			{
				currentForm.Freeze(false);
				// Releases run in reverse order of acquisition, so child objects go before the
				// collections and form that produced them.
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(UsageDS);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemplateTypeDS);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentForm);
			}
		}

		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// These are kept in fields rather than locals because OnFormDataUpdateAfter reads
				// them, so the form is not released here.
				tempForm = businessObjectInfo.CurrentForm;
				tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
				(tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
				// A false result cancels the update, with the document's ErrorDescription in the
				// message.
				if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
			}
			catch (Exception exception)
			{
				SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message));
				ExceptionHandler.RegisterError(exception.Message, true, exception);
			}
		}

		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				(tempUdo as UIUDOBean).LoadToForm(tempForm);
				tempForm.Freeze(false);
			}
			catch (Exception exception)
			{
				tempForm.Freeze(false);
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message);
				ExceptionHandler.RegisterError(exception.Message, true, exception);
			}
			// This part runs even if restoring the document failed above.
			Form currentForm = businessObjectInfo.CurrentForm;
			try
			{
				currentForm.Freeze(true);
				// Only a successful update switches the form to OK mode and sets the Load flag to
				// "1".
				if (businessObjectInfo.ActionSuccess)
				{
					currentForm.Mode = BoFormMode.fm_OK_MODE;
					try
					{
						// Item throws when no Load data source exists yet, so the catch creates it
						// as a short number of size 5 and then sets it; later updates find the
						// existing one.
						currentForm.DataSources.UserDataSources.Item("Load").Value = "1";
					}
					catch
					{
						currentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
						currentForm.DataSources.UserDataSources.Item("Load").Value = "1";
					}
				}
			}
			finally
			{
				currentForm.Freeze(false);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentForm);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
				// Set to null after release so the field never keeps a released COM object.
				tempForm = null;
			}
		}

		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			var currentForm = businessObjectInfo.CurrentForm;

			try
			{
				currentForm.Freeze(true);
				ITestProtocolTemplate udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
				(udo as UIUDOBean).LoadFromForm(currentForm, true);
				// If CanDelete is false, the deletion is cancelled with a fixed message and
				// nothing is cleared.
				if (!udo.CanDelete())
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
				else
				{
					// These are fetched only when the delete goes ahead; clearing errors are
					// ignored and do not cancel it.
					DataSources dataSources = currentForm.DataSources;
					UserDataSources userDataSources = dataSources.UserDataSources;
					SAPbouiCOM.UserDataSource TemplateTypeDS = userDataSources.Item("TemGrNmDs");
					SAPbouiCOM.UserDataSource UsageDS = userDataSources.Item("TemUseDs");
					try
					{
						TemplateTypeDS.ValueEx = "";
						UsageDS.ValueEx = "";
					}
					catch
					{
					}
					finally
					{
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(UsageDS);
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemplateTypeDS);
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
					}
				}
			}
			catch (Exception exception)
			{
				// Any failure while checking or clearing cancels the delete.
				SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", exception.Message));
				ExceptionHandler.RegisterError(exception.Message, true, exception);
			}
			finally
			{
				currentForm.Freeze(false);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentForm);
			}
		}

		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			var currentForm = businessObjectInfo.CurrentForm;
			try
			{
				currentForm.Freeze(true);
				// The document reads the loaded form, LoadToFormAfterLoad writes back to it, and
				// then the form's controls are set from the document.
				ITestProtocolTemplate udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
				(udo as UIUDOBean).LoadFromForm(currentForm, true);
				(udo as UIUDOBean).LoadToFormAfterLoad(currentForm);
				CylaLia.ProcessForce.API.UI.Tools.FormTools.SetControlsOnQCTestProtocolTemplateForm(currentForm, udo);
				// View mode is kept, and any other mode is forced to OK right after loading.
				if (currentForm.Mode != BoFormMode.fm_VIEW_MODE)
				{
					currentForm.Mode = BoFormMode.fm_OK_MODE;
				}
			}
			catch (Exception exception)
			{
				// A load error cannot cancel anything here, so it is only shown in the status bar
				// and logged.
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exception.Message);
				ExceptionHandler.RegisterError(exception.Message, true, exception);
			}
			finally
			{
				currentForm.Freeze(false);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentForm);
			}
		}

		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Only events from the DORBEFEN_TestTempl form type are handled, the same type named
			// in the EnableEvent attribute.
			return businessObjectInfo.FormTypeEx == "DORBEFEN_TestTempl";
		}
	}
}
