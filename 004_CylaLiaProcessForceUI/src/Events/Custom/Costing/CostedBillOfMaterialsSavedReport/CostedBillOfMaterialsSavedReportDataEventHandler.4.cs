/*
 * Keeps a costed bill of materials object in step with the saved-report form across the update,
 * delete and load events of the SAP Business One UI. Each Before handler stores the current form
 * and a new costed bill of materials object in the shared temporaryForm and temporaryUdo fields
 * and freezes the form. It then either lets the action go ahead or cancels it with a translated
 * message. The matching After handler reuses those fields, reports the outcome to the object,
 * unfreezes the form and releases its COM reference, so a Before call must come before its After
 * call. Load is handled in one step with a local object.
 */
extern alias PF;

using System;

using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.CostedBillOfMaterials;
using CylaLia.ProcessForce.UI.Events;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostedBillOfMaterialsSavedReport
{
	using CylaLia.Core.Exceptions;
	using CylaLia.Core.Translations;
	using CylaLia.Core.UI.Attributes;
	using CylaLia.Core.UI.Tools;

	[EnableEvent("DORBEFEN_CBMRep")]
	internal partial class CostedBillOfMaterialsSavedReportDataEventHandler : ApplicationDataEvent
	{
		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// The form and object are kept in fields because OnFormDataUpdateAfter needs them;
				// on success the form stays frozen until that handler unfreezes and releases it.
				this.temporaryForm = businessObjectInfo.CurrentForm;
				this.temporaryForm.Freeze(true);
				this.temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CostedBillOfMaterials);
				(this.temporaryUdo as UIUDOBean).LoadFromForm(this.temporaryForm, true);
				// When the object rejects the form's data, the form is unfrozen and released here,
				// and the update is cancelled with the object's ErrorDescription in the message.
				if (!(this.temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(this.temporaryForm))
				{
					this.temporaryForm.Freeze(false);
					Memory.ReleaseComObject(this.temporaryForm);
					this.SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", this.temporaryUdo.ErrorDescription));
				}
			}
			catch(Exception e)
			{
				this.temporaryForm.Freeze(false);
				Memory.ReleaseComObject(this.temporaryForm);
				ExceptionHandler.RegisterError(e.Message, true, e);
				this.SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", e.Message));
			}
		}
		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				(this.temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
				(this.temporaryUdo as UIUDOBean).LoadToForm(this.temporaryForm);
				try
				{
					var dataSources = this.temporaryForm.DataSources;
					var userDataSources = dataSources.UserDataSources;
					// Item throws when the form has no user data source named Load; the catch
					// below then creates it as a short number of size 5 and sets the same value.
					var loadSource = userDataSources.Item("Load");
					try
					{
						// Load is set to 1 after every update that reaches this point, whether or
						// not the update succeeded.
						loadSource.ValueEx = "1";
					}
					finally
					{
						// Each COM wrapper taken from the form is released in reverse order of
						// acquisition.
						Memory.ReleaseComObject(loadSource);
						Memory.ReleaseComObject(userDataSources);
						Memory.ReleaseComObject(dataSources);
					}
				}
				catch
				{
					var dataSources = this.temporaryForm.DataSources;
					var userDataSources = dataSources.UserDataSources;
					try
					{
						var loadSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
						try
						{
							loadSource.ValueEx = "1";
						}
						finally
						{
							Memory.ReleaseComObject(loadSource);
						}
					}
					finally
					{
						Memory.ReleaseComObject(userDataSources);
						Memory.ReleaseComObject(dataSources);
					}
				}
			}
			catch (Exception e)
			{
				ExceptionHandler.RegisterError(e.Message, true, e);
				StatusBarTools.DisplayErrorMessage("SubstituteUpdateError", e.Message);
			}
			finally
			{
                // Ends the freeze and releases the form held since OnFormDataUpdateBefore, even
                // when refreshing the form failed.
                this.temporaryForm.Freeze(false);
                Memory.ReleaseComObject(this.temporaryForm);
            }
		}
		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			this.temporaryForm = businessObjectInfo.CurrentForm;
            this.temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CostedBillOfMaterials);
            // cancelled decides who releases the form: when the delete is stopped, it is released
            // here; otherwise it stays held for OnFormDataDeleteAfter.
            bool cancelled = false;
            try
			{
				this.temporaryForm.Freeze(true);
                (this.temporaryUdo as UIUDOBean).LoadFromForm(this.temporaryForm);
                // The object, loaded from the form's current data, decides whether deletion is
                // allowed; a refusal cancels the delete with a translated message.
                if (!this.temporaryUdo.CanDelete())
                {
                    cancelled = true;
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteCannotDeleteThisEntry"));
                }
			}
			catch(Exception e)
			{
				cancelled = true;
				ExceptionHandler.RegisterError(e.Message, true, e);
				this.SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteDeleteError", e.Message));
			}
			finally
			{
                this.temporaryForm.Freeze(false);
                if (cancelled) Memory.ReleaseComObject(this.temporaryForm);
            }
        }
		public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				(this.temporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
			}
			catch(Exception e)
			{
				ExceptionHandler.RegisterError(e.Message, true, e);
				StatusBarTools.DisplayErrorMessage("SubstituteDeleteError", e.Message);
			}
			finally
			{
                // Releases the form kept by OnFormDataDeleteBefore when that handler let the
                // delete proceed.
                this.temporaryForm.Freeze(false);
                Memory.ReleaseComObject(this.temporaryForm);
            }
		}
		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
            var currentForm = businessObjectInfo.CurrentForm;
            try
			{
                // A local object is used here, so loading leaves alone the fields shared by the
                // update and delete handlers.
                ICostedBillOfMaterials o = UdoFactoryClass.CreateDocument("", ObjectTypes.CostedBillOfMaterials);
                (o as UIUDOBean).LoadFromForm(currentForm);
                (o as UIUDOBean).LoadToFormAfterLoad(currentForm);
			}
			catch(Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                Memory.ReleaseComObject(currentForm);
            }
        }
		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Only the form type named in the EnableEvent attribute is handled.
			return businessObjectInfo.FormTypeEx == "DORBEFEN_CBMRep";
		}
	}
}
