/*
 * Handles presses on the maintainable item form before SAP processes them. Link buttons navigate
 * to related forms, and the attachment buttons act on the DORBEFEN_MIT2 matrix. Most link cases
 * build a new maintainable item document, fill it from the form, and navigate only when the field
 * they need is non-empty. The attachment buttons double-click a cell in column 2 of the matrix,
 * and the isDisplayAttachment flag tells the press that the click raises whether to bubble. COM
 * objects taken during a case are released in finally blocks, and the form is released after every
 * press.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem;

[EnableEvent("DORBEFEN_MainItem")]
internal partial class MaintainableItemEventHandler : ApplicationItemEvent
{
	/// <summary>
	/// Dispatches on the pressed item's UID; any UID not listed only reaches the outer finally.
	/// </summary>
	public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
	{
		var form = itemEvent.CurrentForm;
		try
		{
			switch (itemEvent.ItemUID)
			{
				case "MiClassLnk":
					{
#pragma warning disable
						// Each link case reads one field from its own document built from the
						// form; an empty field ends the case without opening anything.
						IMaintainableItem maintainableItem = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
						((UIUDOBean)maintainableItem).LoadFromForm(form);
#pragma warning restore
						if (string.IsNullOrEmpty(maintainableItem.U_MIClass))
							break;

						// Only the form type is dispatched here; the class code is not passed to
						// the loaded form.
						CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
						break;
					}
				case "MiCtgLnk":
					{
#pragma warning disable
						IMaintainableItem maintainableItem = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
						((UIUDOBean)maintainableItem).LoadFromForm(form);
#pragma warning restore
						if (string.IsNullOrEmpty(maintainableItem.U_MICategory))
							break;

						CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_Category").LoadForm();
						break;
					}
				case "PMiCodeLnk":
					{
#pragma warning disable
						IMaintainableItem maintainableItem = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
						((UIUDOBean)maintainableItem).LoadFromForm(form);
#pragma warning restore
						if (string.IsNullOrEmpty(maintainableItem.U_ParentMICode))
							break;
						// The parent is opened as another maintainable item form, keyed by the
						// parent code.
						FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", maintainableItem.U_ParentMICode, ObjectTypes.MaintainableItem, false);
						break;
					}
				case "RscCodeLnk":
					{
#pragma warning disable
						IMaintainableItem maintainableItem = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
						((UIUDOBean)maintainableItem).LoadFromForm(form);
#pragma warning restore
						if (string.IsNullOrEmpty(maintainableItem.U_ResourceCode))
							break;

						// The resource form is keyed by the value found in @DORBEFEN_ORSC for the
						// matching U_RscCode, not by the resource code itself; when no row matches
						// the id is empty and nothing opens.
						var id = UI.Events.Custom.PlantMaintenance.MaintainableItem.MaintainableItemUITools.GetDatabaseCode("@DORBEFEN_ORSC", "U_RscCode", maintainableItem.U_ResourceCode);
						if (string.IsNullOrEmpty(id))
							break;

						FormOpener.OpenMasterDataForm("DORBEFEN_12", id, ObjectTypes.Resource, false);
						break;
					}
				case "EquipNoLnk":
					{
#pragma warning disable
						IMaintainableItem maintainableItem = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
						((UIUDOBean)maintainableItem).LoadFromForm(form);
#pragma warning restore
						// Both values are required because the equipment card id is looked up by
						// the item code and card pair.
						if (string.IsNullOrEmpty(maintainableItem.U_ItemCode) || string.IsNullOrEmpty(maintainableItem.U_EquipmentCard))
							break;

						var id = MaintainableItemUITools.GetEquipmentCardId(maintainableItem.U_ItemCode, maintainableItem.U_EquipmentCard);
						if (string.IsNullOrEmpty(id))
							break;

						// Opens SAP's built-in install base form for the looked-up id.
						CylaLia.Core.Connection.ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_InstallBase, "", id);
						break;
					}
				case "ReadDocLnk":
					{
#pragma warning disable
						IMaintainableItem maintainableItem = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
						((UIUDOBean)maintainableItem).LoadFromForm(form);
#pragma warning restore
						// Whitespace-only numbers count as missing here, unlike the IsNullOrEmpty
						// checks above.
						if (string.IsNullOrWhiteSpace(maintainableItem.U_ReadingDocNo)) break;

						FormOpener.OpenDocumentForm("DORBEFEN_MeterRead", maintainableItem.U_ReadingDocNo, ObjectTypes.MeterReading);
						break;
					}
				case "AsgToMILnk":
					// This case reads the text box directly instead of loading a document. The
					// break inside the try still runs the finally, so the three COM references are
					// released on both paths.
					var tbxItems = form.Items;
					var tbxItem = tbxItems.Item("AsgToMITbx");
					EditText tbx = (EditText)(tbxItem.Specific);
					try
					{
						string code = tbx.Value;
						if (string.IsNullOrWhiteSpace(code))
							break;
						FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", code, ObjectTypes.MaintainableItem, false);
					}
					finally
					{
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tbx);
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tbxItem);
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tbxItems);
					}
					break;
				case "AsgToEMLnk":
					var emTypeItems = form.Items;
					var emTypeItem = emTypeItems.Item("AsgToEMTbx");
					EditText emType = (EditText)(emTypeItem.Specific);
					try
					{
						// The value is only checked for content; the loaded form is not given it.
						if (string.IsNullOrWhiteSpace(emType.Value))
							break;
						CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_EMType").LoadForm();
					}
					finally
					{
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(emType);
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(emTypeItem);
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(emTypeItems);
					}
					break;
				case "BrowseBtn":
					try
					{
						// Freezing stops redraws while the matrix is driven; the outer finally
						// unfreezes even if a step throws.
						form.Freeze(true);
#pragma warning disable
						IMaintainableItem maintainableItem = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
						((UIUDOBean)maintainableItem).LoadFromForm(form);
#pragma warning restore
						var formItems = form.Items;
						var formItem = formItems.Item("DORBEFEN_MIT2");
						Matrix m = ((Matrix)formItem.Specific);
						var columns = m.Columns;
						Column c = columns.Item(2);
						var cells = c.Cells;
						// The row number equals the attachment count, so with 3 attachments the
						// cell in row 3 of column 2 gets focus and is double-clicked.
						var cell = cells.Item(maintainableItem.Attachments.Count);
						try
						{
							m.SetCellFocus(maintainableItem.Attachments.Count, 2);
							// The flag must be set before the double-click because the click
							// raises its own item-pressed event on DORBEFEN_MIT2, which reads the
							// flag to decide whether that event bubbles.
							isDisplayAttachment = false;
							cell.Click(BoCellClickType.ct_Double);
						}
						finally
						{
							CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cell);
							CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cells);
							CylaLia.Core.DI.Tools.Memory.ReleaseComObject(c);
							CylaLia.Core.DI.Tools.Memory.ReleaseComObject(columns);
							CylaLia.Core.DI.Tools.Memory.ReleaseComObject(m);
							CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formItem);
							CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formItems);
						}
					}
					finally { form.Freeze(false); }
					break;
				case "DisplayBtn":
					try
					{
						form.Freeze(true);
#pragma warning disable
						IMaintainableItem maintainableItem = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
						((UIUDOBean)maintainableItem).LoadFromForm(form);
#pragma warning restore
						int selectedRow = MaintainableItemUITools.GetSelectedRow(form, "DORBEFEN_MIT2");
						if (selectedRow != -1 && selectedRow - 1 < maintainableItem.Attachments.Count)
						{
							maintainableItem.Attachments.SetCurrentLine(selectedRow - 1);
							// Only a line with a stored path gets the double-click that displays
							// it.
							if (!string.IsNullOrEmpty(maintainableItem.Attachments.U_Path))
							{
								var formItems = form.Items;
								var formItem = formItems.Item("DORBEFEN_MIT2");
								Matrix m = ((Matrix)formItem.Specific);
								var columns = m.Columns;
								Column c = columns.Item(2);
								var cells = c.Cells;
								var cell = cells.Item(selectedRow);
								try
								{
									// Marks the coming double-click as a display request so the
									// DORBEFEN_MIT2 branch lets it bubble.
									isDisplayAttachment = true;
									cell.Click(BoCellClickType.ct_Double);
								}
								finally
								{
									CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cell);
									CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cells);
									CylaLia.Core.DI.Tools.Memory.ReleaseComObject(c);
									CylaLia.Core.DI.Tools.Memory.ReleaseComObject(columns);
									CylaLia.Core.DI.Tools.Memory.ReleaseComObject(m);
									CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formItem);
									CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formItems);
								}
							}
						}
					}
					finally { form.Freeze(false); }
					break;
				case "DeleteBtn":
					try
					{
						form.Freeze(true);
#pragma warning disable
						IMaintainableItem maintainableItem = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
						((UIUDOBean)maintainableItem).LoadFromForm(form);
#pragma warning restore
						int selectedRow = MaintainableItemUITools.GetSelectedRow(form, "DORBEFEN_MIT2");
						if (selectedRow != -1 && selectedRow - 1 < maintainableItem.Attachments.Count)
						{
							maintainableItem.Attachments.SetCurrentLine(selectedRow - 1);
							if (!string.IsNullOrEmpty(maintainableItem.Attachments.U_Path))
							{
								// After the line is removed, the document is written back so the
								// matrix shows the shorter list.
								maintainableItem.Attachments.DelRowAtPos(selectedRow - 1);
								((UIUDOBean)maintainableItem).LoadToForm(form);
							}
						}
						// Runs even when nothing was deleted, so a Delete press outside add mode
						// always leaves the form in update mode.
						if (form.Mode != BoFormMode.fm_ADD_MODE)
							form.Mode = BoFormMode.fm_UPDATE_MODE;
					}
					finally { form.Freeze(false); }
					break;
				case "DORBEFEN_MIT2":
					{
						// Any press on the matrix, including a user's own click, uses the flag's
						// last value. Browse sets it to false, so its click is cancelled, and
						// Display sets it to true, so its click bubbles.
						if (!isDisplayAttachment)
							SetBubbleEvent(false);
						break;
					}
			}
		}
		finally
		{
			// Runs on every path, including when a case throws, so the form reference taken at the
			// start is always released.
			CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
		}
	}
}
