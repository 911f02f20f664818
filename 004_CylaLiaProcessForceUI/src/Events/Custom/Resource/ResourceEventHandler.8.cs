/*
 * Handles events for the "DORBEFEN_Resource" form and provides helpers for it. The helpers look up
 * a code in a user table, find a matrix's first selected row, empty combo boxes and fill the
 * resource accounting combo box. SetSubcontractingControls loads the form into a resource document
 * and uses its U_RscType to decide whether the resource is subcontracted. It then shows either the
 * vendor/item controls or the machine controls, and locks or unlocks the resource count. When
 * updateData is set, it writes the adjusted values back to the form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Application;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.Resource
{
    [EnableEvent("DORBEFEN_Resource")]
    class ResourceEventHandler : ApplicationItemEvent
    {
        private string GetPropertyCode(string resourcePropertyCode)
        {
            if (!string.IsNullOrEmpty(resourcePropertyCode))
            {
                CylaLia.Core.DI.Database.QueryManager queryManager = new Core.DI.Database.QueryManager();
                queryManager.SimpleTableName = "@DORBEFEN_OPRR";
                queryManager.SetSimpleResultFields(new string[] { "Code" });
                queryManager.SetSimpleWhereFields(new string[] { "U_RscPrpCode" });
                using (var outQ = queryManager.ExecuteSimpleParameters("",resourcePropertyCode))
                {
                    return outQ.Fields.Item(0).Value.ToString();
                }
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Matrix rows are 1-based, so the scan runs from 1 to RowCount. It returns the lowest
        /// selected row, or -1 if no row is selected. For example, with rows 2 and 4 selected it
        /// returns 2.
        /// </summary>
        private int GetSelectedRow(SAPbouiCOM.Form form, string matrixUid)
        {
            SAPbouiCOM.Matrix matrix = form.Items.Item(matrixUid).Specific as SAPbouiCOM.Matrix;

            int selectedRow = -1;
            for (int i = 1; i <= matrix.RowCount; ++i)
            {
                if (matrix.IsRowSelected(i))
                {
                    selectedRow = i;
                    break;
                }
            }
            return selectedRow;
        }

        private void ClearComboBox(SAPbouiCOM.ComboBox comboBox)
        {
            if (comboBox.ValidValues.Count > 0)
            {
                // The count is captured before the loop because each removal shrinks
                // ValidValues.Count. Index 0 is removed every time because the remaining entries
                // shift down; with 3 values, three removals at index 0 empty the list.
                int count = comboBox.ValidValues.Count;
                for (int i = 0; i < count; i++)
                    comboBox.ValidValues.Remove(0, SAPbouiCOM.BoSearchKey.psk_Index);
            }
        }



        internal static void GetResourceAccounts(SAPbouiCOM.Form form, SAPbouiCOM.ComboBox comboBox)
        {
            try
            {
                CylaLia.Core.DI.Database.QueryManager query = new Core.DI.Database.QueryManager();
                query.SimpleTableName = "@DORBEFEN_ORAC";
                query.SetSimpleResultFields(new string[] { "Code", "Name" });

                using (var outQ = query.ExecuteSimpleParameters(""))
                {
                    // The empty-code entry is added before the table rows, so it always sits at
                    // index 0 and stands for no accounting posting.
                    comboBox.ValidValues.Add("",
                        Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceAccountingNoPosting"));

                    while (!outQ.EoF)
                    {
                        comboBox.ValidValues.Add(outQ.Fields.Item("Code").Value.ToString(),
                                                 outQ.Fields.Item("Name").Value.ToString());
                        outQ.MoveNext();
                    }
                }
                // Outside OK mode, the combo box defaults to the no-posting entry at index 0. In
                // OK mode the selection is left as it is.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_OK_MODE)
                    comboBox.Select(0, SAPbouiCOM.BoSearchKey.psk_Index);
                comboBox.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static void SetSubcontractingControls(SAPbouiCOM.Form form, bool freeze = true, bool updateData = true)
        {
            // Calls from any other form type do nothing.
            if (form.TypeEx != "DORBEFEN_Resource") return;
            List<string> vendorControls = new List<string>(new string[]{
                "VenCodLbl"
                , "VenCodLnk"
                , "VenCodTbx"
                , "VenNamLbl"
                , "VenNamTbx"
                , "ItmCodLbl"
                , "ItmCodLnk"
                , "ItmCodTbx"
                , "ItmNamLbl"
                , "ItmNamTbx"
            });
            List<string> machineControls = new List<string>(new string[]{
                "MICodeLbl"
                ,"MICodeTbx"
                ,"MICodeLnk"
                ,"MINameLbl"
                ,"MINameTbx"
            });

            SAPbouiCOM.Items items = form.Items;
            // This item is fetched only to be released in the inner block. The variable is then
            // reused for each control in the loops below.
            SAPbouiCOM.Item item = items.Item("VenCodLbl");
            try
            {
                if (freeze) form.Freeze(true);

                try
                {
                    string activeItem = form.ActiveItem;
                    // Focus is moved off a vendor control before the vendor controls may be
                    // hidden, so it does not stay on a control that is about to become invisible.
                    // Any error while reading or setting the active item is swallowed.
                    if (vendorControls.Contains(activeItem))
                    {
                        form.ActiveItem = "rscNamBox";
                    }
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                }
                catch { }

                // Creates an empty resource document and fills it from the form. Its resource type
                // decides everything that follows.
                var resource = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Resource) as CylaLia.ProcessForce.API.Documents.Resource.IResource);

                ((CylaLia.ProcessForce.API.Core.UIUDOBean)resource).LoadFromForm(form);
                SAPbouiCOM.Item resCountItem = items.Item("nbrres");
                bool isSubcontracted = resource.U_RscType == CylaLia.ProcessForce.API.Enumerators.ResourceType.Subcontracted;
                if (isSubcontracted)
                {
                    // For a subcontracted resource, the count field is not editable in the given
                    // modes.
                    resCountItem.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 3, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                    // A subcontracted resource is fixed to a count of 1 and the count field is
                    // made read-only for it; the value is loaded to the form when updateData is set.
                    resource.U_ResourceCount = 1;
                    if (updateData) ((CylaLia.ProcessForce.API.Core.UIUDOBean)resource).LoadToForm(form);
                }
                else
                {
                    resCountItem.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 3, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                }

                // Vendor and item controls are visible only for subcontracted resources, and
                // machine controls only otherwise. Each item is released in finally, even if
                // setting Visible throws.
                foreach (string sid in vendorControls)
                {
                    item = items.Item(sid);
                    try
                    {
                        item.Visible = isSubcontracted;
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                    }
                }

                foreach (string sid in machineControls)
                {
                    item = items.Item(sid);
                    try
                    {
                        item.Visible = !isSubcontracted;
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                    }
                }
                // A resource that is not subcontracted has its vendor and item fields blanked, and
                // the blanks are written back to the form.
                if (updateData && !isSubcontracted)
                {
                    resource.U_VendorCode = "";
                    resource.DS_VendorName = "";
                    resource.U_ItemCode = "";
                    resource.DS_ItemName = "";
                    ((CylaLia.ProcessForce.API.Core.UIUDOBean)resource).LoadToForm(form);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            finally
            {
                // The form is unfrozen only when this call froze it, and the Items collection is
                // released on every path.
                if (freeze) form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);

            }
        }
    }
}
