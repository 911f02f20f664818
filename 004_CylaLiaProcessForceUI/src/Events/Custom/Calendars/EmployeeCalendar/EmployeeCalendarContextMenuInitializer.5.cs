/*
 * Builds the context menu for right-clicks on the employee calendar form's three matrices, before
 * the menu opens: it sets up the shared matrix collection once, then hands the form type, click
 * info and menu "1280" to MatrixContextMenuManager.
 */
using System;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.Connection;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
	[EnableEvent("DORBEFEN_EmpCalendar")]
	class EmployeeCalendarContextMenuInitializer : ApplicationRightClickEvent
	{
		public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
		{
			try
			{
				if (formTypeEx == "DORBEFEN_EmpCalendar")
				{
					if (eventInfo.ItemUID == "WrkHrsMtx" || eventInfo.ItemUID == "WrkHExMtx" || eventInfo.ItemUID == "HolidsMtx")
					{
						// The collection is static and shared, so it is set up only on the first
						// qualifying right-click.
						if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
						{
							MatrixContextMenuManager.InitializeMatrixCollection();
						}

						var oFormsMenu = ConnectionHolder.Application.Menus.Item("1280");

						MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref oFormsMenu);
					}
				}
			}
			catch (Exception) { throw; }
		}
		/// <summary>
		/// Nothing happens after the click.
		/// </summary>
		public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
		{ }
	}
}
