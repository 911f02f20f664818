/*
 * Handles SAP Business One form data events for the material list user-defined object by moving
 * form data through a UI bean created by UdoFactoryClass. Each Before handler stores the form and
 * a new bean in TemporaryForm and TemporaryUdo, freezes the form, and loads the form into the
 * bean. The matching After handler reads those same shared fields, passes
 * businessObjectInfo.ActionSuccess to the bean, then unfreezes and releases the form. A Before
 * call must therefore come before its After call. Load handling uses locals and does its own
 * cleanup.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaterialList;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaterialList
{
	[EnableEvent("DORBEFEN_MatList")]
	partial class MaterialListDataEventHandler:ApplicationDataEvent
	{
		public MaterialListDataEventHandler()
		{
		}
		
		[Log] 
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			// These fields are shared with OnFormDataAddAfter, which uses the same form and bean
			// and then releases the form.
			TemporaryForm = businessObjectInfo.CurrentForm;
			TemporaryUdo = UdoFactoryClass.CreateDocument(ObjectTypes.DORBEFEN_MatList);
			try
			{
				// On success the form stays frozen here; OnFormDataAddAfter unfreezes it.
				TemporaryForm.Freeze(true);
				(TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
				(TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
			}
			catch(System.Exception ex)
			{
				// On failure this handler unfreezes and releases the form itself and passes false
				// with the exception message to SetBubbleEvent.
				TemporaryForm.Freeze(false);
				SetBubbleEvent(false, ex.Message);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
			}
			
		}
		
		[Log] 
		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				(TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
			}
			catch(System.Exception ex)
			{
				ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
			}
			finally
			{
				TemporaryForm.Freeze(false);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
			}
		}
		
		[Log] 
		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{	
			// These fields are shared with OnFormDataUpdateAfter, and the form stays frozen until
			// that handler runs.
			TemporaryForm = businessObjectInfo.CurrentForm;
			TemporaryUdo = UdoFactoryClass.CreateDocument(ObjectTypes.DORBEFEN_MatList);
			try
			{
				TemporaryForm.Freeze(true);
				(TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
				(TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);	
			}
			catch(System.Exception ex)
			{
				// On failure the form is unfrozen and released here, and SetBubbleEvent receives
				// false with the exception message.
				TemporaryForm.Freeze(false);
				SetBubbleEvent(false, ex.Message);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
			}
			
		}
		
		[Log] 
		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				(TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
				(TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
				// After the bean is written back to the form, the user data source "Load" is set
				// to "1".
				var dataSources = TemporaryForm.DataSources;
				var userDataSources = dataSources.UserDataSources;
				try
				{
					try
					{
						// Item throws when "Load" does not exist yet; the catch then adds it as a
						// short number of size 5 and sets the same value.
						var userDataSource = userDataSources.Item("Load");
						try
						{
							userDataSource.ValueEx = "1";
						}
						finally
						{
							CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
						}
					}
					catch
					{
						var userDataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER,5);
						try
						{
							userDataSource.ValueEx = "1";
						}
						finally
						{
							CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
						}
					}
				}
				finally
				{
					// Each COM wrapper taken from the form is released in a finally block, even
					// when setting the value fails.
					CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
					CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
				}
			}
			catch (System.Exception ex)
			{
				ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
			}
			finally
			{
				TemporaryForm.Freeze(false);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
			}
		}
		
		[Log] 
		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			TemporaryForm = businessObjectInfo.CurrentForm;
			TemporaryUdo = UdoFactoryClass.CreateDocument(ObjectTypes.DORBEFEN_MatList);
			// Tracks whether the delete is vetoed. The form is released here only when cancelled;
			// otherwise OnFormDataDeleteAfter releases it.
			bool cancelled = false;
			try
			{
				TemporaryForm.Freeze(true);
				(TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
				// If the bean refuses deletion, the event gets false and a translated message that
				// includes the record's Code.
				if(!TemporaryUdo.CanDelete())
				{
					cancelled = true;
					SetBubbleEvent(false,Translation.GetTranslatedMessage("DORBEFEN_MaterialList_CannotDeleteThisEntry",TemporaryUdo.Code));
				}
			}
			catch(System.Exception ex)
			{
				cancelled = true;
				SetBubbleEvent(false, ex.Message);
			}
			finally
			{
				// Unlike add and update, the form is unfrozen at once, whether or not the delete
				// goes ahead.
				TemporaryForm.Freeze(false);
				if (cancelled)
					CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
			}
		}
		
		[Log] 
		public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				(TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
				
			}
			catch(System.Exception ex)
			{
				ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
			}
			finally
			{
				TemporaryForm.Freeze(false);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
			}
		}
		
		[Log] 
		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Uses locals instead of the shared fields, so no After handler depends on this call.
			SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
			IMaterialList udo = UdoFactoryClass.CreateDocument(ObjectTypes.DORBEFEN_MatList); 
			try
			{
				form.Freeze(true);
				(udo as UIUDOBean).LoadFromForm(form);
				(udo as UIUDOBean).LoadToFormAfterLoad(form);
				// Any mode except view is set to OK mode after the bean refills the form.
				if(form.Mode != BoFormMode.fm_VIEW_MODE)
					form.Mode = BoFormMode.fm_OK_MODE;
				// The code control is set only when the loaded record has a Code, and any failure
				// there is swallowed so loading still completes.
				if (!string.IsNullOrEmpty(udo.Code))
				{
					try
					{
						PlantMaintenanceTools.SetCodeControl(form, "CodeTbx", "DescTbx");
					}
					catch
					{
					}
				}
			}
			catch(Exception ex)
			{
				ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
			}
			finally
			{
				form.Freeze(false);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
			}
		}
		
		[Log] 
		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Only events from the DORBEFEN_MatList form type reach this handler.
			return businessObjectInfo.FormTypeEx == "DORBEFEN_MatList";
		}
		
	}
}
