/*
 * Handles the add and update events of form type "70001": before the save it extracts revaluation
 * data from the form, and after the save it updates standard prices in item costing from the
 * stored document. Each Before handler records the extractor's success in the shared status field.
 * Each After handler acts only when status is true and the extractor holds data under the form's
 * UID. It then loads the saved material revaluation, skips documents whose U_CreatedByPF is "Y",
 * and hands Revaluate to the job manager. Status is reset in finally, so every save needs its own
 * Before call.
 */
using CylaLia.Core.AppEngine.Jobs;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents._Costing_.Synchronization;
using SAPbobsCOM;
using System;
using System.Linq;
using System.Xml.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryRevaluation
{
	[EnableEvent("70001")]
	internal partial class ItemRevaluationDataEventHandler : ApplicationDataEvent
	{
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				status = ItemRevaluationDataExtractor.Extract(businessObjectInfo.CurrentForm);
			}
			catch (Exception ex)
			{
				status = false;
				ConnectionHolder.Application.StatusBar.SetText(ex.Message);
				ExceptionHandler.RegisterError(ex.Message, true, ex);
				// Passes false to SetBubbleEvent when extraction throws, so the add does not carry
				// on with incomplete data.
				SetBubbleEvent(false);
			}
		}

		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				if (status && ItemRevaluationDataExtractor.RevaluationData.ContainsKey(businessObjectInfo.FormUID))
				{
					string objectKey = businessObjectInfo.ObjectKey;
					MaterialRevaluation materialRevaluation = (MaterialRevaluation)ConnectionHolder.GetCompany().GetBusinessObject(BoObjectTypes.oMaterialRevaluation);
					materialRevaluation.GetByKey(GetInventoryRevaluationDocEntry(objectKey));
					if (materialRevaluation.UserFields.Fields.Item("U_CreatedByPF").Value != "Y")
					{
						// Revaluate is passed as a delegate under this job name, so whether it
						// runs here depends on the job manager.
						AEJobManager.ExecuteIfJobIsDisabled(string.Empty, "ProcessForce", "UpdateStandardPriceInItemCostingAfterInventoryRevaluationJob", delegate
						{
							Revaluate(objectKey);
						}, true);
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.RegisterError(ex.Message, true, ex);
				ConnectionHolder.Application.StatusBar.SetText(ex.Message);
			}
			finally
			{
				// Clearing status here stops a stale success from an earlier save from triggering
				// a later After event.
				status = false;
			}
		}

		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				status = ItemRevaluationDataExtractor.Extract(businessObjectInfo.CurrentForm);
			}
			catch (Exception ex)
			{
				status = false;
				ConnectionHolder.Application.StatusBar.SetText(ex.Message);
				ExceptionHandler.RegisterError(ex.Message, true, ex);
				SetBubbleEvent(false);
			}
		}

		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				if (status && ItemRevaluationDataExtractor.RevaluationData.ContainsKey(businessObjectInfo.FormUID))
				{
					string objectKey = businessObjectInfo.ObjectKey;
					MaterialRevaluation materialRevaluation = (MaterialRevaluation)ConnectionHolder.GetCompany().GetBusinessObject(BoObjectTypes.oMaterialRevaluation);
					materialRevaluation.GetByKey(GetInventoryRevaluationDocEntry(objectKey));
					if (materialRevaluation.UserFields.Fields.Item("U_CreatedByPF").Value != "Y")
					{
						AEJobManager.ExecuteIfJobIsDisabled(string.Empty, "ProcessForce", "UpdateStandardPriceInItemCostingAfterInventoryRevaluationJob", delegate
						{
							Revaluate(objectKey);
						}, true);
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.RegisterError(ex.Message, true, ex);
				ConnectionHolder.Application.StatusBar.SetText(ex.Message);
			}
			finally
			{
				status = false;
			}
		}

		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Restricts handling to the same form type named in the EnableEvent attribute.
			return businessObjectInfo.FormTypeEx == "70001";
		}

		private void Revaluate(string objectKey)
		{
			int inventoryRevaluationDocEntry = GetInventoryRevaluationDocEntry(objectKey);
			// A zero entry means the key was empty, had no DocEntry or did not parse, so no
			// costing update is attempted.
			if (inventoryRevaluationDocEntry != 0)
			{
				Result result = ItemCostingUpdater.UpdateStandardPriceInItemCostingAfterInventoryRevaluation(string.Empty, inventoryRevaluationDocEntry);
				if (result.Success)
				{
					ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ItemGroup_CostingDataUpdateSuccess"));
				}
				else
				{
					string text = result.Errors.FirstOrDefault().Message;
					ConnectionHolder.Application.MessageBox(text ?? "");
					// The throw reaches the After handler's catch, which logs the message and
					// shows it in the status bar.
					throw new Exception(text);
				}
			}
		}

		private int GetInventoryRevaluationDocEntry(string objectKey)
		{
			int result = 0;
			try
			{
				if (!String.IsNullOrEmpty(objectKey))
				{
					// The key is parsed as XML and its first DocEntry element is read, so
					// "<P><DocEntry>15</DocEntry></P>" gives 15.
					XElement xElement = XDocument.Parse(objectKey).Descendants(XName.Get("DocEntry")).FirstOrDefault();
					if (xElement != null)
					{
						result = Convert.ToInt32(xElement.Value);
					}
				}
			}
			catch (Exception)
			{
			}
			// Malformed XML or a non-numeric value is swallowed by the empty catch and returns 0.
			return result;
		}
	}
}
