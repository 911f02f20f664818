/*
 * Localizes the scrap reason group form before it loads by replacing the matrix column titles and
 * the form title with translated texts. Only forms whose type equals UdoCode are handled.
 */
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReasonGroup
{
	class ScrapReasonGroupEventHandler : ApplicationItemEvent
	{
		[Log]
		public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
		{
			// Item "3" is cast to a matrix, and the cast throws if that item is not one.
			var matrix = (Matrix) itemEvent.CurrentForm.Items.Item("3").Specific;
			matrix.Columns.Item("Code").TitleObject.Caption = Translation.GetTranslatedMessage("SCReasonGroup_Code_Column");
			matrix.Columns.Item("Name").TitleObject.Caption = Translation.GetTranslatedMessage("SCReasonGroup_Name_Column");
			itemEvent.CurrentForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ScrapReasonGroupTableUdoDescription");
		}

		[Log]
		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			return itemEvent.FormTypeEx == UdoCode;
		}


}
}
