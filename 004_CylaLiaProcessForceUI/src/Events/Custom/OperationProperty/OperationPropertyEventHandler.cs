/*
 * Handles SAP Business One item events for forms of type "DORBEFEN_OperationProp". Each handler
 * creates an operation-property object through the factory and fills it from the current form. The
 * validate handler writes the object straight back to the form. The matrix link handler only reads
 * a word code and opens that word's master-data form. The choose-from-list handler writes the
 * picked word codes into the word rows and moves an unchanged form into update mode.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OperationProperty;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationProperty
{
	[EnableEvent("DORBEFEN_OperationProp")]
	internal class OperationPropertyEventHandler : ApplicationItemEvent
	{
		public OperationPropertyEventHandler() : base()
		{
		}

		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			// Returns true only when the event's extended form type matches the id given in the
			// attribute.
			return itemEvent.FormTypeEx == "DORBEFEN_OperationProp";
		}

		public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
		{
			if (itemEvent.ItemUID == "oprCodBox")
			{
				IOperationProperty operationProperty = UdoFactoryClass.CreateDocument("", ObjectTypes.etOPR) as IOperationProperty;
				(operationProperty as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
				(operationProperty as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
			}
		}

		public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
			{
				IOperationProperty operationProperty = UdoFactoryClass.CreateDocument("", ObjectTypes.etOPR) as IOperationProperty;
				(operationProperty as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
				((IUDOChildBean)operationProperty.Words).SetCurrentLine(itemEvent.Row - 1);
				string wordCode = operationProperty.Words.U_WordCode;
				if (!string.IsNullOrEmpty(wordCode))
				{
					FormOpener.OpenMasterDataForm("DORBEFEN_34", ItemDetails.GetWordCode("", wordCode), ObjectTypes.etWCF, false);
				}
				// Suppresses the default link action even when the row has no word code, so an
				// empty row opens nothing.
				base.SetBubbleEvent(false);
			}
		}

		public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
		{
			if (itemEvent.CFL_Event.SelectedObjects != null)
			{
				SAPbouiCOM.ChooseFromListEvent cFL_Event = itemEvent.CFL_Event;
				if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
				{
					IOperationProperty operationProperty = UdoFactoryClass.CreateDocument("", ObjectTypes.etOPR) as IOperationProperty;
					(operationProperty as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
					for (int i = 0; i < cFL_Event.SelectedObjects.Rows.Count; i++)
					{
						string text = cFL_Event.SelectedObjects.GetValue("U_WordCode", i);
						if (i == 0)
						{
							((IUDOChildBean)operationProperty.Words).SetCurrentLine(cFL_Event.Row - 1 + i);
						}
						else
						{
							((IUDOChildBean)operationProperty.Words).Add();
						}
						operationProperty.Words.U_WordCode = text;
						// Switching from OK to update mode marks the form as changed, so the new
						// word codes can be saved.
						if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
						{
							itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
						}
					}
					(operationProperty as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
				}
			}
		}
	}
}
