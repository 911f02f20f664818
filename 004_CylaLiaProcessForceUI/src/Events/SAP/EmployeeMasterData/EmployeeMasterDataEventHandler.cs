/*
 * Adds extra employee fields to the SAP Business One form of type 60100 and fills two of them from
 * choose-from-list pickers. Before the form loads, it creates a resource picker and adds labels,
 * edits and check boxes bound to OHEM user fields, all shown only on pane 3. Each new control is
 * placed relative to items the form already has or to ones added just before, so the three layout
 * helpers must run in the fixed order used here. When a picker closes, the selected code is copied
 * into its edit and a form in OK mode is moved to Update mode.
 */
using System;
using CylaLia.ProcessForce.UI.Menus;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.SAP.Common;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.SAP.EmployeeMasterData
{
    /// <summary>
    /// Handler for events of form type 60100; HandleEvent below also rejects events from any other
    /// form type.
    /// </summary>
    [EnableEvent("60100")]
    class EmployeeMasterDataEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs before the form is shown. The resource picker is registered first because
        /// LoadLabourCode attaches its edit to "LabCodCFL" by unique ID and expects it to exist.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListCollection cidlc = itemEvent.CurrentForm.ChooseFromLists;
            // The creation params object describes a new choose-from-list. Adding it to the form's
            // collection creates the list, which can then be fetched by its UniqueID.
            ChooseFromListCreationParams cidcplists = CylaLia.Core.Connection.ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_ChooseFromListCreationParams) as ChooseFromListCreationParams;
            cidcplists.ObjectType = "DORBEFEN_Resource";
            cidcplists.UniqueID = "LabCodCFL";
            cidcplists.MultiSelection = false;
            cidlc.Add(cidcplists);

            // Restricts the resource picker to rows whose U_RscType equals "L". There is one value
            // and cr_NONE, so no other condition is chained.
            cidlc.Item("LabCodCFL").SetConditions(ChooseFromListConditionTools.AddConditions(new string[] { "L" }, "U_RscType", BoConditionOperation.co_EQUAL, BoConditionRelationship.cr_NONE));

            // Order matters: LoadPDCSettingsItems reads the Top of "loginEdit", and LoadLabourCode
            // places its controls under "pdcBARLbl" and "pdcBAREdt". All three of these items are
            // created by LoadPasswordcontrols.
            LoadPasswordcontrols(itemEvent);
            LoadPDCSettingsItems(itemEvent);
            LoadLabourCode(itemEvent);
        }

        /// <summary>
        /// Adds the PDC settings edit with its label and picker, plus a column of Y/N check boxes.
        /// Each control's position and size are copied from items already on the form.
        /// </summary>
        private void LoadPDCSettingsItems(PItemEvent itemEvent)
        {
            Items Items = itemEvent.CurrentForm.Items;

            var fsrEdt = Items.Item("22");


            // The settings edit shares this item's Top, so it sits on the same row as the existing
            // combo.
            var fsrCombo = Items.Item("140002018");
            var fsrStatic = Items.Item("93");

            var fsrEdit = Items.Item("84");

            var fsrLeft = Items.Item("234000250").Left;
            var fsrLabelLeft = Items.Item("81").Left;
            // Requires LoadPasswordcontrols to have run; "loginEdit" is added there, not by the
            // system form.
            var fsrTop = Items.Item("loginEdit").Top;

            var fsrEdt2 = Items.Add("pdcSetEdt", BoFormItemTypes.it_EDIT);
            fsrEdt2.Top = fsrCombo.Top;
            fsrEdt2.Left = fsrLeft;
            fsrEdt2.Width = fsrEdit.Width;
            fsrEdt2.Height = fsrEdit.Height;
            // FromPane and ToPane both 3 make the control visible only while the form shows pane
            // 3.
            fsrEdt2.FromPane = 3;
            fsrEdt2.ToPane = 3;
            // With AffectsFormMode set, typing in the control moves the form out of OK mode so the
            // new value can be saved.
            fsrEdt2.AffectsFormMode = true;
            ((EditText)fsrEdt2.Specific).DataBind.SetBound(true, "OHEM", "U_PDC_SETTINGS");

            var fsrStatic2 = Items.Add("pdcSetLbl", BoFormItemTypes.it_STATIC);
            fsrStatic2.Top = fsrEdt2.Top;
            fsrStatic2.Left = fsrLabelLeft;
            fsrStatic2.Width = fsrStatic.Width;
            fsrStatic2.Height = fsrStatic.Height;
            // LinkTo ties the label to the edit, so the label follows the edit's visibility and
            // clicking the label focuses the edit.
            fsrStatic2.LinkTo = "pdcSetEdt";
            fsrStatic2.FromPane = 3;
            fsrStatic2.ToPane = 3;
            ((StaticText)fsrStatic2.Specific).Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("EmplPDCSettings");

            var frscstatictxt2 = Items.Item("pdcSetLbl");
            var frscedittxt2 = Items.Item("pdcSetEdt");

            // Each check box stores "Y" when ticked and "N" when cleared in its bound OHEM field.
            // The first one starts on the login row, at the left edge of item "234000250".
            var fsrCheckBoxOthRes1 = Items.Add("MoOResCbx", BoFormItemTypes.it_CHECK_BOX);
            fsrCheckBoxOthRes1.Left = fsrLeft;
            fsrCheckBoxOthRes1.Top = fsrTop;
            fsrCheckBoxOthRes1.Width = fsrStatic2.Width;
            fsrCheckBoxOthRes1.Height = fsrStatic2.Height;
            fsrCheckBoxOthRes1.FromPane = 3;
            fsrCheckBoxOthRes1.ToPane = 3;
            fsrCheckBoxOthRes1.AffectsFormMode = true;
            ((CheckBox)fsrCheckBoxOthRes1.Specific).DataBind.SetBound(true, "OHEM", "U_PDC_MoOthRes");
            ((CheckBox)fsrCheckBoxOthRes1.Specific).Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("PDC_MoOthRes");
            ((CheckBox)fsrCheckBoxOthRes1.Specific).ValOn = "Y";
            ((CheckBox)fsrCheckBoxOthRes1.Specific).ValOff = "N";

            var fsrCheckBoxTech = Items.Add("DownTmTech", BoFormItemTypes.it_CHECK_BOX);
            fsrCheckBoxTech.Left = fsrLeft;
            // Check boxes stack downward with a 1-pixel gap. For example, if loginEdit.Top is 115
            // and the first box is 14 high, this box starts at 130 and the next at 145.
            fsrCheckBoxTech.Top = fsrCheckBoxOthRes1.Top + fsrCheckBoxOthRes1.Height + 1;
            // Twice the label width, unlike the first box. The two boxes after the next one copy
            // this width.
            fsrCheckBoxTech.Width = fsrStatic2.Width * 2;
            fsrCheckBoxTech.Height = fsrStatic2.Height;
            fsrCheckBoxTech.FromPane = 3;
            fsrCheckBoxTech.ToPane = 3;
            fsrCheckBoxTech.AffectsFormMode = true;
            ((CheckBox)fsrCheckBoxTech.Specific).DataBind.SetBound(true, "OHEM", "U_PDC_IsDownTimeTech");
            ((CheckBox)fsrCheckBoxTech.Specific).Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("PDC_IsDownTimeTech");
            ((CheckBox)fsrCheckBoxTech.Specific).ValOn = "Y";
            ((CheckBox)fsrCheckBoxTech.Specific).ValOff = "N";

            var fsrCheckBoxSupv = Items.Add("DownTmSupv", BoFormItemTypes.it_CHECK_BOX);
            fsrCheckBoxSupv.Left = fsrLeft;
            fsrCheckBoxSupv.Top = fsrCheckBoxTech.Top + fsrCheckBoxTech.Height + 1;
            fsrCheckBoxSupv.Width = fsrStatic2.Width * 2;
            fsrCheckBoxSupv.Height = fsrStatic2.Height;
            fsrCheckBoxSupv.FromPane = 3;
            fsrCheckBoxSupv.ToPane = 3;
            fsrCheckBoxSupv.AffectsFormMode = true;
            ((CheckBox)fsrCheckBoxSupv.Specific).DataBind.SetBound(true, "OHEM", "U_PDC_IsDownTimeSuperv");
            ((CheckBox)fsrCheckBoxSupv.Specific).Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("PDC_IsDownTimeSuperv");
            ((CheckBox)fsrCheckBoxSupv.Specific).ValOn = "Y";
            ((CheckBox)fsrCheckBoxSupv.Specific).ValOff = "N";

            var fsrCheckBoxMntnc = Items.Add("Mngmnt", BoFormItemTypes.it_CHECK_BOX);
            fsrCheckBoxMntnc.Left = fsrLeft;
            fsrCheckBoxMntnc.Top = fsrCheckBoxSupv.Top + fsrCheckBoxSupv.Height + 1;
            fsrCheckBoxMntnc.Width = fsrCheckBoxSupv.Width;
            fsrCheckBoxMntnc.Height = fsrCheckBoxSupv.Height;
            fsrCheckBoxMntnc.FromPane = 3;
            fsrCheckBoxMntnc.ToPane = 3;
            fsrCheckBoxMntnc.AffectsFormMode = true;
            ((CheckBox)fsrCheckBoxMntnc.Specific).DataBind.SetBound(true, "OHEM", "U_PDC_RMNGMT");
            ((CheckBox)fsrCheckBoxMntnc.Specific).Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("U_PDC_RMNGMT");
            ((CheckBox)fsrCheckBoxMntnc.Specific).ValOn = "Y";
            ((CheckBox)fsrCheckBoxMntnc.Specific).ValOff = "N";

            var fsrCheckBoxFrmSet = Items.Add("FrmSet", BoFormItemTypes.it_CHECK_BOX);
            fsrCheckBoxFrmSet.Left = fsrLeft;
            fsrCheckBoxFrmSet.Top = fsrCheckBoxMntnc.Top + fsrCheckBoxMntnc.Height + 1;
            fsrCheckBoxFrmSet.Width = fsrCheckBoxSupv.Width;
            fsrCheckBoxFrmSet.Height = fsrCheckBoxSupv.Height;
            fsrCheckBoxFrmSet.FromPane = 3;
            fsrCheckBoxFrmSet.ToPane = 3;
            fsrCheckBoxFrmSet.AffectsFormMode = true;
            ((CheckBox)fsrCheckBoxFrmSet.Specific).DataBind.SetBound(true, "OHEM", "U_PDC_FrmSett");
            ((CheckBox)fsrCheckBoxFrmSet.Specific).Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("U_PDC_FrmSett");
            ((CheckBox)fsrCheckBoxFrmSet.Specific).ValOn = "Y";
            ((CheckBox)fsrCheckBoxFrmSet.Specific).ValOff = "N";

            // A second picker, over the PDC settings object. Its unique ID "PDCSetCFL" is matched
            // in OnChooseFromListAfter.
            ChooseFromListCollection cidlc = itemEvent.CurrentForm.ChooseFromLists;
            ChooseFromListCreationParams cidcplists = CylaLia.Core.Connection.ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_ChooseFromListCreationParams) as ChooseFromListCreationParams;
            cidcplists.ObjectType = "DORBEFEN_PDCSettings";
            cidcplists.UniqueID = "PDCSetCFL";
            cidcplists.MultiSelection = false;
            cidlc.Add(cidcplists);

            ((EditText)fsrEdt2.Specific).ChooseFromListUID = "PDCSetCFL";
            ((EditText)fsrEdt2.Specific).ChooseFromListAlias = "Code";
        }

        /// <summary>
        /// Adds the labour code edit and label one row below the barcode pair. Both "pdcBARLbl" and
        /// "pdcBAREdt" must already exist, as must the "LabCodCFL" picker from OnFormLoadBefore.
        /// </summary>
        private void LoadLabourCode(PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;
            Items oItems = oForm.Items;

            Item oItemT = null;
            EditText oEditT = null;
            Item oItemL = null;
            Item htypLabel = oItems.Item("pdcBARLbl");
            Item imgbar = oItems.Item("90");
            Item fsEdit = oItems.Item("pdcBAREdt");

            oItemT = oForm.Items.Add("LabCodTxbB", BoFormItemTypes.it_EDIT);

            oItemT.Left = fsEdit.Left;
            // One pixel below the barcode edit, with the same left edge and size.
            oItemT.Top = fsEdit.Top + fsEdit.Height + 1;
            oItemT.Width = fsEdit.Width;
            oItemT.Height = fsEdit.Height;
            oItemT.Enabled = true;
            oItemT.Visible = true;
            oItemT.FromPane = 3;
            oItemT.ToPane = 3;
            oEditT = (EditText)oItemT.Specific;
            oEditT.DataBind.SetBound(true, "OHEM", "U_LabourCode");

            oItemL = oForm.Items.Add("LabCodLbl", BoFormItemTypes.it_STATIC);

            oItemL.Left = imgbar.Left;
            // Vertical position comes from the barcode label, while left edge and size come from
            // item "90".
            oItemL.Top = htypLabel.Top + htypLabel.Height + 1;
            oItemL.Width = imgbar.Width;
            oItemL.Height = imgbar.Height;
            oItemL.Enabled = true;
            oItemL.Visible = true;
            oItemL.FromPane = 3;
            oItemL.ToPane = 3;
            oItemL.LinkTo = "LabCodTxbB";
            ((StaticText)(oItemL.Specific)).Caption = "Labour Code";

            // Attaches the resource picker filtered to type "L". The chosen U_RscCode is written
            // back in OnChooseFromListAfter.
            oEditT.ChooseFromListUID = "LabCodCFL";
            oEditT.ChooseFromListAlias = "U_RscCode";
        }

        /// <summary>
        /// Builds the login, password, RFID and barcode rows as label/edit pairs. Labels sit at the
        /// left of item "90" and edits at the left of item "81", and each row is one pixel below
        /// the previous one.
        /// </summary>
        private void LoadPasswordcontrols(PItemEvent itemEvent)
        {
            Items Items = itemEvent.CurrentForm.Items;
            // The stack starts under this item. For example, with Top 100 and Height 14
            // throughout, the rows land at 115, 130, 145 and 160, and LabCodLbl later at 175.
            var imgbar = Items.Item("140002018");
            var htypLabel = Items.Item("18");
            var loc = Items.Item("19");
            var barLbl = Items.Item("21");
            var imgbarEdt = Items.Item("54");
            var locEdt = Items.Item("52");
            var imgbarLeft = Items.Item("90").Left;
            var barEdtLeft = Items.Item("81").Left;

            var loclbl = Items.Add("LoginLabel", BoFormItemTypes.it_STATIC);
            var piclbl = Items.Add("PassLabel", BoFormItemTypes.it_STATIC);

            var barcodelabl = Items.Item("134");

            loclbl.Top = imgbar.Top + imgbar.Height + 1;
            loclbl.Left = imgbarLeft;
            loclbl.Width = imgbar.Width;
            loclbl.Height = imgbar.Height;
            loclbl.FromPane = 3;
            loclbl.ToPane = 3;

            piclbl.Top = loclbl.Top + loclbl.Height + 1;
            piclbl.Left = imgbarLeft;
            // The password label is 5 wider than the login label. The RFID and barcode labels
            // inherit that width.
            piclbl.Width = loclbl.Width + 5;
            piclbl.Height = loclbl.Height;
            piclbl.FromPane = 3;
            piclbl.ToPane = 3;

            ((StaticText)loclbl.Specific).Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("EmplPDCLogin");
            ((StaticText)piclbl.Specific).Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("EmplPDCPass");

            var locedt = Items.Add("loginEdit", BoFormItemTypes.it_EDIT);
            // Each edit is linked to its label with LinkTo.
            loclbl.LinkTo="loginEdit";
            locedt.Left = barEdtLeft; 
            locedt.Top = loclbl.Top;
            locedt.Width = imgbarEdt.Width;
            locedt.Height = imgbarEdt.Height;
            locedt.FromPane = 3;
            locedt.ToPane = 3;

            var picedt = Items.Add("passEdit", BoFormItemTypes.it_EDIT);

            picedt.Left = barEdtLeft;
            picedt.Top = piclbl.Top;
            picedt.Width = locEdt.Width;
            picedt.Height = locEdt.Height;
            picedt.FromPane = 3;
            picedt.ToPane = 3;

            locedt.AffectsFormMode = true;
            ((EditText)locedt.Specific).DataBind.SetBound(true, "OHEM", "U_PDC_LOGIN");
            piclbl.LinkTo = "passEdit";
            picedt.AffectsFormMode = true;
            ((EditText)picedt.Specific).DataBind.SetBound(true, "OHEM", "U_PDC_PASS");
            ((EditText)picedt.Specific).IsPassword = true;

            // The RFID pair is positioned from the password pair. Its edit Top is based on the
            // password edit, not on the label.
            var barIdsLabel = Items.Add("pdcRFILbl", BoFormItemTypes.it_STATIC);
            barIdsLabel.Top = piclbl.Top + piclbl.Height + 1;
            barIdsLabel.Left = piclbl.Left;
            barIdsLabel.Width = piclbl.Width;
            barIdsLabel.Height = piclbl.Height;
            barIdsLabel.FromPane = 3;
            barIdsLabel.ToPane = 3;
            ((StaticText)barIdsLabel.Specific).Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("PdcRfid");

            var barIdsEdit = Items.Add("pdcRFIEdt", BoFormItemTypes.it_EDIT);
            barIdsEdit.Top = picedt.Top + picedt.Height + 1;
            barIdsEdit.Left = picedt.Left;
            barIdsEdit.Width = picedt.Width;
            barIdsEdit.Height = picedt.Height;
            barIdsEdit.FromPane = 3;
            barIdsEdit.ToPane = 3;
            barIdsEdit.AffectsFormMode = true;
            ((EditText)barIdsEdit.Specific).DataBind.SetBound(true, "OHEM", "U_PDC_RFID_UID");
            barIdsLabel.LinkTo = "pdcRFIEdt";

            // The barcode pair is the last row built here. LoadLabourCode depends on both of its
            // UIDs.
            var barCodeLabel = Items.Add("pdcBARLbl", BoFormItemTypes.it_STATIC);
            barCodeLabel.Top = barIdsLabel.Top + barIdsLabel.Height + 1;
            barCodeLabel.Left = barIdsLabel.Left;
            barCodeLabel.Width = barIdsLabel.Width;
            barCodeLabel.Height = barIdsLabel.Height;
            barCodeLabel.FromPane = 3;
            barCodeLabel.ToPane = 3;
            ((StaticText)barCodeLabel.Specific).Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("PdcBarC");

            var barCodeEdit = Items.Add("pdcBAREdt", BoFormItemTypes.it_EDIT);
            barCodeEdit.Top = barIdsEdit.Top + barIdsEdit.Height + 1;
            barCodeEdit.Left = barIdsEdit.Left;
            barCodeEdit.Width = barIdsEdit.Width;
            barCodeEdit.Height = barIdsEdit.Height;
            barCodeEdit.FromPane = 3;
            barCodeEdit.ToPane = 3;
            barCodeEdit.AffectsFormMode = true;
            ((EditText)barCodeEdit.Specific).DataBind.SetBound(true, "OHEM", "U_PDC_BARCODE");
            barCodeLabel.LinkTo = "pdcBAREdt";
        }

        /// <summary>
        /// Events from other form types return false.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "60100";
        }

        /// <summary>
        /// Copies the first selected row's key into the matching edit. An event with no CFL data or
        /// no selected objects leaves the form untouched.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event != null)
            {
                Form fsrform = itemEvent.CurrentForm;
                ChooseFromListEvent oEventCFL = (ChooseFromListEvent)itemEvent.CFL_Event;

                if (oEventCFL.SelectedObjects != null)
                {
                    // Only the two pickers added in this class are handled; any other list UID is
                    // ignored.
                    switch (oEventCFL.ChooseFromListUID)
                    {
                        case "PDCSetCFL":
                            try
                            {
                                // Both pickers are single-selection, so row 0 is the only selected
                                // row.
                                string code = itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0);
                                ((EditText)fsrform.Items.Item("pdcSetEdt").Specific).Value = code;
                            }
                            catch (Exception)
                            {
                            }
                            finally
                            {
                                // Runs even after an ignored exception. A form in OK mode is
                                // switched to Update mode so the new value can be saved.
                                if (fsrform.Mode == BoFormMode.fm_OK_MODE)
                                    fsrform.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        case "LabCodCFL":
                            try
                            {
                                // Reads U_RscCode, the same column set as the edit's alias, and
                                // writes it into "LabCodTxbB".
                                string code = itemEvent.CFL_Event.SelectedObjects.GetValue("U_RscCode", 0);
                                ((EditText)fsrform.Items.Item("LabCodTxbB").Specific).Value = code;
                            }
                            catch (Exception)
                            {
                            }
                            finally
                            {
                                if (fsrform.Mode == BoFormMode.fm_OK_MODE)
                                    fsrform.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;
                    }
                }
            }
        }
    }
}
