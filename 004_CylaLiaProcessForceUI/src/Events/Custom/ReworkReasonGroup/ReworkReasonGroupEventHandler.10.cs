/*
 * Sets translated captions on the reason group form before it loads, for the Code and Name matrix
 * columns and the title. HandleEvent accepts only forms whose FormTypeEx equals UdoCode.
 */
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReworkReasonGroup
{
	class ReworkReasonGroupEventHandler : ApplicationItemEvent
	{
      public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
		{
			// The form's item "3" is taken as the matrix whose columns are renamed.
			SAPbouiCOM.Matrix matrix = itemEvent.CurrentForm.Items.Item("3").Specific; 
			matrix.Columns.Item("Code").TitleObject.Caption = Translation.GetTranslatedMessage("RWReasonGroup_Code_Column");
			matrix.Columns.Item("Name").TitleObject.Caption = Translation.GetTranslatedMessage("RWReasonGroup_Name_Column");

			itemEvent.CurrentForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ReworkReasonGroupTableUdoDescription");
		}

      public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			return itemEvent.FormTypeEx == UdoCode;
		}
	}
}
