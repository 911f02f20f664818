/*
 * Before a click on either menu ID, the current form is kept in mForm; after the click, that
 * stored form gets focus set on its defCodTbx edit text.
 */
using CylaLia.Core.DI.Data;
using CylaLia.Core.Logging;
using CylaLia.Core.Services.DI.MasterData;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbobsCOM;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Defect
{
	[EnableEvent("DORBEFEN_Defect")]
	class DefectContextEventHandler : ApplicationContextMenuEvent
	{

		public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
		{
			if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282") // Find, Add
			{
				mForm = menuEvent.CurrentForm;
			}
		}

		/// <summary>
		/// This depends on OnMenuClickBefore having run first for the same menu ID, because mForm
		/// is only assigned there.
		/// </summary>
		public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
		{
			if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282") // Find, Add
			{
				FormTools.SetFocusOnEditTextItem(mForm, "defCodTbx");
			}
		}
	}
}
