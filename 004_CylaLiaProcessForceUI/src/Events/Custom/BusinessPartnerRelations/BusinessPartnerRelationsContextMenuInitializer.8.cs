/*
 * Builds the matrix context menu when the relations grid on this form type is right-clicked. The
 * shared matrix menu collection is set up first, then entries are added under menu 1280.
 */
using System.Windows.Forms;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations
{
	[EnableEvent("DORBEFEN_BPRel")]
	internal class BusinessPartnerRelationsContextMenuInitializer : ApplicationRightClickEvent
	{
		public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
		{
			// Only right-clicks on the iprBPRel item of this form type are handled. All other
			// items and forms are ignored here.
			if(formTypeEx == "DORBEFEN_BPRel" && eventInfo.ItemUID == "iprBPRel")
			{
				// The collection is built on the first matching right-click and reused on later
				// ones.
				if(!MatrixContextMenuManager.IsMatrixCollectionInitialized)
				{
					MatrixContextMenuManager.InitializeMatrixCollection();
				}

				var parentMenu = ConnectionHolder.Application.Menus.Item("1280");

				MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref parentMenu);
			}
		}

		public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
		{
			if (formTypeEx == "DORBEFEN_ItemPrp")
			{
				var parentMenu = ConnectionHolder.Application.Menus.Item("1280");

			}
		}
	}
}
