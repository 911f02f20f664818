/*
 * Reacts to SAP Business One UI events on the resource form. Combo changes load a resource
 * document from the form, reset a field and write the document back. Menu status changes disable
 * or reset certain controls. Clicking the account combo rebuilds its choices from the account
 * table. The two SetSubcontractingControls overloads show or hide the vendor and item controls and
 * lock or unlock the resource count, depending on whether the resource is an outside one. Most
 * handlers freeze the form around the change and release the COM wrappers they obtained in finally
 * blocks.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourcePlanningMaterial;
using CylaLia.ProcessForce.Constans.Resource;
using CylaLia.ProcessForce.Constants;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Services;
using CylaLia.ProcessForce.UI.Menu.Custom;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Exceptions;
using R=CylaLia.Core.Translations.Translation;
using CylaLia.ProcessForce.API.Documents.Resource;
using System.CodeDom;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Bubble;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core.Services.DataSource;

namespace CylaLia.ProcessForce.UI.Events.Custom.Resource
{
    partial class ResourceEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Only one branch runs per event. The RscTpCbx branch returns from both its try and its
        /// catch, so the table and warning checks below are never reached for that item.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {

            if (itemEvent.ItemUID == "RscTpCbx")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // The first overload reads the type from the document loaded off the form.
                    // With updateData true, switching away from an outside type also clears the
                    // vendor and item fields.
                    ResourceEventHandler.SetSubcontractingControls(itemEvent.CurrentForm, true, true);
                    return;
                }
                catch (Exception ex)
                {
                    // Errors in the type switch are shown to the user instead of being thrown back
                    // to the event dispatcher.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    return;
                }
                finally
                {
                    // Runs even after the return statements above, so the form wrapper is always
                    // released.
                    global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }

            // Fires only when the Table column of the DORBEFEN_RSC3 matrix actually changed value.
            if (itemEvent.ItemUID == "DORBEFEN_RSC3" && itemEvent.ColUID == "Table" && itemEvent.ItemChanged)
            {

                Form form = itemEvent.CurrentForm;
                try
                {   
                    // Freezing stops redraws while the whole document is written back to the form.
                    // There is no catch, so load errors go to the caller after the finally
                    // unfreezes the form.
                    form.Freeze(true);
                    IResource document = UdoFactoryClass.CreateDocument("", ObjectTypes.Resource);
                    document.LoadFromForm(form, true);

                    // Turns the matrix row into the line index passed to SetCurrentLine; for
                    // example, event row 3 becomes index 2.
                    document.PlanningInformation.SetCurrentLine(itemEvent.Row - 1);


                    // The field choice is cleared when the table changes. SetSqlVariable then runs
                    // on the same line before LoadToForm pushes the result back into the matrix.
                    document.PlanningInformation.U_Field = "";
                    document.PlanningInformation.SetSqlVariable();
                    document.LoadToForm(form);
                }
                finally
                {
                    form.Freeze(false);
                    global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }

            }
            else if (itemEvent.ItemUID == "WrnTabCmb" && itemEvent.ItemChanged)
            {
                Form form = itemEvent.CurrentForm;
                try
                {

                    form.Freeze(true);
                    IResource document = UdoFactoryClass.CreateDocument("", ObjectTypes.Resource);
                    document.LoadFromForm(form, true);
                    // Same pattern as the table branch, but on the header warning field, so no
                    // line has to be chosen first.
                    document.U_WarningField = "";
                    document.SetWarningSqlVariable();
                    document.LoadToForm(form);
                }
                finally
                {
                    form.Freeze(false);
                    global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// The form wrapper is taken once and released at the end, after whichever menu branch ran.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            Form form = menuEvent.CurrentForm;
            if (menuEvent.MenuUID == "1281")
            {
                // For menu 1281, these text boxes and both matrices are disabled.
                form.Items.Item("grpNamBox").Enabled = false;
                form.Items.Item("rscQuTBox").Enabled = false;
                form.Items.Item("rscSeTBox").Enabled = false;
                form.Items.Item("rscRuTBox").Enabled = false;
                form.Items.Item("rscStTBox").Enabled = false;
                form.Items.Item("rscRuRBox").Enabled = false;
                form.Items.Item("rscPrpMtx").Enabled = false;
                form.Items.Item("rscAttMtx").Enabled = false;
            }

            if (menuEvent.MenuUID == "1282")
            {
                try
                {
                    // For menu 1282, the cyclic checkbox is unchecked and the cyccap item is
                    // disabled.
                    CheckBox cyclic = (CheckBox)form.Items.Item("hasCyc").Specific;
                    cyclic.Checked = false;
                    form.Items.Item("cyccap").Enabled = false;
                }
                catch (Exception)
                {
                }
            }
            global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only for forms whose TypeEx is DORBEFEN_Resource.
            return itemEvent.FormTypeEx == "DORBEFEN_Resource";
        }
        /// <summary>
        /// The account combo list is rebuilt on every click, before the click is processed, so it
        /// lists the rows currently in the account table.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            string itemUid = itemEvent.ItemUID;

            switch (itemUid)
            {
                case "RscAcctBox":
                    {
                        try
                        {
                            SAPbouiCOM.ComboBox comboBox = (SAPbouiCOM.ComboBox)form.Items.Item("RscAcctBox").Specific;
                            // Clearing first stops entries from piling up, because
                            // GetResourceAccounts only adds values.
                            ClearComboBox(comboBox);
                            GetResourceAccounts(form, comboBox);
                        }
                        catch (Exception ex)
                        {
                            CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                        }
                        break;
                    }
            }
            global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
        }
        /// <summary>
        /// Maps each tab item to a pane level. Tabs with a matrix also point the form settings at
        /// that matrix, while the accounts and dashboard tabs turn settings off. Unknown item IDs
        /// change nothing.
        /// </summary>
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "rscPrpTab")
                {
                    {
                        form.Freeze(true);
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "rscPrpMtx";
                        form.PaneLevel = 1;
                        // Each branch unfreezes itself before returning. The finally block only
                        // releases the wrapper.
                        form.Freeze(false);
                        return;
                    }
                }
                else if (itemEvent.ItemUID == "rscLToTab")
                {

                    {
                        form.Freeze(true);
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "rscLToMtx";
                        form.PaneLevel = 5;
                        form.Freeze(false);
                        return;
                    }
                }
                else if (itemEvent.ItemUID == "rscInfTab")
                {
                    {
                        form.Freeze(true);
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "DORBEFEN_RSC3";
                        form.PaneLevel = 6;
                        form.Freeze(false);
                        return;
                    }
                }
                else if (itemEvent.ItemUID == "rscAttTab")
                {
                    {
                        form.Freeze(true);
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "rscAttMtx";
                        form.PaneLevel = 2;
                        form.Freeze(false);
                        return;
                    }
                }
                else if (itemEvent.ItemUID == "rscAccTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = false;
                    form.PaneLevel = 3;
                    form.Freeze(false);
                    return;
                }
                else if (itemEvent.ItemUID == "tabDash")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = false;
                    form.PaneLevel = 21;
                    form.Freeze(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                // Errors are shown on the status bar as a long error message and are not rethrown.
                base.application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
                return;
            }
            finally
            {
                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        private string GetPropertyCode(string resourcePropertyCode)
        {
            if (!string.IsNullOrEmpty(resourcePropertyCode))
            {
                QueryManager queryManager = new QueryManager();
                queryManager.SimpleTableName = "@DORBEFEN_OPRR";
                queryManager.SetSimpleResultFields(new string[] { "Code" });
                queryManager.SetSimpleWhereFields(new string[] { "U_RscPrpCode" });


                using (CTRecordset ctRecordset = queryManager.ExecuteSimpleParameters("", new object[] { resourcePropertyCode }))
                {
                    // Disposing the recordset through using happens after the value has been read
                    // out as a string.
                    return ctRecordset.Fields.Item(0).Value.ToString();
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Scans rows from 1 to RowCount and returns the first selected row number. It returns -1
        /// when the matrix is empty or no row is selected.
        /// </summary>
        private int GetSelectedRow(Form form, string matrixUid)
        {
            SAPbouiCOM.Matrix matrix = (SAPbouiCOM.Matrix)form.Items.Item(matrixUid).Specific;
            int selectedRow = -1;
            for (int row = 1; row <= matrix.RowCount; row++)
            {
                if (matrix.IsRowSelected(row))
                {
                    selectedRow = row;
                    break;
                }
            }
            return selectedRow;
        }
        private void ClearComboBox(SAPbouiCOM.ComboBox comboBox)
        {
            if (comboBox.ValidValues.Count > 0)
            {
                // The count is taken once because each removal shrinks ValidValues. With 3 values,
                // index 0 is removed three times, which empties the list.
                int length = comboBox.ValidValues.Count;
                for (int i = 0; i < length; i++)
                {
                    comboBox.ValidValues.Remove(0, BoSearchKey.psk_Index);
                }
            }
        }
        internal static void GetResourceAccounts(Form form, SAPbouiCOM.ComboBox comboBox)
        {
            try
            {
                QueryManager queryManager = new QueryManager();
                queryManager.SimpleTableName = "@DORBEFEN_ORAC";
                queryManager.SetSimpleResultFields(new string[] { "Code", "Name" });
                using (CTRecordset ctRecordset = queryManager.ExecuteSimpleParameters("", Array.Empty<object>()))
                {
                    string noPostingLabel = R.GetTranslatedMessage("DORBEFEN_ResourceAccountingNoPosting");
                    comboBox.ValidValues.Add("", noPostingLabel);
                    while (!ctRecordset.EoF)
                    {
                        string code = ctRecordset.Fields.Item("Code").Value.ToString();
                        string name = ctRecordset.Fields.Item("Name").Value.ToString();
                        comboBox.ValidValues.Add(code, name);
                        ctRecordset.MoveNext();
                    }
                }
                // Outside find mode, the no-posting entry at index 0 is preselected. Find mode
                // leaves the combo unselected so it does not add a search condition.
                if (form.Mode != BoFormMode.fm_FIND_MODE)
                {
                    comboBox.Select(0, SAPbouiCOM.BoSearchKey.psk_Index);
                }
                // Shows only the Name part of each entry instead of the code.
                comboBox.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
            }
            catch (Exception ex)
            {
                // Failures pass to the caller; OnClickBefore catches them and displays them.
                throw ex;
            }
        }

        /// <summary>
        /// Decides whether the resource is outside from U_RscType in the document loaded off the
        /// form. Callers that already know the type can use the overload that takes the flag.
        /// </summary>
        public static void SetSubcontractingControls(Form form, bool freeze = true, bool updateData = true)
        {
            // Other forms are ignored, so the item IDs below are only looked up on the resource
            // form.
            if (form.TypeEx != "DORBEFEN_Resource") return;
            // Vendor and item controls are visible only for outside resources.
            List<string> managedControls = new List<string>(new string[]
            { "VenCodLbl", "VenCodLnk", "VenCodTbx", "VenNamLbl", "VenNamTbx", "ItmCodLbl", "ItmCodLnk", "ItmCodTbx" , "ItmNamLbl", "ItmNamTbx" });
            // These controls are shown in the reverse case: visible only when the resource is not
            // outside.
            List<string> managedExternal = new List<string>(new string[]
           { "MICodeLbl", "MICodeTbx", "MICodeLnk", "MINameLbl", "MINameTbx" });
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item item = items.Item("VenCodLbl");
            try
            {
                if (freeze)
                    form.Freeze(true);

                try
                {
                    // Focus is moved to rscNamBox before the control it sits on can be hidden. Any
                    // error while reading or moving focus is ignored.
                    string activeItem = form.ActiveItem;

                    if (managedControls.Contains(activeItem))
                        form.ActiveItem = "rscNamBox";
                    Memory.ReleaseComObject(item);
                }
                catch
                {
                }

                IResource sapObject = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Resource) as IResource;

                sapObject.LoadFromForm(form, true);

                SAPbouiCOM.Item resourceCountItem = items.Item("nbrres");

                // True only when the type is ResourceType.Outside. Every other type counts as not
                // outside.
                bool sibcontractor = sapObject.U_RscType == ResourceType.Outside;

                if (sibcontractor)
                {
                    // The resource count cannot be edited for outside resources, because the code
                    // below sets it to 1.
                    resourceCountItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 3, BoModeVisualBehavior.mvb_False);
                    // An outside resource is treated as a single unit, so the count is forced to 1
                    // before the form is reloaded; the value reaches the form through the
                    // LoadToForm that follows when updateData is set.
                    sapObject.U_ResourceCount = 1;
                    if (updateData)
                        sapObject.LoadToForm(form);
                }
                else
                {
                    // For other types, the count is editable again.
                    resourceCountItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 3, BoModeVisualBehavior.mvb_True);
                }

                foreach (string managedControl in managedControls)
                {
                    item = items.Item(managedControl);
                    try
                    {
                        item.Visible = sibcontractor;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(item);
                    }
                }

                foreach (string managedControl in managedExternal)
                {
                    item = items.Item(managedControl);
                    try
                    {
                        item.Visible = !sibcontractor;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(item);
                    }
                }

                // For a non-outside resource, the vendor and item codes and their display names
                // are blanked and written back, so stale subcontractor data does not remain. This
                // is skipped when updateData is false.
                if (updateData && !sibcontractor)
                {
                    sapObject.U_VendorCode = "";
                    sapObject.DS_VendorName = "";
                    sapObject.U_ItemCode = "";
                    sapObject.DS_ItemName = "";
                    sapObject.LoadToForm(form);
                }
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a new exception with the same message and the
                // original as inner exception. The finally block still unfreezes and releases the
                // items collection.
                throw new Exception(ex.Message, ex);
            }
            finally
            {
                if (freeze)
                    form.Freeze(false);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Uses the caller's isSibcontractor flag instead of reading U_RscType. Unlike the other
        /// overload, it neither sets the count to 1 nor toggles the MI controls.
        /// </summary>
        public static void SetSubcontractingControls(Form form, bool isSibcontractor, bool freeze = true, bool updateData = true)
        {
            if (form.TypeEx != "DORBEFEN_Resource") return;
            List<string> managedControls = new List<string>(new string[]
            { "VenCodLbl", "VenCodLnk", "VenCodTbx", "VenNamLbl", "VenNamTbx", "ItmCodLbl", "ItmCodLnk", "ItmCodTbx" , "ItmNamLbl", "ItmNamTbx" });

            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item item = items.Item("VenCodLbl");
            try
            {
                if (freeze)
                    form.Freeze(true);

                string activeItem = form.ActiveItem;

                // nbrres is added to the focus check because it may be made read-only below, and
                // focus should not stay on it.
                if (managedControls.Union(new[] { "nbrres" }).Contains(activeItem))
                    form.ActiveItem = "rscNamBox";
                Memory.ReleaseComObject(item);

                SAPbouiCOM.Item resourceCountItem = items.Item("nbrres");

                IResource sapObject = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Resource) as IResource;

                // The document is still loaded so that the vendor and item fields can be cleared
                // and written back when needed.
                sapObject.LoadFromForm(form, true);

                bool sibcontractor = isSibcontractor;

                foreach (string managedControl in managedControls)
                {
                    item = items.Item(managedControl);
                    try
                    {
                        item.Visible = sibcontractor;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(item);
                    }
                }

                if (sibcontractor)
                {
                    // As in the other overload, the count is locked for outside resources and
                    // unlocked otherwise.
                    resourceCountItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 3, BoModeVisualBehavior.mvb_False);
                }
                else
                {
                    resourceCountItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 3, BoModeVisualBehavior.mvb_True);
                }

                // Clears the vendor and item data only when updateData is set and the caller said
                // the resource is not outside.
                if (updateData && !sibcontractor)
                {
                    sapObject.U_VendorCode = "";
                    sapObject.DS_VendorName = "";
                    sapObject.U_ItemCode = "";
                    sapObject.DS_ItemName = "";
                    sapObject.LoadToForm(form);
                }

            }
            catch (Exception ex)
            {
                // Errors are wrapped the same way as in the first overload, and freeze and release
                // are handled in finally.
                throw new Exception(ex.Message, ex);
            }
            finally
            {
                if (freeze)
                    form.Freeze(false);
                Memory.ReleaseComObject(items);
            }
        }

        
    }
}
