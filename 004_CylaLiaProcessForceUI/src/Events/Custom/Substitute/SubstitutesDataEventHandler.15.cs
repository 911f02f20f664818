/*
 * Handles the add, update, delete and load data events of the substitute form. Each Before handler
 * builds a new substitute object from the form through UdoFactoryClass and has it check and write
 * back to the form. If that fails, it cancels the event with a translated message. The object is
 * kept in temporaryUdo so the matching After handler can call AfterAdd, AfterUpdate or AfterDelete
 * with the action's success flag. Update and delete also keep the form in temporaryForm, so each
 * Before must run before its After, and the After handler releases the form.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Settings;
using CylaLia.Core.UserLogin;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.BubbleEvent;
using CylaLia.ProcessForce.API.Core.CustomData.Database;
using CylaLia.ProcessForce.API.Core.CustomData.UI;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.ItemCost;
using CylaLia.ProcessForce.API.Core.ExchangeRate;
using CylaLia.ProcessForce.API.Core.Log;
using CylaLia.ProcessForce.API.Core.Structures;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.Production;
using CylaLia.ProcessForce.API.Documents.Inventory;
using CylaLia.ProcessForce.API.Documents.Inventory.Substitute;
using CylaLia.ProcessForce.API.Documents.PurchaseOrder;
using CylaLia.ProcessForce.API.Documents.User;
using CylaLia.ProcessForce.API.Documents.Warehouse;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.UI.Objects;
using CylaLia.ProcessForce.UI.Events.Custom.Backflush;
using CylaLia.ProcessForce.API.Documents.Configuration;
using CylaLia.ProcessForce.UI.Events.Custom.Substitute.Data;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Substitute
{
	[EnableEvent("DORBEFEN_Substitute")]
	internal partial class SubstitutesDataEventHandler : ApplicationDataEvent
	{
		/// <summary>
		/// The form is frozen while the object reads it and writes back. A false result from
		/// LoadToFormBeforeAdd cancels the add with the object's ErrorDescription. This handler
		/// releases its own form, and OnFormDataAddAfter reads the form again from its own event
		/// info.
		/// </summary>
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			SAPbouiCOM.Form businessForm = businessObjectInfo.CurrentForm;
			try
			{
				businessForm.Freeze(true);
				temporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PFC_T_Substitutes) as ISubstitute;
				(temporaryUdo as UIUDOBean).LoadFromForm(businessForm, true);
				if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeAdd(businessForm))
					SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteAddError", temporaryUdo.ErrorDescription));
			}
			catch (Exception e)
			{
				// An exception while building or checking the object also cancels the add, so the
				// record is not saved after a failure here.
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
				SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteAddError", e.Message));
			}
			finally
			{
				// Runs whether or not the add was cancelled, so the form is never left frozen by
				// this handler.
				businessForm.Freeze(false);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(businessForm);
			}
		}

		/// <summary>
		/// Uses the temporaryUdo built in OnFormDataAddBefore and passes ActionSuccess, so the
		/// object can tell a saved record from a failed one.
		/// </summary>
		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			SAPbouiCOM.Form businessForm = businessObjectInfo.CurrentForm;
			try
			{
				// An error from AfterAdd is registered and shown on the status bar, but the
				// ItemName field is still cleared below.
				try
				{
					(temporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
				}
				catch (Exception ex)
				{
					CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
					StatusBarTools.DisplayErrorMessage("SubstituteAddError", ex.Message);
				}
				// If the form has no ItemName user data source, Item throws and the empty catch
				// swallows it, so the add outcome is unaffected.
				try
				{
					SAPbouiCOM.DataSource businessDs = businessForm.DataSources;
					SAPbouiCOM.UserDataSources businessUds = businessDs.UserDataSources;
					SAPbouiCOM.UserDataSource businessUd = businessUds.Item("ItemName");
					try
					{
						businessUd.ValueEx = String.Empty;
					}
					finally
					{
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(businessUd);
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(businessUds);
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(businessDs);
					}
				}
				catch { }
			}
			finally
			{
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(businessForm);
			}
		}

		/// <summary>
		/// The form and the object built here are kept in fields for OnFormDataUpdateAfter, which
		/// reads them and releases the form; when the update is cancelled here, the form is released here.
		/// </summary>
		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				temporaryForm = businessObjectInfo.CurrentForm;
				temporaryForm.Freeze(true);
				temporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PFC_T_Substitutes) as ISubstitute;
				(temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);
				// The object is handed to DropBomConfigurationsToUdo before the check below, so
				// whatever that call puts on the object is part of the validation.
				SubstituteDataManager.DropBomConfigurationsToUdo(temporaryForm, temporaryUdo);
				// On success the form stays frozen and unreleased in temporaryForm until
				// OnFormDataUpdateAfter.
				if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
				{
					temporaryForm.Freeze(false);
					SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", temporaryUdo.ErrorDescription));
					CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
				}
			}
			catch (Exception e)
			{
				// Any exception cancels the update the same way a failed check does, unfreezing
				// and releasing the form because no After handler will use it.
				temporaryForm.Freeze(false);
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
				SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", e.Message));
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
			}
		}

		/// <summary>
		/// AfterUpdate gets the success flag first, then LoadToForm writes the object's state back
		/// to the form kept from OnFormDataUpdateBefore.
		/// </summary>
		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				(temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
				(temporaryUdo as UIUDOBean).LoadToForm(temporaryForm);
				// Sets the Load user data source to "2". If Item throws because the source does
				// not exist, the catch adds it as a short number of size 5 and sets the same
				// value. Either way the source exists with value 2 afterwards.
				try
				{
					var businessDs = temporaryForm.DataSources;
					var businessUds = businessDs.UserDataSources;
					var businessUd = businessUds.Item("Load");
					try
					{
						businessUd.ValueEx = "2";
					}
					finally
					{
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(businessUd);
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(businessUds);
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(businessDs);
					}
				}
				catch
				{
					var businessDs = temporaryForm.DataSources;
					var businessUds = businessDs.UserDataSources;
					try
					{
						var businessUd = businessUds.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
						try
						{
							businessUd.ValueEx = "2";
						}
						finally
						{
							CylaLia.Core.DI.Tools.Memory.ReleaseComObject(businessUd);
						}
					}
					finally
					{
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(businessUds);
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(businessDs);
					}
				}
			}
			catch (Exception ex)
			{
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
				StatusBarTools.DisplayErrorMessage("SubstituteUpdateError", ex.Message);
			}
			finally
			{
				// Unfreezes and releases the form held since OnFormDataUpdateBefore, even when
				// AfterUpdate or LoadToForm throws.
				temporaryForm.Freeze(false);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
			}
		}

		/// <summary>
		/// The form and object are stored before the try, so the finally block below always has a
		/// form to unfreeze.
		/// </summary>
		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			temporaryForm = businessObjectInfo.CurrentForm;
			temporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PFC_T_Substitutes) as ISubstitute;
			bool deleteCancelled = false;
			try
			{
				temporaryForm.Freeze(true);
				(temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);
				// A false result from CanDelete cancels the delete with a message but registers no
				// error.
				if (!temporaryUdo.CanDelete())
				{
					deleteCancelled = true;
					SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteCannotDeleteThisEntry"));
				}
				else
				{
					try
					{
						// BOM configurations are cleared only when the delete is allowed, and
						// errors from clearing are ignored so they cannot block the delete.
						SubstituteDataManager.ClearBomConfigurations(temporaryForm);
					}
					catch { }
				}

			}
			catch (Exception e)
			{
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
				deleteCancelled = true;
				SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteDeleteError", e.Message));
			}
			finally
			{
				// The form is unfrozen here; OnFormDataDeleteAfter releases it, so it is released
				// here only when the delete is cancelled and that handler will not run.
				temporaryForm.Freeze(false);
				if (deleteCancelled)
					CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
			}
		}

		/// <summary>
		/// Depends on the fields set in OnFormDataDeleteBefore. The finally block releases the form
		/// even if AfterDelete throws.
		/// </summary>
		public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				(temporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
			}
			catch (Exception ex)
			{
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
				StatusBarTools.DisplayErrorMessage("SubstituteDeleteError", ex.Message);
			}
			finally
			{
				temporaryForm.Freeze(false);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
			}
		}

		/// <summary>
		/// The object here is local and is not kept in the fields, because no later handler reads
		/// it. After LoadToFormAfterLoad, the form's BOM configurations are cleared. This handler
		/// does not cancel the event, so errors are registered and displayed directly.
		/// </summary>
		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			SAPbouiCOM.Form businessForm = businessObjectInfo.CurrentForm;

			try
			{
				ISubstitute dockondf = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PFC_T_Substitutes) as ISubstitute;
				(dockondf as UIUDOBean).LoadFromForm(businessForm);
				(dockondf as UIUDOBean).LoadToFormAfterLoad(businessForm);
				SubstituteDataManager.ClearBomConfigurations(businessForm);

			}
			catch (Exception ex)
			{
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
			}
			finally
			{
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(businessForm);
			}
		}

		/// <summary>
		/// Handles only forms of type DORBEFEN_Substitute, the same type named in EnableEvent; events
		/// from other forms go to other handlers.
		/// </summary>
		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			// An exact, case-sensitive comparison of FormTypeEx.
			return businessObjectInfo.FormTypeEx == "DORBEFEN_Substitute";
		}

	}

}
