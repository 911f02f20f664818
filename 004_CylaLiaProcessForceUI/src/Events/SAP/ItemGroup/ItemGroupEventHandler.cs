/*
 * Customizes the form of type "63" that is backed by the OITB data source, reacting to item
 * presses, combo selections, choose-from-list picks, and form load and resize events. On load it
 * updates the form when a marker user data source is missing. It then binds the batch, serial and
 * formula controls to the SBO or UDF binding type, lays the controls out in rows and columns, and
 * fills the price list combo. Later checkbox presses swap those bindings, and three link buttons
 * open the expiry, batch or serial template, whether it is set directly or inherited. Costing
 * controls (DCDTypeCmb, DCDPLIdCmb, PrLstGL, PrLstCT) are locked or unlocked from the inherit
 * checkbox and the OITB fields U_DfltCostType and U_DfltPrMod. Most branches take COM objects from
 * the form and release them through Memory.ReleaseComObject in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.BatchTreacebility;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.Costing;
using CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup
{
    /// <summary>
    /// The attribute and HandleEvent below both key on "63", so these handlers act only on forms
    /// whose FormTypeEx is "63".
    /// </summary>
    [EnableEvent("63")]
    class ItemGroupEventHandler : ApplicationItemEvent
   {
      /// <summary>
      /// Starts with an empty ItemsToValidate list, an inherited member; nothing in this class adds
      /// to it.
      /// </summary>
      public ItemGroupEventHandler()
      {
         ItemsToValidate = new List<string>();
      }

      #region ItemEvent handlers
      /// <summary>
      /// Handles three link buttons before their default action runs. Each resolves a template code
      /// the same way: when the OITB inherit flag for that template is "Y", the code comes from a
      /// user data source; otherwise it comes from the group's own OITB field. A non-empty code
      /// opens the matching master data form. Bubbling is switched off in all three cases, even
      /// when the code is empty, so the default link behaviour never runs for these buttons.
      /// </summary>
      public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
      {
         // Only these three UIDs are handled; any other press falls to the default case and
         // bubbles normally.
         switch (itemEvent.ItemUID)
         {
            case "ExELnk":
               SAPbouiCOM.Form sapForm = itemEvent.CurrentForm;
               SAPbouiCOM.DBDataSource dbds = sapForm.DataSources.DBDataSources.Item("OITB");
               // Example: U_Inherit "Y" and a U_ExpTmpl user data source holding "T1" open T1 even
               // if the OITB U_ExpTmpl field holds another code; any other flag value, including
               // empty, uses the OITB field.
               string templateCode = dbds.GetValue("U_Inherit", 0).Trim() == "Y" ?
                  sapForm.DataSources.UserDataSources.Item("U_ExpTmpl").Value.Trim()
                  : dbds.GetValue("U_ExpTmpl", 0).Trim();

               // A code that is empty after trimming opens nothing.
               if (!string.IsNullOrEmpty(templateCode))
               {
                  // The expiry template opens as object type ExpExtTemplate; the batch and serial
                  // links below use BtcTemplate and SrlTemplate with their own form types.
                  API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_ExpExtTempl",
                     templateCode, API.Core.ObjectTypes.ExpExtTemplate);
               }
               // Runs whether or not a form was opened, so a press with no template does nothing
               // visible.
               SetBubbleEvent(false);
               break;
            case "btmTmpLnk":
               sapForm = itemEvent.CurrentForm;
               dbds = sapForm.DataSources.DBDataSources.Item("OITB");
               // Same rule as the expiry link, keyed on U_InheritBatch and the U_BtchTmpl pair.
               string btmTemplateCode = dbds.GetValue("U_InheritBatch", 0).Trim() == "Y" ?
                  sapForm.DataSources.UserDataSources.Item("U_BtchTmpl").Value.Trim()
                  : dbds.GetValue("U_BtchTmpl", 0).Trim();

               if (!string.IsNullOrEmpty(btmTemplateCode))
               {
                  API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_68", btmTemplateCode, API.Core.ObjectTypes.BtcTemplate);
               }
               SetBubbleEvent(false);
               break;
            case "serTmpLnk":
               sapForm = itemEvent.CurrentForm;
               dbds = sapForm.DataSources.DBDataSources.Item("OITB");
               // Same rule again, keyed on U_InheritSerial and the U_SrlTmpl pair.
               string serTemplateCode = dbds.GetValue("U_InheritSerial", 0).Trim() == "Y" ?
                  sapForm.DataSources.UserDataSources.Item("U_SrlTmpl").Value.Trim()
                  : dbds.GetValue("U_SrlTmpl", 0).Trim();

               if (!string.IsNullOrEmpty(serTemplateCode))
               {
                  API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_69", serTemplateCode, API.Core.ObjectTypes.SrlTemplate);
               }
               SetBubbleEvent(false);
               break;
            default:
               break;
         }
      }

      /// <summary>
      /// Runs after the press is processed. Each if tests the pressed item's UID on its own, and
      /// the UIDs differ, so at most one block acts on a press; SwitchPanel runs first for every
      /// press. The checkbox blocks read Checked after the click, so they see the new state.
      /// </summary>
      public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
      {
         SwitchPanel(ref itemEvent);

         if (itemEvent.ItemUID == "HBatCbx")
         {
            SAPbouiCOM.Form sapForm = itemEvent.CurrentForm;
            // Checked binds the batch controls with the SBO binding type and unchecked binds them
            // with UDF; the serial, status, queue and general checkboxes below follow the same
            // pattern with their own helper calls.
            if (((SAPbouiCOM.CheckBox)sapForm.Items.Item("HBatCbx").Specific).Checked)
               BatchTreacebilityBindingHelper.BindBatch(BatchTreacebilityBindingHelper.BindingType.SBO, "OITB", sapForm);
            else
               BatchTreacebilityBindingHelper.BindBatch(BatchTreacebilityBindingHelper.BindingType.UDF, "OITB", sapForm);
         }
         if (itemEvent.ItemUID == "HSerCbx")
         {
            SAPbouiCOM.Form sapForm = itemEvent.CurrentForm;
            if (((SAPbouiCOM.CheckBox)sapForm.Items.Item("HSerCbx").Specific).Checked)
               BatchTreacebilityBindingHelper.BindSerial(BatchTreacebilityBindingHelper.BindingType.SBO, "OITB", sapForm);
            else
               BatchTreacebilityBindingHelper.BindSerial(BatchTreacebilityBindingHelper.BindingType.UDF, "OITB", sapForm);
         }

         if (itemEvent.ItemUID == "HFormCbx")
         {
            SAPbouiCOM.Form sapForm = itemEvent.CurrentForm;
            // Checked binds the formula controls through BindUDS with an empty first argument;
            // unchecked binds them to the OITB data source instead.
            if (((SAPbouiCOM.CheckBox)sapForm.Items.Item("HFormCbx").Specific).Checked)
               ItemGroupTools.BindUDS(string.Empty, sapForm);
            else
               ItemGroupTools.BindDataSource("OITB", sapForm);
         }

         if (itemEvent.ItemUID == "HierSCbx")
         {
            SAPbouiCOM.Form sapForm = itemEvent.CurrentForm;
            if (((SAPbouiCOM.CheckBox)sapForm.Items.Item("HierSCbx").Specific).Checked)
               BatchTreacebilityBindingHelper.BindBatchStatus(BatchTreacebilityBindingHelper.BindingType.SBO, "OITB", sapForm);
            else
               BatchTreacebilityBindingHelper.BindBatchStatus(BatchTreacebilityBindingHelper.BindingType.UDF, "OITB", sapForm);
         }

         if (itemEvent.ItemUID == "HierQCbx")
         {
            SAPbouiCOM.Form sapForm = itemEvent.CurrentForm;
            if (((SAPbouiCOM.CheckBox)sapForm.Items.Item("HierQCbx").Specific).Checked)
               BatchTreacebilityBindingHelper.BindBatchQueue(BatchTreacebilityBindingHelper.BindingType.SBO, "OITB", sapForm);
            else
               BatchTreacebilityBindingHelper.BindBatchQueue(BatchTreacebilityBindingHelper.BindingType.UDF, "OITB", sapForm);
         }

         if (itemEvent.ItemUID == "HierCbx")
         {
            SAPbouiCOM.Form sapForm = itemEvent.CurrentForm;
            if (((SAPbouiCOM.CheckBox)sapForm.Items.Item("HierCbx").Specific).Checked)
               BatchTreacebilityBindingHelper.Bind(BatchTreacebilityBindingHelper.BindingType.SBO, "OITB", sapForm);
            else
               BatchTreacebilityBindingHelper.Bind(BatchTreacebilityBindingHelper.BindingType.UDF, "OITB", sapForm);
         }

         // ConDateCbx and ExpDateCbx are kept mutually exclusive: checking one clears the other,
         // and each enables its own date field (wpcoEdt here, wpexEdt below) only while it is
         // checked.
         if (itemEvent.ItemUID == "ConDateCbx")
         {
            SAPbouiCOM.Form sapForm = itemEvent.CurrentForm;
            SAPbouiCOM.Item _dateItem = sapForm.Items.Item("wpcoEdt");
            SAPbouiCOM.CheckBox _dateCbx = (SAPbouiCOM.CheckBox)sapForm.Items.Item(itemEvent.ItemUID).Specific;
            SAPbouiCOM.CheckBox _exdateCbx = (SAPbouiCOM.CheckBox)sapForm.Items.Item("ExpDateCbx").Specific;
            if (_dateCbx.Checked)
            {
               _exdateCbx.Checked = false;
            }
            // If setting Enabled throws, the handler clicks btmTmpEt and then flips the field's
            // current Enabled state rather than reassigning it from the checkbox.
            try
            {
               _dateItem.Enabled = _dateCbx.Checked;
            }
            catch
            {
               sapForm.Items.Item("btmTmpEt").Click(BoCellClickType.ct_Regular);
               _dateItem.Enabled = !_dateItem.Enabled;
            }

         }

         // Mirror of the ConDateCbx block, acting on the expiry date field and clearing
         // ConDateCbx.
         if (itemEvent.ItemUID == "ExpDateCbx")
         {
            SAPbouiCOM.Form sapForm = itemEvent.CurrentForm;
            SAPbouiCOM.Item _dateItem = sapForm.Items.Item("wpexEdt");
            SAPbouiCOM.CheckBox _dateCbx = (SAPbouiCOM.CheckBox)sapForm.Items.Item(itemEvent.ItemUID).Specific;
            SAPbouiCOM.CheckBox _condateCbx = (SAPbouiCOM.CheckBox)sapForm.Items.Item("ConDateCbx").Specific;
            if (_dateCbx.Checked)
            {
               _condateCbx.Checked = false;
            }
            try
            {
               _dateItem.Enabled = _dateCbx.Checked;
            }
            catch
            {
               sapForm.Items.Item("btmTmpEt").Click(BoCellClickType.ct_Regular);
               _dateItem.Enabled = !_dateItem.Enabled;
            }
         }

        
         // After item "1" is pressed, the general bindings are reapplied from the OITB U_Inherit
         // value: "N" selects UDF, and any other value, including empty, selects SBO.
         if (itemEvent.ItemUID == "1")
         {
            SAPbouiCOM.Form sapForm = itemEvent.CurrentForm;
            if (sapForm.DataSources.DBDataSources.Item("OITB").GetValue("U_Inherit", 0).Trim() == "N")
               BatchTreacebilityBindingHelper.Bind(BatchTreacebilityBindingHelper.BindingType.UDF, "OITB", sapForm);
            else
               BatchTreacebilityBindingHelper.Bind(BatchTreacebilityBindingHelper.BindingType.SBO, "OITB", sapForm);
         }

         // Makes the BCrtecom combo editable only while btchCrCbx is checked. The form is frozen
         // during the change and unfrozen in finally, so an exception still leaves it unfrozen
         // before it is rethrown.
         if(("btchCrCbx".Equals(itemEvent.ItemUID)))
         {
            SAPbouiCOM.Form frm = itemEvent.CurrentForm;
            // Every Freeze(true) in this class is paired with Freeze(false) in a finally block, so
            // a failure cannot leave the form frozen.
            frm.Freeze(true);
            SAPbouiCOM.Items items = frm.Items;
            SAPbouiCOM.Item item = items.Item("btchCrCbx");
            SAPbouiCOM.CheckBox cbox = ((SAPbouiCOM.CheckBox)item.Specific);
            SAPbouiCOM.Item comItem = items.Item("BCrtecom");
            SAPbouiCOM.ComboBox combox = ((SAPbouiCOM.ComboBox)comItem.Specific);

            try
            {
               comItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, cbox.Checked ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);
            }
            catch (Exception)
            {
               throw;
            }
            finally
            {
               frm.Freeze(false);
               // Releases the COM wrappers obtained in this block.
               Memory.ReleaseComObject(combox);
               Memory.ReleaseComObject(comItem);
               Memory.ReleaseComObject(cbox);
               Memory.ReleaseComObject(item);
               Memory.ReleaseComObject(items);
            }
         }

         // Passes true unless OITB U_InheritFromGenSet is "N", so an empty value also counts as
         // inheriting; the form is refreshed while still frozen.
         if(("inhFrmCbx".Equals(itemEvent.ItemUID)))
         {
            SAPbouiCOM.Form frm = itemEvent.CurrentForm;
            frm.Freeze(true);
            try
            {
               API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindBatchCreationByMORStatus(
                  frm.DataSources.DBDataSources.Item("OITB").GetValue("U_InheritFromGenSet", 0).Trim() != "N"
                  ,"OITB",frm);
               frm.Refresh();
            }
            catch (Exception)
            {

               throw;
            }
            finally
            {
               frm.Freeze(false);
            }
         }

         // Either price list checkbox re-evaluates DCDPLIdCmb, which is editable only when OITB
         // U_DfltPrMod is exactly "GL".
         if (itemEvent.ItemUID == "PrLstGL" || itemEvent.ItemUID == "PrLstCT")
         {
            SAPbouiCOM.Form frm = itemEvent.CurrentForm;
            SAPbouiCOM.DataSources ds = frm.DataSources;
            SAPbouiCOM.DBDataSources dsdb = ds.DBDataSources;
            SAPbouiCOM.DBDataSource dbOITB = dsdb.Item("OITB");
            SAPbouiCOM.Items frmItems = frm.Items;
            SAPbouiCOM.Item DCDPLIdCmb = frmItems.Item("DCDPLIdCmb");

            try
            {
               // The value is compared untrimmed, so only an exact "GL" counts.
               string defaultPricingMethod = dbOITB.GetValue("U_DfltPrMod", 0).ToString();
               DCDPLIdCmb.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, defaultPricingMethod == "GL" ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);
            }
            finally
            {
               Memory.ReleaseComObject(frmItems);
               Memory.ReleaseComObject(dbOITB);
               Memory.ReleaseComObject(dsdb);
               Memory.ReleaseComObject(ds);
               Memory.ReleaseComObject(frm);
            }
         }

         // Recomputes every costing control from the inherit checkbox. With inheritance on,
         // DCDTypeCmb, PrLstGL and PrLstCT are locked and DCDPLIdCmb is disabled. With it off, an
         // empty type defaults to "AC", the price list checkboxes unlock only for type "PL" or
         // "PN", DCDPLIdCmb is enabled only for those types when U_DfltPrMod is "GL", and an empty
         // price list defaults to "PP".
         if(itemEvent.ItemUID == "InhDCDType")
         {
            SAPbouiCOM.Form frm = itemEvent.CurrentForm;
            SAPbouiCOM.DataSources ds = frm.DataSources;
            SAPbouiCOM.DBDataSources dsdb = ds.DBDataSources;
            SAPbouiCOM.DBDataSource dbOITB = dsdb.Item("OITB");
            SAPbouiCOM.Items frmItems = frm.Items;
            SAPbouiCOM.Item inhDCDType = frmItems.Item("InhDCDType");
            SAPbouiCOM.CheckBox cbInhDCDType = (SAPbouiCOM.CheckBox)inhDCDType.Specific;
            SAPbouiCOM.Item DCDTypeCmb = frmItems.Item("DCDTypeCmb");
            SAPbouiCOM.ComboBox cbCDType = (SAPbouiCOM.ComboBox)DCDTypeCmb.Specific;
            SAPbouiCOM.Item DCDPLIdCmb = frmItems.Item("DCDPLIdCmb");
            SAPbouiCOM.ComboBox cbPLId = (SAPbouiCOM.ComboBox)DCDPLIdCmb.Specific;
            SAPbouiCOM.Item prLstGL = frmItems.Item("PrLstGL");
            SAPbouiCOM.Item prLstCT = frmItems.Item("PrLstCT");
            try
            {
               string defaultPricingMethod = dbOITB.GetValue("U_DfltPrMod", 0).ToString();
               // The type combo is editable only while inheritance is off.
               DCDTypeCmb.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, cbInhDCDType.Checked ? BoModeVisualBehavior.mvb_False : BoModeVisualBehavior.mvb_True);
               if (cbInhDCDType.Checked == false && String.IsNullOrEmpty(cbCDType.Value))
               {
                  // Defaults only when inheritance is off and the combo is empty; an existing type
                  // is kept.
                  cbCDType.Select("AC", BoSearchKey.psk_ByValue);
               }
               // Read after the possible "AC" default, so that default takes part in the checks
               // below; a null Selected gives an empty string, which fails both the "PL" and the
               // "PN" test.
               string selectedDCDType = cbCDType.Selected != null ? cbCDType.Selected.Value : string.Empty;
               prLstGL.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, 
                  (cbInhDCDType.Checked == true || 
                  (selectedDCDType != "PL" && selectedDCDType != "PN")) 
                  ? BoModeVisualBehavior.mvb_False : BoModeVisualBehavior.mvb_True);
               prLstCT.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1,
                  (cbInhDCDType.Checked == true || 
                  (selectedDCDType != "PL" && selectedDCDType != "PN")) 
                  ? BoModeVisualBehavior.mvb_False : BoModeVisualBehavior.mvb_True);
               // Example: unchecked, type "PN" and pricing "GL" give enabled; the same with any
               // other pricing value, or with type "AC", give disabled; a checked box always gives
               // disabled.
               DCDPLIdCmb.Enabled = cbInhDCDType.Checked == false && (selectedDCDType == "PL" || (selectedDCDType == "PN")) && defaultPricingMethod == "GL";
               if (cbInhDCDType.Checked == false && String.IsNullOrEmpty(cbPLId.Value))
               {
                  // Same rule for the price list: an empty value becomes "PP", which
                  // SetCostingControls adds to the list at load.
                  cbPLId.Select("PP", BoSearchKey.psk_ByValue);
               }
            }
            finally
            {
               Memory.ReleaseComObject(cbPLId);
               Memory.ReleaseComObject(DCDPLIdCmb);
               Memory.ReleaseComObject(cbCDType);
               Memory.ReleaseComObject(DCDTypeCmb);
               Memory.ReleaseComObject(cbInhDCDType);
               Memory.ReleaseComObject(inhDCDType);
               Memory.ReleaseComObject(frmItems);
               Memory.ReleaseComObject(dbOITB);
               Memory.ReleaseComObject(dsdb);
               Memory.ReleaseComObject(ds);
               Memory.ReleaseComObject(frm);
            }
         }
      }

      /// <summary>
      /// Reacts only to ExpEval changes and DCDTypeCmb selections.
      /// </summary>
      public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
      {
         // The block runs only when ItemChanged is set for ExpEval.
         if (itemEvent.ItemUID == "ExpEval" && itemEvent.ItemChanged)
         {
            SAPbouiCOM.DataSources dataSources = itemEvent.CurrentForm.DataSources;
            SAPbouiCOM.DBDataSource _dbOITB = dataSources.DBDataSources.Item("OITB");
            // Taken from the OITB data source and compared below without regard to case, so "q"
            // also unlocks the template field.
            string currentEvalMethod = _dbOITB.GetValue("U_ExpTyp", 0).Trim();
            try
            {
               // Freeze sits inside try, so the finally unfreezes even if a later lookup fails.
               itemEvent.CurrentForm.Freeze(true);
               // Any method other than Q clears ExpETmp, makes it non-editable and disables it. A
               // failure to clear the value is ignored, so the lock is still applied.
               if (!currentEvalMethod.Equals("Q",
                  StringComparison.InvariantCultureIgnoreCase))
               {
                  SAPbouiCOM.EditText tmpEditText = ((SAPbouiCOM.EditText)itemEvent.CurrentForm.Items.Item("ExpETmp").Specific);
                  try
                  {
                     tmpEditText.Value = string.Empty;   //Expected calculation template edittext
                  }
                  catch { }
                  itemEvent.CurrentForm.Items.Item("ExpETmp").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                  itemEvent.CurrentForm.Items.Item("ExpETmp").Enabled = false;
               }
               else
               { //q case - quantities
                  // Enables first and then makes the field editable, the reverse of the order used
                  // in the locking branch.
                  itemEvent.CurrentForm.Items.Item("ExpETmp").Enabled = true;
                  itemEvent.CurrentForm.Items.Item("ExpETmp").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
               }
            }
            finally
            {
               // Releases only the data source wrappers taken before the try.
               itemEvent.CurrentForm.Freeze(false);
               Memory.ReleaseComObject(_dbOITB);
               Memory.ReleaseComObject(dataSources);
            }
         }

         // Sets the costing controls from OITB U_DfltCostType. For "PL" or "PN", both price list
         // checkboxes become editable and DCDPLIdCmb is enabled only when U_DfltPrMod is "GL". Any
         // other type forces the price list combo to "PP" and locks it together with both
         // checkboxes. DCDTypeCmb ends enabled in both cases.
         if (itemEvent.ItemUID == "DCDTypeCmb")
         {
            SAPbouiCOM.Form frm = itemEvent.CurrentForm;
            SAPbouiCOM.DataSources ds = frm.DataSources;
            SAPbouiCOM.DBDataSources dsdb = ds.DBDataSources;
            SAPbouiCOM.DBDataSource dbOITB = dsdb.Item("OITB");
            SAPbouiCOM.Items frmItems = frm.Items;
            SAPbouiCOM.Item DCDPLIdCmb = frmItems.Item("DCDPLIdCmb");
            SAPbouiCOM.Item DCDTypeCmb = frmItems.Item("DCDTypeCmb");
            SAPbouiCOM.ComboBox cbPLId = (SAPbouiCOM.ComboBox)DCDPLIdCmb.Specific;
            SAPbouiCOM.Item prLstGL = frmItems.Item("PrLstGL");
            SAPbouiCOM.Item prLstCT = frmItems.Item("PrLstCT");
            try
            {
               frm.Freeze(true);
               // Like U_DfltPrMod, this value is compared untrimmed.
               string defaultCostingType = dbOITB.GetValue("U_DfltCostType", 0).ToString();
               if (defaultCostingType == "PL" 
                  || defaultCostingType == "PN")
               {
                  prLstGL.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                  prLstCT.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);

                  string defaultPricingMethod = dbOITB.GetValue("U_DfltPrMod", 0).ToString();
                  DCDPLIdCmb.Enabled = defaultPricingMethod == "GL";
               }
               else
               {
                  // "PP" is one of the values SetCostingControls adds at load.
                  cbPLId.Select("PP", BoSearchKey.psk_ByValue);
                  DCDPLIdCmb.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                  prLstGL.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                  prLstCT.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
               }
               // Runs after either branch, so the type combo stays usable for another choice.
               DCDTypeCmb.Enabled = true;
            }
            finally
            {
               frm.Freeze(false);
               Memory.ReleaseComObject(cbPLId);
               Memory.ReleaseComObject(DCDPLIdCmb);
               Memory.ReleaseComObject(frmItems);
               Memory.ReleaseComObject(dbOITB);
               Memory.ReleaseComObject(dsdb);
               Memory.ReleaseComObject(ds);
               Memory.ReleaseComObject(frm);
            }
         }
      }

      /// <summary>
      /// Startup path for the form. When the U_InspDays user data source is missing, so that Item
      /// throws, the form updater changes the form and the pane is reset to 1. All batch, serial,
      /// status, queue and formula bindings then start with the SBO type, and batch creation by MOR
      /// status starts as false. Layout and costing setup run on every load. Any exception is
      /// registered and displayed, and the freeze is always lifted.
      /// </summary>
      public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
      {
         SAPbouiCOM.Form sapForm = itemEvent.CurrentForm;
         try
         {
            // Frozen before the probe, so the update, binding and layout all happen without
            // repainting.
            sapForm.Freeze(true);
            //for older PF versions in general / extension scenario
            try { sapForm.DataSources.UserDataSources.Item("U_InspDays"); }
            catch
            {
               // The updater is called with the same form type "63" that this handler filters on.
               new CylaLia.ProcessForce.Tools.FormUpdater.ItemGroupFormUpdater()
                  .UpdateForm(sapForm, "63");
               sapForm.PaneLevel = 1;

               // InitUDS runs before the Bind calls, and ItemGroupTools.InitUDS runs before its
               // BindUDS, keeping each initialization ahead of the bindings that follow it.
               API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.InitUDS(sapForm);
               API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.Bind(API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindingType.SBO, "OITB", sapForm);
               API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindSerial(API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindingType.SBO, "OITB", sapForm); // serial
               API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindBatch(API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindingType.SBO, "OITB", sapForm); //batch
               API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindBatchQueue(API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindingType.SBO, "OITB", sapForm);
               API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindBatchStatus(API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindingType.SBO, "OITB", sapForm);
               API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindBatchCreationByMORStatus(false, "OITB", sapForm);

               // The ItemGroupTools binding runs after the batch traceability helper and binds the
               // formula controls through BindUDS with an empty first argument.
               ItemGroupTools.InitUDS(sapForm);
               ItemGroupTools.BindUDS(string.Empty, sapForm);
            }
            // Runs for both updated and already-updated forms, so the layout and the price list
            // are rebuilt on every load.
            SetControls(sapForm);
            SetCostingControls(sapForm);
         }
         catch (Exception ex)
         {
            // Errors from the update, layout or costing setup are registered and shown here rather
            // than rethrown.
            ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
         }
         finally
         {
            sapForm.Freeze(false);
         }
      }

      /// <summary>
      /// Sets the three combos to show descriptions only and rebuilds the valid values of
      /// DCDPLIdCmb. The list holds an empty entry with the translated "not selected" text, then
      /// one entry per price list keyed by its Id, then "PP" and "EP". Clearing the list first
      /// means repeated loads do not duplicate entries.
      /// </summary>
      private void SetCostingControls(Form frm)
      {
         SAPbouiCOM.Items frmItems = frm.Items;
         SAPbouiCOM.Item DCDTypeCmb = frmItems.Item("DCDTypeCmb");
         SAPbouiCOM.ComboBox cb = (SAPbouiCOM.ComboBox)DCDTypeCmb.Specific;
         SAPbouiCOM.Item DCDPLIdCmb = frmItems.Item("DCDPLIdCmb");
         SAPbouiCOM.ComboBox cbPLId = (SAPbouiCOM.ComboBox)DCDPLIdCmb.Specific;
         SAPbouiCOM.ValidValues validValues = cbPLId.ValidValues;
         SAPbouiCOM.Item BCrtecom = frmItems.Item("BCrtecom");
         SAPbouiCOM.ComboBox cboBC = (SAPbouiCOM.ComboBox)BCrtecom.Specific;
         try
         {
            // With description-only display, each combo shows the text of a valid value rather
            // than its key.
            cb.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
            cbPLId.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
            cboBC.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
            // Removing index 0 until Count reaches 0 empties the list whatever its size; an empty
            // list skips the loop.
            while (validValues.Count != 0)
            {
               validValues.Remove(0, SAPbouiCOM.BoSearchKey.psk_Index);
            }
            // The string form of each price list Id becomes the stored combo value, so a stored
            // value is empty, a price list Id, "PP" or "EP".
            List<PriceList> priceListList = ItemCostingTools.GetPriceList();
            
            // The empty key comes first, so "no price list" is a selectable choice.
            validValues.Add("", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_PriceListNotSelected"));
            foreach (PriceList pl in priceListList)
            {
               validValues.Add(pl.Id.ToString(), pl.Name);
            }
            validValues.Add("PP", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_LastPurchasePrice"));
            validValues.Add("EP", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_LastEvaluatedPrice"));
         }
         finally
         {
            Memory.ReleaseComObject(cboBC);
            Memory.ReleaseComObject(BCrtecom);            
            Memory.ReleaseComObject(validValues);
            Memory.ReleaseComObject(cbPLId);
            Memory.ReleaseComObject(DCDPLIdCmb);
            Memory.ReleaseComObject(cb);
            Memory.ReleaseComObject(DCDTypeCmb);
            Memory.ReleaseComObject(frmItems);
         }
      }

      /// <summary>
      /// Stacks controls into rows. Row height comes from item "125", row 1 sits 5 pixels below the
      /// top of item "9", and each following row adds the height plus 1 pixel. Example: a top of 20
      /// and a height of 14 give rows at 25, 40 and 55, and row 31 at 25 + 30 × 15 = 475. Every
      /// listed item gets its row's top and the common height. The form is then widened to at least
      /// 1200 and left positions are applied.
      /// </summary>
      private void SetControls(SAPbouiCOM.Form form)
      {
         // A null form is ignored rather than raising.
         if (form == null) return;
         SAPbouiCOM.Items items = form.Items;
         SAPbouiCOM.Item tab1 = items.Item("9");
         SAPbouiCOM.Item tab2 = items.Item("3");
         // Item "125" serves only as the height template; its own position is not changed.
         int _elementHeight = items.Item("125").Height;
         int _elementTop1 = tab1.Top + 5;
         int _elementTop2 = _elementTop1 + _elementHeight + 1;
         int _elementTop3 = _elementTop2 + _elementHeight + 1;
         int _elementTop4 = _elementTop3 + _elementHeight + 1;
         int _elementTop5 = _elementTop4 + _elementHeight + 1;
         int _elementTop6 = _elementTop5 + _elementHeight + 1;
         int _elementTop7 = _elementTop6 + _elementHeight + 1;
         int _elementTop8 = _elementTop7 + _elementHeight + 1;
         int _elementTop9 = _elementTop8 + _elementHeight + 1;
         int _elementTop10 = _elementTop9 + _elementHeight + 1;
         int _elementTop11 = _elementTop10 + _elementHeight + 1;
         int _elementTop12 = _elementTop11 + _elementHeight + 1;
         int _elementTop13 = _elementTop12 + _elementHeight + 1;
         int _elementTop14 = _elementTop13 + _elementHeight + 1;
         int _elementTop15 = _elementTop14 + _elementHeight + 1;
         int _elementTop16 = _elementTop15 + _elementHeight + 1;
         int _elementTop17 = _elementTop16 + _elementHeight + 1;
         int _elementTop18 = _elementTop17 + _elementHeight + 1;
         int _elementTop19 = _elementTop18 + _elementHeight + 1;
         int _elementTop20 = _elementTop19 + _elementHeight + 1;
         int _elementTop21 = _elementTop20 + _elementHeight + 1;
         int _elementTop22 = _elementTop21 + _elementHeight + 1;
         int _elementTop23 = _elementTop22 + _elementHeight + 1;
         int _elementTop24 = _elementTop23 + _elementHeight + 1;
         int _elementTop25 = _elementTop24 + _elementHeight + 1;
         int _elementTop26 = _elementTop25 + _elementHeight + 1;
         int _elementTop27 = _elementTop26 + _elementHeight + 1;
         int _elementTop28 = _elementTop27 + _elementHeight + 1;
         int _elementTop29 = _elementTop28 + _elementHeight + 1;
         int _elementTop30 = _elementTop29 + _elementHeight + 1;
         int _elementTop31 = _elementTop30 + _elementHeight + 1;

         // These three repeat the first three row tops, so name32 to name34 put inhFrmCbx,
         // btchCrCbx and BCrtecom on the same rows they already get from name1 to name3.
         int _elementTopp1 = tab1.Top + 5;
         int _elementTopp2 = _elementTopp1 + _elementHeight + 1;
         int _elementTopp3 = _elementTopp2 + _elementHeight + 1;

         // Each list is one row, numbered like the _elementTop variable used for it below; items
         // that share a row are separated by their entries in leftPositions.
         List<String> name1 = new List<string> { "HBatCbx", "inhFrmCbx"};
         List<String> name2 = new List<string> { "btmTmpSt", "btmTmpLnk", "btmTmpEt", "btchCrCbx"};
         List<String> name3 = new List<string> { "HSerCbx", "BCrtecom"};
         List<String> name4 = new List<string> { "serTmpSt", "serTmpLnk", "serTmpEt" };
         List<String> name5 = new List<string> { "HierCbx" };
         List<String> name6 = new List<string> { "ExpDateCbx", "wpexLbl", "ExELnk", "wpexEdt" };
         List<String> name7 = new List<string> { "ConDateCbx", "wpcoLbl", "wpcoEdt" };
         List<String> name8 = new List<string> { "ShelfLbl", "ShelfEdt", "InhDCDType" };
         List<String> name9 = new List<string> { "InsLbl", "InsEdt", "DCDTypeLbl", "DCDTypeCmb" };
         List<String> name10 = new List<string> { "ExEvalLbl", "ExpEval", "PrLstGL", "DCDPLIdCmb" };
         List<String> name11 = new List<string> { "ExETLbl", "ExpETmp", "PrLstCT" };
         List<String> name12 = new List<string> { "FInsLbl", "FInsEdt" };
         List<String> name13 = new List<string> { "VInsLbl", "VInsEdt" };
         List<String> name14 = new List<string> { "1000001", "1000002" };
         List<String> name15 = new List<string> { "VpInsLbl", "VpInsEdt" };
         List<String> name16 = new List<string> { "HierQCbx" };
         List<String> name17 = new List<string> { "btmquSt", "btchQu" };
         List<String> name18 = new List<string> { "HierSCbx" };
         List<String> name19 = new List<string> { "GRBSLBl", "GRBSCbx"};
         List<String> name20 = new List<string> { "GRQALBl", "GRQACbx"};
         List<String> name21 = new List<string> { "PFBSLBl", "PFBSCbx"};
         List<String> name22 = new List<string> { "PFQALBl", "PFQACbx" };
         List<String> name23 = new List<string> { "HFormCbx" };
         List<String> name24 = new List<string> { "FItemsLbl", "FItemsEdt" };
         List<String> name25 = new List<string> { "FCoProdLbl", "FCoProdEdt" };
         List<String> name26 = new List<string> { "FScrapLbl", "FScrapEdt" };
         List<String> name27 = new List<string> { "FPhanLbl", "FPhanEdt" };
         List<String> name28 = new List<string> { "FYdLbl", "FYdEdt" };
         List<String> name29 = new List<string> { "FCoPrYdLbl", "FCoPrYdEdt" };
         List<String> name30 = new List<string> { "FByPrYdLbl", "FByPrYdEdt" };
         List<String> name31 = new List<string> { "FScYdLbl", "FScYdEdt" };
         List<String> name32 = new List<string> { "inhFrmCbx"};
         List<String> name33 = new List<string> { "btchCrCbx"};
         List<String> name34 = new List<string> { "BCrtecom" };

         // Rows are set in order from 1 to 31, followed by the three repeat rows.
         try
         {
            foreach (var name in name1)
            {
               items.Item(name).Top = _elementTop1;
               items.Item(name).Height = _elementHeight;
               // Items whose ID ends in "Lnk" are moved up 1 pixel; among the listed IDs, only
               // ExELnk, btmTmpLnk and serTmpLnk (rows 6, 2 and 4) match, though every loop
               // repeats the check.
               if (name.EndsWith("Lnk")) { items.Item(name).Top -= 1; }
            }

            foreach (var name in name2)
            {
               items.Item(name).Top = _elementTop2;
               items.Item(name).Height = _elementHeight;
               if (name.EndsWith("Lnk")) { items.Item(name).Top -= 1; }
            }

            foreach (var name in name3)
            {
               items.Item(name).Top = _elementTop3;
               items.Item(name).Height = _elementHeight;
               if (name.EndsWith("Lnk")) { items.Item(name).Top -= 1; }
            }

            foreach (var name in name4)
            {
               items.Item(name).Top = _elementTop4;
               items.Item(name).Height = _elementHeight;
               if (name.EndsWith("Lnk")) { items.Item(name).Top -= 1; }
            }

            foreach (var name in name5)
            {
               items.Item(name).Top = _elementTop5;
               items.Item(name).Height = _elementHeight;
               if (name.EndsWith("Lnk")) { items.Item(name).Top -= 1; }
            }

            foreach (var name in name6)
            {
               items.Item(name).Top = _elementTop6;
               items.Item(name).Height = _elementHeight;
               if (name.EndsWith("Lnk")) { items.Item(name).Top -= 1; }
            }

            foreach (var name in name7)
            {
               items.Item(name).Top = _elementTop7;
               items.Item(name).Height = _elementHeight;
               if (name.EndsWith("Lnk")) { items.Item(name).Top -= 1; }
            }

            foreach (var name in name8)
            {
               items.Item(name).Top = _elementTop8;
               items.Item(name).Height = _elementHeight;
               if (name.EndsWith("Lnk")) { items.Item(name).Top -= 1; }
            }

            foreach (var name in name9)
            {
               items.Item(name).Top = _elementTop9;
               items.Item(name).Height = _elementHeight;
               if (name.EndsWith("Lnk")) { items.Item(name).Top -= 1; }
            }

            foreach (var name in name10)
            {
               items.Item(name).Top = _elementTop10;
               items.Item(name).Height = _elementHeight;
               if (name.EndsWith("Lnk")) { items.Item(name).Top -= 1; }
            }

            foreach (var name in name11)
            {
               items.Item(name).Top = _elementTop11;
               items.Item(name).Height = _elementHeight;
               if (name.EndsWith("Lnk")) { items.Item(name).Top -= 1; }
            }

            foreach (var name in name12)
            {
               items.Item(name).Top = _elementTop12;
               items.Item(name).Height = _elementHeight;
               if (name.EndsWith("Lnk")) { items.Item(name).Top -= 1; }
            }

            foreach (var name in name13)
            {
               items.Item(name).Top = _elementTop13;
               items.Item(name).Height = _elementHeight;
               if (name.EndsWith("Lnk")) { items.Item(name).Top -= 1; }
            }

            foreach (var name in name14)
            {
               items.Item(name).Top = _elementTop14;
               items.Item(name).Height = _elementHeight;
               if (name.EndsWith("Lnk")) { items.Item(name).Top -= 1; }
            }

            foreach (var name in name15)
            {
               items.Item(name).Top = _elementTop15;
               items.Item(name).Height = _elementHeight;
               if (name.EndsWith("Lnk")) { items.Item(name).Top -= 1; }
            }

            foreach (var name in name16)
            {
               items.Item(name).Top = _elementTop16;
               items.Item(name).Height = _elementHeight;
               if (name.EndsWith("Lnk")) { items.Item(name).Top -= 1; }
            }

            foreach (var name in name17)
            {
               items.Item(name).Top = _elementTop17;
               items.Item(name).Height = _elementHeight;
               if (name.EndsWith("Lnk")) { items.Item(name).Top -= 1; }
            }

            foreach (var name in name18)
            {
               items.Item(name).Top = _elementTop18;
               items.Item(name).Height = _elementHeight;
               if (name.EndsWith("Lnk")) { items.Item(name).Top -= 1; }
            }

            foreach (var name in name19)
            {
               items.Item(name).Top = _elementTop19;
               items.Item(name).Height = _elementHeight;
               if (name.EndsWith("Lnk")) { items.Item(name).Top -= 1; }
            }

            foreach (var name in name20)
            {
               items.Item(name).Top = _elementTop20;
               items.Item(name).Height = _elementHeight;
               if (name.EndsWith("Lnk")) { items.Item(name).Top -= 1; }
            }

            foreach (var name in name21)
            {
               items.Item(name).Top = _elementTop21;
               items.Item(name).Height = _elementHeight;
               if (name.EndsWith("Lnk")) { items.Item(name).Top -= 1; }
            }

            foreach (var name in name22)
            {
               items.Item(name).Top = _elementTop22;
               items.Item(name).Height = _elementHeight;
               if (name.EndsWith("Lnk")) { items.Item(name).Top -= 1; }
            }

            foreach (var name in name23)
            {
               items.Item(name).Top = _elementTop23;
               items.Item(name).Height = _elementHeight;
               if (name.EndsWith("Lnk")) { items.Item(name).Top -= 1; }
            }

            foreach (var name in name24)
            {
               items.Item(name).Top = _elementTop24;
               items.Item(name).Height = _elementHeight;
               if (name.EndsWith("Lnk")) { items.Item(name).Top -= 1; }
            }

            foreach (var name in name25)
            {
               items.Item(name).Top = _elementTop25;
               items.Item(name).Height = _elementHeight;
               if (name.EndsWith("Lnk")) { items.Item(name).Top -= 1; }
            }

            foreach (var name in name26)
            {
               items.Item(name).Top = _elementTop26;
               items.Item(name).Height = _elementHeight;
               if (name.EndsWith("Lnk")) { items.Item(name).Top -= 1; }
            }

            foreach (var name in name27)
            {
               items.Item(name).Top = _elementTop27;
               items.Item(name).Height = _elementHeight;
               if (name.EndsWith("Lnk")) { items.Item(name).Top -= 1; }
            }

            foreach (var name in name28)
            {
               items.Item(name).Top = _elementTop28;
               items.Item(name).Height = _elementHeight;
               if (name.EndsWith("Lnk")) { items.Item(name).Top -= 1; }
            }

            foreach (var name in name29)
            {
               items.Item(name).Top = _elementTop29;
               items.Item(name).Height = _elementHeight;
               if (name.EndsWith("Lnk")) { items.Item(name).Top -= 1; }
            }

            foreach (var name in name30)
            {
               items.Item(name).Top = _elementTop30;
               items.Item(name).Height = _elementHeight;
               if (name.EndsWith("Lnk")) { items.Item(name).Top -= 1; }
            }

            foreach (var name in name31)
            {
               items.Item(name).Top = _elementTop31;
               items.Item(name).Height = _elementHeight;
               if (name.EndsWith("Lnk")) { items.Item(name).Top -= 1; }
            }

            foreach (var name in name32)
            {
               items.Item(name).Top = _elementTopp1;
               items.Item(name).Height = _elementHeight;
               if (name.EndsWith("Lnk")) { items.Item(name).Top -= 1; }
            }

            foreach (var name in name33)
            {
               items.Item(name).Top = _elementTopp2;
               items.Item(name).Height = _elementHeight;
               if (name.EndsWith("Lnk")) { items.Item(name).Top -= 1; }
            }

            foreach (var name in name34)
            {
               items.Item(name).Top = _elementTopp3;
               items.Item(name).Height = _elementHeight;
               if (name.EndsWith("Lnk")) { items.Item(name).Top -= 1; }
            }

            // Only enlarges the form; a form that is already wider keeps its width.
            if (form.Width < 1200) form.Width = 1200;
            // Left edges are set after the width, so the 900 column lies within the minimum width
            // of 1200.
            SetControlsLeftPosition(items);
         }
         catch (Exception e)
         {
            // Rethrows with the same message and keeps the original as the inner exception.
            throw new Exception(e.Message, e);
         }
         finally
         {
            Memory.ReleaseComObject(items);
         }

      }

      /// <summary>
      /// Fixed left edge for each item ID. Labels and checkboxes start at 15 or 25, and value
      /// fields at 300, with the link arrows at 270 just before their edit texts. A third column
      /// sits at 650 and the costing combos at 900. Items.Item is called for every key in this
      /// table.
      /// </summary>
      private static Dictionary<string, int> leftPositions = new Dictionary<string, int>()
      {
         { "ExpDateCbx",25},
         { "ConDateCbx",25},
         { "PFBSLBl",25},
         { "GRBSLBl",25},
         { "PFQALBl",25},
         { "GRQALBl",25},         
         { "btmTmpSt",25},
         { "serTmpSt",25},
         { "FItemsLbl",25},
         { "FCoProdLbl",25},
         { "FScrapLbl",25},
         { "FPhanLbl",25},
         { "FYdLbl",25},
         { "FCoPrYdLbl",25},
         { "FByPrYdLbl",25},
         { "FScYdLbl",25},         
         { "ShelfLbl",15},
         { "InsLbl",15},
         { "ExETLbl",15},
         { "ExEvalLbl",15},
         { "FInsLbl",15},
         { "VInsLbl",15},
         { "1000001",15},
         { "VpInsLbl",15},
         { "btmquSt",15},
         { "btmTmpEt",300},
         { "btmTmpLnk",270},
         { "serTmpEt",300},
         { "serTmpLnk",270},
         { "ShelfEdt",300 },
         { "InsEdt",300 },
         { "ExpEval",300},
         { "ExpETmp",300},
         { "FInsEdt",300},
         { "VInsEdt",300},
         { "1000002",300},
         { "VpInsEdt",300},
         { "btchQu",300},
         {"GRBSCbx" , 650},
         {"GRQACbx" , 650},
         { "PFBSCbx", 650},
         { "PFQACbx", 650},
         { "wpexLbl", 300 },
         { "wpcoLbl", 300 },
         { "DCDTypeLbl", 650 },
         { "wpexEdt", 650 },
         { "wpcoEdt", 650 },
         { "inhFrmCbx", 650 },
         { "btchCrCbx", 650 },
         { "BCrtecom", 650 },
         { "InhDCDType", 650 },
         { "PrLstGL", 650},
         { "PrLstCT", 650},
         {"DCDTypeCmb", 900},
         {"DCDPLIdCmb" , 900 }
      };

      /// <summary>
      /// The eight formula edit texts, placed at left 300 and stretched with the form width.
      /// </summary>
      private static List<string> formulaControls = new List<string>()
      {
         "FItemsEdt", "FCoProdEdt", "FScrapEdt", "FPhanEdt",
         "FYdEdt", "FCoPrYdEdt", "FByPrYdEdt", "FScYdEdt"
      };

      /// <summary>
      /// Applies leftPositions and then places each formula control at 300. Each item wrapper is
      /// released even if setting Left throws, but the exception still propagates.
      /// </summary>
      private static void SetControlsLeftPosition(SAPbouiCOM.Items items)
      {
         foreach (KeyValuePair<string, int> item in leftPositions)
         {
            SAPbouiCOM.Item sapItem = items.Item(item.Key);
            try { sapItem.Left = item.Value; }
            finally { Memory.ReleaseComObject(sapItem); }
         }

         foreach (string itemID in formulaControls)
         {
            SAPbouiCOM.Item sapItem = items.Item(itemID);
            try { sapItem.Left = 300; }
            finally { Memory.ReleaseComObject(sapItem); }
         }
      }

      /// <summary>
      /// Sets the width of the formula edit texts from the form width.
      /// </summary>
      private void SetFormulasEditTextsWidth(SAPbouiCOM.Form form)
      {
         // The width is the form width minus 350 and never falls below 100. Example: a 1200-wide
         // form gives 850; a 400-wide form gives 50, which is raised to 100.
         int width = form.Width - 350;
         if (width < 100) width = 100;
         SAPbouiCOM.Items items = form.Items;
         try
         {
            foreach (string itemID in formulaControls)
            {
               SAPbouiCOM.Item sapItem = items.Item(itemID);
               try { sapItem.Width = width; }
               finally { Memory.ReleaseComObject(sapItem); }
            }
         }
         catch (Exception) { }
         finally
         {
            Memory.ReleaseComObject(items);
         }
      }

      /// <summary>
      /// Reapplies the left positions and formula widths on every resize; unlike SetControls, it
      /// does not enforce the minimum width of 1200 or reset the row tops.
      /// </summary>
      public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
      {
         // Both steps work on the current form, and the width step uses form.Width as it stands
         // after the resize.
         SetControlsLeftPosition(itemEvent.CurrentForm.Items);
         SetFormulasEditTextsWidth(itemEvent.CurrentForm);
      }

      /// <summary>
      /// Writes the Code of the chosen row into the edit text that belongs to each list: CFL_BTM
      /// fills btmTmpEt, CFL_STM fills serTmpEt and CFL_EvalTemplate fills ExpETmp. Other lists are
      /// ignored.
      /// </summary>
      public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
      {
         SAPbouiCOM.ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
         // A null SelectedObjects ends the handler without changing any field.
         if (oCFLEvento.SelectedObjects == null) return;
         switch (oCFLEvento.ChooseFromListUID)
         {
            case "CFL_BTM":
               SAPbouiCOM.Form sapForm = itemEvent.CurrentForm;
               // Only row 0 of the selection is used, even if several rows are selected.
               string bq = oCFLEvento.SelectedObjects.GetValue("Code", 0);
               SAPbouiCOM.EditText tempIdItemGroup = ((SAPbouiCOM.EditText)sapForm.Items.Item("btmTmpEt").Specific);
               // A failed write is ignored, so the field keeps its previous value.
               try { tempIdItemGroup.Value = bq; }
               catch { }
               break;
            case "CFL_STM":
               sapForm = itemEvent.CurrentForm;
               bq = oCFLEvento.SelectedObjects.GetValue("Code", 0);
               tempIdItemGroup = ((SAPbouiCOM.EditText)sapForm.Items.Item("serTmpEt").Specific);
               try { tempIdItemGroup.Value = bq; }
               catch { }
               break;
            case "CFL_EvalTemplate":
               string evalTemplateCode = oCFLEvento.SelectedObjects.GetValue("Code", 0);
               SAPbouiCOM.EditText EvalTmplAccount = ((SAPbouiCOM.EditText)itemEvent.CurrentForm.Items.Item("ExpETmp").Specific);
               try { EvalTmplAccount.Value = evalTemplateCode; }
               catch { }
               break;
         }
      }
      #endregion

      /// <summary>
      /// Shows pane 3 when DORBEFEN_Tab is pressed; an error while switching is shown in the status
      /// bar instead of propagating.
      /// </summary>
      private void SwitchPanel(ref PItemEvent itemEvent)
      {
         try
         {
            if (itemEvent.ItemUID == "DORBEFEN_Tab")
            {
               itemEvent.CurrentForm.PaneLevel = 3;
               return;
            }
         }
         catch (Exception ex)
         { application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error); }
      }

      /// <summary>
      /// Limits this handler to forms whose FormTypeEx is "63".
      /// </summary>
      public override bool HandleEvent(ref PItemEvent itemEvent)
      {
         return itemEvent.FormTypeEx == "63";
      }
   }
}
