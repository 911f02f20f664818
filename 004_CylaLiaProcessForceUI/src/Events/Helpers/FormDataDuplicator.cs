/*
 * Adds a copy entry to the context menu of certain ProcessForce forms and, when that entry is
 * used, turns the displayed record into a new unsaved one carrying the same data. Two static
 * dictionaries, filled once by the static constructor and keyed by form TypeEx, give each form its
 * copy-menu UID and its parent menu UID. Initialize or InitializeEx adds the entry, Duplicate
 * dispatches on the form's copy-menu UID to a per-document routine, and Dispose removes the entry.
 * Each routine creates an empty document through UdoFactoryClass and reads the form into it. It
 * then switches the form to add mode and writes the document back.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection;
using CylaLia.ProcessForce.API.Documents.Team;
using CylaLia.ProcessForce.API.Enumerators;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
	internal class FormDataDuplicator
	{
		/// <summary>
		/// Maps form TypeEx to the UID of its copy entry, and so also lists the supported form
		/// types. Looking up an unlisted type throws KeyNotFoundException, which each public method
		/// handles in its own way.
		/// </summary>
		private static Dictionary<string, String> CopyMenuItemUIDs = new Dictionary<string, String>();
		/// <summary>
		/// Parent menu UID for each form type, under whose SubMenus the copy entry is added or
		/// removed. Every entry is "1280".
		/// </summary>
		private static Dictionary<string, string> ContextMenuUIDs = new Dictionary<string, string>();

		/// <summary>
		/// Duplicate picks its branch by comparing strings, so these values must stay distinct from
		/// one another.
		/// </summary>
		private static string ManufacturingOrder = "morCopyMn";
		private static string BillOfMaterials = "bomCopyMn";
		private static string ItemDetails = "idtCopyMn";
		private static string Team = "teamCopyMn";
		private static string VehicleInspection = "vehInsCopyMn";
		private static string IngredientDailyValue = "ingCompyMn";
		private static string TestProtocol = "testPrMn";
		private static string TestProtocolTemplate = "testTempMn";

		private static string QualityPlan = "qualityPlanMn";
		/// <summary>
		/// Runs once before first use, so the dictionaries are filled exactly once. Because
		/// Dictionary.Add throws on a repeated key, InitializeCollections must not be called again.
		/// </summary>
		static FormDataDuplicator()
		{
			InitializeCollections();
		}

		/// <summary>
		/// Adds the copy entry straight through the UI API, with a translated caption, under the
		/// parent menu mapped for the form type. It returns true even when the form's mode skips
		/// the add, and false on any exception, including an unregistered form type.
		/// </summary>
		[Obsolete]
		public static bool Initialize(SAPbouiCOM.Form form)
		{
			bool success = false;

			try
			{
				// The entry is offered only when the form is in none of add, find, print or view
				// mode, that is, while it shows an existing record.
				if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE && form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE && form.Mode != SAPbouiCOM.BoFormMode.fm_PRINT_MODE && form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
				{
					SAPbouiCOM.Menus contextMenu = ConnectionHolder.Application.Menus.Item(ContextMenuUIDs[form.TypeEx]).SubMenus;
					SAPbouiCOM.MenuCreationParams menuParams = ConnectionHolder.Application.CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_MenuCreationParams) as SAPbouiCOM.MenuCreationParams;

					menuParams.Type = SAPbouiCOM.BoMenuType.mt_STRING;
					menuParams.String = Translation.GetTranslatedMessage("DORBEFEN_CopyContextMenuItem");
					menuParams.UniqueID = CopyMenuItemUIDs[form.TypeEx];
					// Appends after the existing submenus. With 3 entries already present, the new
					// one takes position 4.
					menuParams.Position = contextMenu.Count + 1;
					menuParams.Enabled = true;

					contextMenu.AddEx(menuParams);
				}

				success = true;
			}
			catch (Exception)
			{
				success = false;
			}
			return success;
		}

		/// <summary>
		/// Uses the same mode filter as Initialize but hands the UID and the translation key to
		/// menuManager, which handles placement. It returns false on any exception.
		/// </summary>
		public static bool InitializeEx(SAPbouiCOM.Form form, CylaLia.Core.UI.Menu.ContextMenuManagerCreation menuManager)
		{
			bool success = false;

			try
			{
				if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE && form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE && form.Mode != SAPbouiCOM.BoFormMode.fm_PRINT_MODE && form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
				{
					menuManager.AddNewMenu(CopyMenuItemUIDs[form.TypeEx], "DORBEFEN_CopyContextMenuItem");
				}

				success = true;
			}
			catch (Exception)
			{
				success = false;
			}
			return success;
		}

		/// <summary>
		/// The result is whatever the chosen routine returns, and each routine returns false on its
		/// own failure instead of throwing.
		/// </summary>
		public static bool Duplicate(SAPbouiCOM.Form form)
		{
			bool success = false;

			try
			{
				// Each lookup throws KeyNotFoundException for a form type with no entry, and the
				// catch rethrows it, so callers must only pass registered forms. A registered type
				// with no branch here, such as "DORBEFEN_IdgDV", reports success without copying
				// anything.
				if (CopyMenuItemUIDs[form.TypeEx] == ManufacturingOrder) { success = DuplicateManufacturingOrder(form); }
                else if (CopyMenuItemUIDs[form.TypeEx] == BillOfMaterials) { success = DuplicateBillOfMaterials(form); }
                else if (CopyMenuItemUIDs[form.TypeEx] == ItemDetails) { success = DuplicateItemDetails(form); }
                else if (CopyMenuItemUIDs[form.TypeEx] == Team) { success = DuplicateTeam(form); }
                else if (CopyMenuItemUIDs[form.TypeEx] == VehicleInspection) { success = DuplicateVehicleInspection(form); }
                else if (CopyMenuItemUIDs[form.TypeEx] == TestProtocol) { success = DuplicateTestProtocol(form); }
                else if (CopyMenuItemUIDs[form.TypeEx] == TestProtocolTemplate) { success = DuplicateTestProtocolTemplate(form); }
                else if (CopyMenuItemUIDs[form.TypeEx] == QualityPlan) { success = DuplicateQualityPlan(form); }
                else success = true;
			}
			catch (Exception)
			{
				throw;
			}
			return success;
		}

		/// <summary>
		/// Removes the entry only if it exists, so calling this twice, or before any initialize
		/// call, still returns true. It returns false for an unregistered type or any UI error.
		/// </summary>
		public static bool Dispose(string formTypeEx)
		{
			bool success = false;
			try
			{
				SAPbouiCOM.Menus contextMenu = ConnectionHolder.Application.Menus.Item(ContextMenuUIDs[formTypeEx]).SubMenus;

				if (contextMenu.Exists(CopyMenuItemUIDs[formTypeEx]))
				{
					contextMenu.RemoveEx(CopyMenuItemUIDs[formTypeEx]);
				}
				success = true;
			}
			catch
			{
				success = false;
			}

			return success;
		}

		/// <summary>
		/// Both dictionaries must hold the same set of keys, because Initialize and Dispose read
		/// from both for one form type.
		/// </summary>
		private static void InitializeCollections()
		{
			CopyMenuItemUIDs.Add("DORBEFEN_ManufacOrd", ManufacturingOrder);
			CopyMenuItemUIDs.Add("DORBEFEN_OBOMCode", BillOfMaterials);
			CopyMenuItemUIDs.Add("DORBEFEN_ItemDetails", ItemDetails);
			CopyMenuItemUIDs.Add("DORBEFEN_Team", Team);
			CopyMenuItemUIDs.Add("DORBEFEN_VehInsp", VehicleInspection);
			CopyMenuItemUIDs.Add("DORBEFEN_TestPrcl", TestProtocol);
			CopyMenuItemUIDs.Add("DORBEFEN_TestTempl", TestProtocolTemplate);
			CopyMenuItemUIDs.Add("DORBEFEN_QualityPlan", QualityPlan);
			CopyMenuItemUIDs.Add("DORBEFEN_IdgDV", IngredientDailyValue);

			ContextMenuUIDs.Add("DORBEFEN_IdgDV", "1280");
			ContextMenuUIDs.Add("DORBEFEN_ManufacOrd", "1280");
			ContextMenuUIDs.Add("DORBEFEN_OBOMCode", "1280");
			ContextMenuUIDs.Add("DORBEFEN_ItemDetails", "1280");
			ContextMenuUIDs.Add("DORBEFEN_Team", "1280");
			ContextMenuUIDs.Add("DORBEFEN_VehInsp", "1280");
			ContextMenuUIDs.Add("DORBEFEN_TestPrcl", "1280");
			ContextMenuUIDs.Add("DORBEFEN_TestTempl", "1280");
			ContextMenuUIDs.Add("DORBEFEN_QualityPlan", "1280");
		}

		/// <summary>
		/// Keeps planned quantities and lines but clears progress and scheduling. The form is
		/// frozen during the many field changes and unfrozen in finally, even when the copy fails.
		/// </summary>
		private static bool DuplicateManufacturingOrder(SAPbouiCOM.Form form)
		{
			try
			{
				form.Freeze(true);
				IManufacturingOrder manufacturingOrder = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
				(manufacturingOrder as UIUDOBean).LoadFromForm(form, full: true);
				// The document is read before the mode switch so it holds the existing record's
				// values, which are then written back into the add-mode form.
				form.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;

				// Sales order links are dropped. Rows are deleted from the last one backward so
				// the remaining positions do not shift; with 3 rows it deletes 2, then 1, then 0.
				for (int i = manufacturingOrder.SalesOrders.Count - 1; i >= 0; i--)
					manufacturingOrder.SalesOrders.DelRowAtPos(i);
				// Each item, coproduct, scrap and phantom line, plus the header, gets U_ActualQty
				// set to 0 while its other values carry over.
				for (int i = manufacturingOrder.Items.Count - 1; i >= 0; i--)
				{
					manufacturingOrder.Items.SetCurrentLine(i);
					(manufacturingOrder.Items as ManufacturingOrderItems).U_ActualQty = 0;
				}
				for (int i = manufacturingOrder.Coproducts.Count - 1; i >= 0; i--)
				{
					manufacturingOrder.Coproducts.SetCurrentLine(i);
					manufacturingOrder.Coproducts.U_ActualQty = 0;
				}
				for (int i = manufacturingOrder.Scraps.Count - 1; i >= 0; i--)
				{
					manufacturingOrder.Scraps.SetCurrentLine(i);
					manufacturingOrder.Scraps.U_ActualQty = 0;
					
				}
				for (int i = manufacturingOrder.Phantoms.Count - 1; i >= 0; i--)
				{
					manufacturingOrder.Phantoms.SetCurrentLine(i);
					manufacturingOrder.Phantoms.U_ActualQty = 0;
				}
				(manufacturingOrder as ManufacturingOrder).U_ActualQty = 0;
				// The status becomes ModificationOrder, the four planned date and time fields
				// become DateTime.MinValue, and both parent order references become 0.
				manufacturingOrder.U_Status = ManufacturingOrderStatus.ModificationOrder;
				manufacturingOrder.U_PlannedStartTime = DateTime.MinValue;
				
				manufacturingOrder.U_PlannedEndTime = DateTime.MinValue;
				manufacturingOrder.U_PlannedStartDate = DateTime.MinValue;
				manufacturingOrder.U_PlannedEndDate = DateTime.MinValue;
				manufacturingOrder.U_ParentMorDocEntry = 0;
				manufacturingOrder.U_ParentMorDocNum = 0;

				(manufacturingOrder as UIUDOBean).LoadToFormWithDuplicate(form);
			}
			catch (System.Exception ex)
			{
				return false;
			}
			finally
			{				
				form.Freeze(false);
			}
			return true;
		}

		/// <summary>
		/// Only U_Revision is cleared, to an empty string; the rest of the bill of materials is
		/// copied as read. The form is frozen, with unfreezing in finally.
		/// </summary>
		private static bool DuplicateBillOfMaterials(SAPbouiCOM.Form form)
		{
			try
			{
				form.Freeze(true);
				IBillOfMaterial billOfMaterials = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.OBillOfMaterials) as IBillOfMaterial;
				billOfMaterials.LoadFromForm(form, full: true);
				form.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;
				billOfMaterials.U_Revision = String.Empty;
				billOfMaterials.LoadToFormWithDuplicate(form);
			}
			catch (System.Exception ex)
			{
				return false;
			}
			finally
			{
				form.Freeze(false);
			}
			return true;
		}

		/// <summary>
		/// Unlike the other routines, this one reads without full: true, writes back with
		/// LoadToFormBeforeAdd and does not freeze the form. If the write fails after the mode
		/// switch, the form stays in add mode and false is returned.
		/// </summary>
		private static bool DuplicateItemDetails(SAPbouiCOM.Form form)
		{
			try
			{
				IItemDetails itemDetails = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.OItemDetails) as IItemDetails;
				(itemDetails as UIUDOBean).LoadFromForm(form);
				form.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;
				(itemDetails as UIUDOBean).LoadToFormBeforeAdd(form);
			}
			catch (System.Exception ex)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Follows the same read, switch and LoadToFormBeforeAdd sequence as DuplicateItemDetails.
		/// </summary>
		private static bool DuplicateTeam(SAPbouiCOM.Form form)
		{
			try
			{
				ITeam team = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Team) as ITeam;
				team.LoadFromForm(form);
				form.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;
				team.LoadToFormBeforeAdd(form);
			}
			catch (System.Exception ex)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// This routine and the three after it read with full: true and write with
		/// LoadToFormWithDuplicate, without freezing. If the write throws, the form is left in add
		/// mode.
		/// </summary>
		private static bool DuplicateVehicleInspection(SAPbouiCOM.Form form)
		{
			try
			{
				IVehicleInspection vehicleInspection = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.VehicleInspection) as IVehicleInspection;
				vehicleInspection.LoadFromForm(form, full: true);
				form.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;
				vehicleInspection.LoadToFormWithDuplicate(form);
			}
			catch (System.Exception ex)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Copies the template unchanged apart from the switch to add mode.
		/// </summary>
		private static bool DuplicateTestProtocolTemplate(SAPbouiCOM.Form form)
		{
			try
			{
				ITestProtocolTemplate testProtocolTemplate = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.FrmTestProtocolTemplate) as ITestProtocolTemplate;
				testProtocolTemplate.LoadFromForm(form, full: true);
				form.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;
				testProtocolTemplate.LoadToFormWithDuplicate(form);
			}
			catch (System.Exception ex)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Copies the quality plan unchanged apart from the switch to add mode.
		/// </summary>
		private static bool DuplicateQualityPlan(SAPbouiCOM.Form form)
		{
			try
			{
				IQualityPlan qualityPlan = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.FrmQualityPlan) as IQualityPlan;
				qualityPlan.LoadFromForm(form, full: true);
				form.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;
				qualityPlan.LoadToFormWithDuplicate(form);
			}
			catch (System.Exception ex)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Copies the test protocol unchanged apart from the switch to add mode. Any exception
		/// returns false.
		/// </summary>
		private static bool DuplicateTestProtocol(SAPbouiCOM.Form form)
		{
			try
			{
				ITestProtocol testProtocol = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.TestProtocol) as ITestProtocol;
				testProtocol.LoadFromForm(form, full: true);
				form.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;
				testProtocol.LoadToFormWithDuplicate(form);
			}
			catch (System.Exception ex)
			{
				return false;
			}
			return true;
		}
	}
}
