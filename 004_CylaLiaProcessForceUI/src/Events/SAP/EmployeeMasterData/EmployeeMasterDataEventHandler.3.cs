/*
 * Extends forms of type "60100" when they load with extra controls on pane 3, bound to user fields
 * of the OHEM data source. The added controls are PDC login and password fields, Y/N check boxes,
 * a labour code field, and PDC settings, RFID and barcode fields. OnFormLoadBefore adds the
 * "LabCodCFL" choose-from list, then calls LoadPasswordcontrols, LoadLabourCode and
 * LoadPDCSettingsItems in that order. The labour code edit refers to that list by ID, so the list
 * has to be added first. Positions and sizes are copied from existing form items looked up by ID.
 * OnChooseFromListAfter writes the chosen value into the matching edit and moves a form in OK mode
 * to update mode.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Exceptions;
using System;
using CylaLia.ProcessForce.API;
using SAPbouiCOM;
using CylaLia.ProcessForce.Tools;
using Matrix = SAPbouiCOM.Matrix;
using CylaLia.Core.UI.Tools.Extensions;
using CylaLia.Core.ProcessTools;
using CylaLia.ProcessForce.CapacityCalendar;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.DeleteButton;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Core.Filters;
using CylaLia.Core.UI.Exceptions.FormException;
using CylaLia.ProcessForce.UI.Events.Helpers.AssistantMenu;
using SAPbouiCOM.Framework;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.Events.QueryManagerAddOn;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using CylaLia.ProcessForce.Tools.Calendars;

namespace CylaLia.ProcessForce.UI.Events.SAP.EmployeeMasterData
{
    [EnableEvent("60100")]
    class EmployeeMasterDataEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var cfls = itemEvent.CurrentForm.ChooseFromLists;
            ChooseFromListCreationParams creationPackage =
                                        (ChooseFromListCreationParams)CylaLia.Core.Connection.ConnectionHolder.Application.CreateObject(
                                        BoCreatableObjectType.cot_ChooseFromListCreationParams);
            // The list offers objects of type "DORBEFEN_Resource", and only one row can be chosen,
            // so OnChooseFromListAfter reads only row 0.
            creationPackage.ObjectType = "DORBEFEN_Resource";
            creationPackage.UniqueID = "LabCodCFL";
            creationPackage.MultiSelection = false;
            cfls.Add(creationPackage);
            var LabCodCfl = cfls.Item("LabCodCFL");
            // Restricts the list to rows whose U_RscType equals "L"; with a single condition,
            // cr_NONE links it to nothing further.
            LabCodCfl.SetConditions(CylaLia.Core.UI.Tools.ChooseFromListConditionTools.AddConditions(new[] { "L" }, "U_RscType", global::SAPbouiCOM.BoConditionOperation.co_EQUAL, global::SAPbouiCOM.BoConditionRelationship.cr_NONE));
            // Order matters: LoadLabourCode sets ChooseFromListUID "LabCodCFL", which was added
            // just above.
            LoadPasswordcontrols(itemEvent);
            LoadLabourCode(itemEvent);
            LoadPDCSettingsItems(itemEvent);
        }




        /// <summary>
        /// Builds the PDC rows in pairs, with edits in the column of "84" and labels in the column
        /// of "93". Each new row sits 1 unit below the one above it and copies its size. For
        /// example, if "57" has Top 100 and Height 15, pdcSetEdt gets Top 116, pdcRFIEdt 132 and
        /// pdcBAREdt 148. The method ends by adding the "PDCSetCFL" list for the settings edit.
        /// </summary>
        private void LoadPDCSettingsItems(PItemEvent itemEvent)
        {
            var items = itemEvent.CurrentForm.Items;

            var formItem = items.Item("22");
            var previousItem = items.Item("57");
            var poi2 = items.Item("93");
            var previousItem2 = items.Item("84");


            // The settings edit goes below "57", the edit that LoadLabourCode uses as its vertical
            // reference, and takes the left and size of "84".
            var textItem5 = items.Add("pdcSetEdt", BoFormItemTypes.it_EDIT);

            textItem5.Top = previousItem.Top + previousItem.Height + 1;
            textItem5.Left = previousItem2.Left;
            textItem5.Width = previousItem2.Width;
            textItem5.Height = previousItem2.Height;
            textItem5.FromPane = 3;
            textItem5.ToPane = 3;
            // AffectsFormMode lets a change in this edit move the form out of OK mode so the
            // record can be updated.
            textItem5.AffectsFormMode = true;

            (textItem5.Specific as EditText).DataBind.SetBound(true, "OHEM", "U_PDC_SETTINGS");

            var textItem = items.Add("pdcSetLbl", BoFormItemTypes.it_STATIC);

            // Placed under item "22" by that item's height, as the edit field is placed under "57".
            textItem.Top = formItem.Top + formItem.Height + 1;
            textItem.Left = poi2.Left;
            textItem.Width = poi2.Width;
            textItem.Height = poi2.Height;
            textItem.LinkTo = "pdcSetEdt";
            textItem.FromPane = 3;
            textItem.ToPane = 3;
            (textItem.Specific as StaticText).Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("EmplPDCSettings");

            // Looks up the two items added above again by ID; these are the same items as textItem
            // and textItem5.
            var previousItem3 = items.Item("pdcSetLbl");
            var previousItem4 = items.Item("pdcSetEdt");

            var textItem2 = items.Add("pdcRFIEdt", BoFormItemTypes.it_EDIT);

            textItem2.Top = previousItem4.Top + previousItem4.Height + 1;
            textItem2.Left = previousItem4.Left;
            textItem2.Width = previousItem4.Width;
            textItem2.Height = previousItem4.Height;
            textItem2.FromPane = 3;
            textItem2.ToPane = 3;
            textItem2.AffectsFormMode = true;

            (textItem2.Specific as EditText).DataBind.SetBound(true, "OHEM", "U_PDC_RFID_UID");

            var textItem3 = items.Add("pdcRFILbl", BoFormItemTypes.it_STATIC);

            textItem3.Top = previousItem3.Top + previousItem3.Height + 1;
            textItem3.Left = previousItem3.Left;
            textItem3.Width = previousItem3.Width;
            textItem3.Height = previousItem3.Height;
            textItem3.LinkTo = "pdcRFIEdt";
            textItem3.FromPane = 3;
            textItem3.ToPane = 3;
            (textItem3.Specific as StaticText).Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("PdcRfid");

            // The barcode label is added before its edit, and its LinkTo names "pdcBAREdt", which
            // is created next.
            var B = items.Add("pdcBARLbl", BoFormItemTypes.it_STATIC);

            B.Top = textItem3.Top + textItem3.Height + 1;
            B.Left = textItem3.Left;
            B.Width = textItem3.Width;
            B.Height = textItem3.Height;
            B.LinkTo = "pdcBAREdt";
            B.FromPane = 3;
            B.ToPane = 3;
            (B.Specific as StaticText).Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("PdcBarC");

            var textItem6 = items.Add("pdcBAREdt", BoFormItemTypes.it_EDIT);

            // The barcode edit continues the edit column below pdcRFIEdt, while its label
            // continues the label column below pdcRFILbl.
            textItem6.Top = textItem2.Top + textItem2.Height + 1;
            textItem6.Left = textItem2.Left;
            textItem6.Width = textItem2.Width;
            textItem6.Height = textItem2.Height;
            textItem6.FromPane = 3;
            textItem6.ToPane = 3;
            textItem6.AffectsFormMode = true;

            (textItem6.Specific as EditText).DataBind.SetBound(true, "OHEM", "U_PDC_BARCODE");

            // Check boxes are twice the label width so their captions fit; ValOn and ValOff write
            // "Y" or "N" to the bound field.
            var check1 = items.Add("MoOResCbx", BoFormItemTypes.it_CHECK_BOX);
            check1.Left = B.Left;
            check1.Top = B.Top + B.Height + 1;
            check1.Width = B.Width * 2;
            check1.Height = B.Height;
            check1.FromPane = 3;
            check1.ToPane = 3;
            check1.AffectsFormMode = true;

            (check1.Specific as CheckBox).DataBind.SetBound(true, "OHEM", "U_PDC_MoOthRes");
            (check1.Specific as CheckBox).Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("PDC_MoOthRes");
            (check1.Specific as CheckBox).ValOn = "Y";
            (check1.Specific as CheckBox).ValOff = "N";

            var check2 = items.Add("DownTmTech", BoFormItemTypes.it_CHECK_BOX);
            check2.Left = B.Left;
            check2.Top = check1.Top + check1.Height + 1;
            check2.Width = B.Width * 2;
            check2.Height = B.Height;
            check2.FromPane = 3;
            check2.ToPane = 3;
            check2.AffectsFormMode = true;

            (check2.Specific as CheckBox).DataBind.SetBound(true, "OHEM", "U_PDC_IsDownTimeTech");
            (check2.Specific as CheckBox).Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("PDC_IsDownTimeTech");
            (check2.Specific as CheckBox).ValOn = "Y";
            (check2.Specific as CheckBox).ValOff = "N";

            // check3 uses the same Top as check2, since both are computed from check1, but takes
            // the left of "234000250", so the two share a row.
            var check3 = items.Add("DownTmSupv", BoFormItemTypes.it_CHECK_BOX);
            check3.Left = items.Item("234000250").Left;
            check3.Top = check1.Top + check1.Height + 1;
            check3.Width = B.Width * 2;
            check3.Height = B.Height;
            check3.FromPane = 3;
            check3.ToPane = 3;
            check3.AffectsFormMode = true;

            (check3.Specific as CheckBox).DataBind.SetBound(true, "OHEM", "U_PDC_IsDownTimeSuperv");
            (check3.Specific as CheckBox).Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("PDC_IsDownTimeSuperv");
            (check3.Specific as CheckBox).ValOn = "Y";
            (check3.Specific as CheckBox).ValOff = "N";

            var cfls = itemEvent.CurrentForm.ChooseFromLists;
            ChooseFromListCreationParams creationPackage =
                                        (ChooseFromListCreationParams)CylaLia.Core.Connection.ConnectionHolder.Application.CreateObject(
                                        BoCreatableObjectType.cot_ChooseFromListCreationParams);
            creationPackage.ObjectType = "DORBEFEN_PDCSettings";
            creationPackage.UniqueID = "PDCSetCFL";
            creationPackage.MultiSelection = false;
            cfls.Add(creationPackage);

            (textItem5.Specific as EditText).ChooseFromListUID = "PDCSetCFL";
            (textItem5.Specific as EditText).ChooseFromListAlias = "Code";

        }
        /// <summary>
        /// Adds the labour code label at the Top of "22", with the left and size of "90". The edit
        /// goes at the Top of "57", with the left and size of "81". The caption is literal text
        /// here, not a translation lookup as in the other methods.
        /// </summary>
        private void LoadLabourCode(PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            Items oitems = form.Items;
            Item oitem = null;
            var ownerItem = oitems.Item("22");


            var previousItemStatic = oitems.Item("90");
            var previousItemEdit = oitems.Item("57");


            var xStatic = oitems.Item("81");



            oitem = form.Items.Add("LabCodLbl", BoFormItemTypes.it_STATIC);
            oitem.Left = previousItemStatic.Left;
            oitem.Top = ownerItem.Top;
            oitem.Width = previousItemStatic.Width;
            oitem.Height = previousItemStatic.Height;
            oitem.Enabled = true;
            oitem.Visible = true;
            oitem.FromPane = 3;
            oitem.ToPane = 3;
            oitem.LinkTo = "LabCodTxbB";
            ((StaticText)oitem.Specific).Caption = "Labour Code";

            oitem = form.Items.Add("LabCodTxbB", BoFormItemTypes.it_EDIT);
            oitem.Left = xStatic.Left;
            oitem.Top = previousItemEdit.Top;
            oitem.Width = xStatic.Width;
            oitem.Height = xStatic.Height;
            oitem.Enabled = true;
            oitem.Visible = true;
            oitem.FromPane = 3;
            oitem.ToPane = 3;
            var oedit = (EditText)oitem.Specific;
            oedit.DataBind.SetBound(true, "OHEM", "U_LabourCode");
            // Relies on "LabCodCFL" having been added in OnFormLoadBefore before this method runs;
            // the alias U_RscCode matches the column OnChooseFromListAfter reads.
            oedit.ChooseFromListUID = "LabCodCFL";
            oedit.ChooseFromListAlias = "U_RscCode";
        }
        /// <summary>
        /// Adds the login and password labels in the column of "90" and their edits in the column
        /// of "81". Their rows are taken from items "20", "18", "54" and "52". Two check boxes
        /// follow at the rows of "19" and "21". All of them are bound to OHEM user fields on pane
        /// 3.
        /// </summary>
        private void LoadPasswordcontrols(PItemEvent itemEvent)
        {
            var items = itemEvent.CurrentForm.Items;

            var loginreference = items.Item("20");
            var passwordreference = items.Item("18");
            var MgmtEmplreference = items.Item("19");
            var FormSetreference = items.Item("21");
            var YousPreference = items.Item("54");
            var YourPreference = items.Item("52");

            var poi1 = items.Item("90").Left;
            var poi2 = items.Item("81").Left;

            var LabelItem = items.Add("LoginLabel", BoFormItemTypes.it_STATIC);
            var LabelItem2 = items.Add("PassLabel", BoFormItemTypes.it_STATIC);
            items.Item("134");

            LabelItem.Top = loginreference.Top;
            LabelItem.Left = poi1;
            LabelItem.Width = loginreference.Width;
            LabelItem.Height = loginreference.Height;
            LabelItem.FromPane = 3;
            LabelItem.ToPane = 3;

            LabelItem2.Top = passwordreference.Top;
            LabelItem2.Left = poi1;
            // The password label is 5 units wider than item "18".
            LabelItem2.Width = passwordreference.Width + 5;
            LabelItem2.Height = passwordreference.Height;
            LabelItem2.FromPane = 3;
            LabelItem2.ToPane = 3;

            (LabelItem.Specific as StaticText).Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("EmplPDCLogin");
            (LabelItem2.Specific as StaticText).Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("EmplPDCPass");

            var textItem = items.Add("loginEdit", BoFormItemTypes.it_EDIT);
            LabelItem.LinkTo = "loginEdit";
            textItem.Left = poi2;
            textItem.Top = YousPreference.Top;
            textItem.Width = YousPreference.Width;
            textItem.Height = YousPreference.Height;
            textItem.FromPane = 3;
            textItem.ToPane = 3;
            var textItem2 = items.Add("passEdit", BoFormItemTypes.it_EDIT);

            textItem2.Left = poi2;
            textItem2.Top = YourPreference.Top;
            textItem2.Width = YourPreference.Width;
            textItem2.Height = YourPreference.Height;
            textItem2.FromPane = 3;
            textItem2.ToPane = 3;
            textItem.AffectsFormMode = true;

            (textItem.Specific as EditText).DataBind.SetBound(true, "OHEM", "U_PDC_LOGIN");
            
            LabelItem2.LinkTo = "passEdit";
            textItem2.AffectsFormMode = true;

            (textItem2.Specific as EditText).DataBind.SetBound(true, "OHEM", "U_PDC_PASS");
            (textItem2.Specific as EditText).IsPassword = true;

            Item boItem = items.Add("Mngmnt", BoFormItemTypes.it_CHECK_BOX);

            boItem.Left = poi1;

            boItem.Top = MgmtEmplreference.Top;

            // The width is the left of "19" plus the width of "52"; for example, Left 20 and Width
            // 80 give a width of 100.
            boItem.Width = MgmtEmplreference.Left + YourPreference.Width;

            boItem.Height = MgmtEmplreference.Height;

            boItem.FromPane = 3;

            boItem.ToPane = 3;

            boItem.AffectsFormMode = true;

            (boItem.Specific as CheckBox).DataBind.SetBound(true, "OHEM", "U_PDC_RMNGMT");

            (boItem.Specific as CheckBox).Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("U_PDC_RMNGMT");

            (boItem.Specific as CheckBox).ValOn = "Y";

            (boItem.Specific as CheckBox).ValOff = "N";


            Item oItem = items.Add("FrmSet", BoFormItemTypes.it_CHECK_BOX);

            oItem.Left = poi1;

            oItem.Top = FormSetreference.Top;

            // Same width rule as the Mngmnt check box plus 25, for example 100 + 25 = 125.
            oItem.Width = MgmtEmplreference.Left + YourPreference.Width + 25;

            oItem.Height = MgmtEmplreference.Height;

            oItem.FromPane = 3;

            oItem.ToPane = 3;

            oItem.AffectsFormMode = true;

            (oItem.Specific as CheckBox).DataBind.SetBound(true, "OHEM", "U_PDC_FrmSett");

            (oItem.Specific as CheckBox).Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("U_PDC_FrmSett");

            (oItem.Specific as CheckBox).ValOn = "Y";

            (oItem.Specific as CheckBox).ValOff = "N";

        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms of type "60100" reach this handler's overrides.
            return itemEvent.FormTypeEx == "60100";
        }


        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Returns when the event carries no choose-from-list data; the SelectedObjects check
            // below also skips the switch when nothing was chosen.
            if (itemEvent.CFL_Event == null)
                return;
            Form oForm = null;
            ChooseFromListEvent oCFLEvent = null;
            oForm = itemEvent.CurrentForm;
            oCFLEvent = itemEvent.CFL_Event;
            if (!(oCFLEvent.SelectedObjects == null))
            {
                // Lists other than the two added by this class are ignored.
                switch (oCFLEvent.ChooseFromListUID)
                {
                    case "PDCSetCFL":
                        try
                        {
                            string val = itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0);
                            ((EditText)(oForm.Items.Item("pdcSetEdt").Specific)).Value = val;
                            // A return inside try still runs the finally, so the mode change
                            // happens after both a successful write and a caught error.
                            return;
                        }
                        catch (Exception ex) { ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex); return; }
                        finally
                        {
                            // Only OK mode is switched to update mode, so add and find modes keep
                            // their mode after a selection.
                            if (oForm.Mode == BoFormMode.fm_OK_MODE)
                            {
                                oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                    case "LabCodCFL":
                        try
                        {
                            // Reads U_RscCode, the same column set as ChooseFromListAlias on
                            // "LabCodTxbB".
                            string val = itemEvent.CFL_Event.SelectedObjects.GetValue("U_RscCode", 0);
                            ((EditText)(oForm.Items.Item("LabCodTxbB").Specific)).Value = val;
                            return;
                        }
                        catch (Exception ex) { ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex); return; }
                        finally
                        {
                            if (oForm.Mode == BoFormMode.fm_OK_MODE)
                            {
                                oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }


                }





            }
        }


    }
}
