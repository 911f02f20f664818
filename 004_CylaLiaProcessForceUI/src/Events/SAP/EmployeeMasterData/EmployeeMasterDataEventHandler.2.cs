/*
 * Extends the employee master data form with extra controls bound to OHEM user fields, and fills
 * two of them from choose-from-list picks. Before the form loads, OnFormLoadBefore registers a
 * resource choose-from-list and then runs three builders in turn. Each builder positions new items
 * from the Top, Left, Width and Height of existing items looked up by UID, and shows them only on
 * pane 3. OnChooseFromListAfter picks the target edit by the list's UID (PDCSetCFL or LabCodCFL),
 * writes the selected code into it and moves the form from OK to update mode. HandleEvent accepts
 * only events whose FormTypeEx is the employee master data form.
 */
using System;
using CylaLia.Core.Attributes;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.SAP.EmployeeMasterData
{
    /// <summary>
    /// The attribute and HandleEvent both use SapFormSource.SAP_EmployeeMasterData, so the handler
    /// is tied to that one form type.
    /// </summary>
    [EnableEvent(SapFormSource.SAP_EmployeeMasterData)]
    class EmployeeMasterDataEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Creates the LabCodCFL choose-from-list, then the three groups of controls. The list must
        /// exist before LoadLabourCode runs, because that method attaches LabCodCFL to the labour
        /// code edit by UID.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                SAPbouiCOM.ChooseFromListCollection oCFLs = oForm.ChooseFromLists;
                // The result of CreateObject is cast with 'as'. The properties set below assume
                // the cast gave a non-null object.
                SAPbouiCOM.ChooseFromListCreationParams oCFLCreationPars = ConnectionHolder.Application.CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_ChooseFromListCreationParams) as SAPbouiCOM.ChooseFromListCreationParams;


                oCFLCreationPars.ObjectType = "DORBEFEN_Resource";
                oCFLCreationPars.UniqueID = "LabCodCFL";
                // With MultiSelection false, only one row comes back, and OnChooseFromListAfter
                // reads only row 0.
                oCFLCreationPars.MultiSelection = false;


                oCFLs.Add(oCFLCreationPars);

                // Limits the list to resource rows whose U_RscType equals "L". These are the rows
                // whose U_RscCode can fill the labour code field.
                oForm.ChooseFromLists.Item("LabCodCFL").SetConditions(ChooseFromListConditionTools.AddConditions(new string[] { "L" },
                  "U_RscType",
                  BoConditionOperation.co_EQUAL,
                  BoConditionRelationship.cr_NONE));
                // The three builders run in this fixed order on every load. Each one adds items
                // with fixed UIDs.
                LoadPasswordcontrols(itemEvent);
                LoadLabourCode(itemEvent);
                LoadPDCSettingsItems(itemEvent);
            }
            catch (Exception)
            {
                // A bare throw passes the exception on with its original stack trace, so the catch
                // changes nothing.
                throw;
            }
        }

        /// <summary>
        /// Builds the PDC settings block on pane 3. Edits go in the column of item 84, and labels
        /// go in the column of item 93. Each new row sits 1 pixel below the item above it. For
        /// example, if item 57 has Top 100 and Height 14, pdcSetEdt gets Top 115, pdcRFIEdt gets
        /// Top 130 and pdcBAREdt gets Top 145. The block ends with two rows of Y/N checkboxes and
        /// the PDCSetCFL list attached to pdcSetEdt.
        /// </summary>
        private void LoadPDCSettingsItems(PItemEvent itemEvent)
        {
            SAPbouiCOM.Items oItems = itemEvent.CurrentForm.Items;
            SAPbouiCOM.Item firstnameItem = oItems.Item("22");
            SAPbouiCOM.Item addressItem = oItems.Item("57");
            SAPbouiCOM.Item idItem = oItems.Item("93");
            SAPbouiCOM.Item cityItem = oItems.Item("84");
            // pdcSetEdt is bound to U_PDC_SETTINGS. Because AffectsFormMode is true, editing the
            // field lets the form leave OK mode so the change can be saved.
            SAPbouiCOM.Item editTextItem = oItems.Add("pdcSetEdt",BoFormItemTypes.it_EDIT);
            editTextItem.Top = addressItem.Top + addressItem.Height + 1;
            editTextItem.Left = cityItem.Left;
            editTextItem.Width = cityItem.Width;
            editTextItem.Height = cityItem.Height;
            // With FromPane and ToPane both set to 3, the item is shown only when the form's pane
            // level is 3.
            editTextItem.FromPane = 3;
            editTextItem.ToPane = 3;
            editTextItem.AffectsFormMode = true;
            (editTextItem.Specific as SAPbouiCOM.EditText).DataBind.SetBound(true, "OHEM", "U_PDC_SETTINGS");

            SAPbouiCOM.Item staticItemPDCSet = oItems.Add("pdcSetLbl", BoFormItemTypes.it_STATIC);
            // The label's row comes from item 22, not from the edit's row. It lines up with the
            // edit only if item 22 ends where item 57 ends.
            staticItemPDCSet.Top = firstnameItem.Top + firstnameItem.Height + 1;
            staticItemPDCSet.Left = idItem.Left;
            staticItemPDCSet.Width = idItem.Width;
            staticItemPDCSet.Height = idItem.Height;
            staticItemPDCSet.LinkTo = "pdcSetEdt";
            staticItemPDCSet.FromPane = 3;
            staticItemPDCSet.ToPane = 3;
            (staticItemPDCSet.Specific as SAPbouiCOM.StaticText).Caption = Translation.GetTranslatedMessage("EmplPDCSettings");

            // Re-reads the two items just added by UID. The RFID and barcode rows are then stacked
            // directly under them.
            SAPbouiCOM.Item staticPDCSet = oItems.Item("pdcSetLbl");
            SAPbouiCOM.Item editPDCSet = oItems.Item("pdcSetEdt");
            SAPbouiCOM.Item editTextItemPDCRFI = oItems.Add("pdcRFIEdt", BoFormItemTypes.it_EDIT);
            editTextItemPDCRFI.Top = editPDCSet.Top + editPDCSet.Height + 1;
            editTextItemPDCRFI.Left = editPDCSet.Left;
            editTextItemPDCRFI.Width = editPDCSet.Width;
            editTextItemPDCRFI.Height = editPDCSet.Height;
            editTextItemPDCRFI.FromPane = 3;
            editTextItemPDCRFI.ToPane = 3;
            editTextItemPDCRFI.AffectsFormMode = true;
            (editTextItemPDCRFI.Specific as SAPbouiCOM.EditText).DataBind.SetBound(true, "OHEM", "U_PDC_RFID_UID");

            SAPbouiCOM.Item staticItemRFI = oItems.Add("pdcRFILbl", BoFormItemTypes.it_STATIC);
            staticItemRFI.Top = staticPDCSet.Top + staticPDCSet.Height + 1;
            staticItemRFI.Left = staticPDCSet.Left;
            staticItemRFI.Width = staticPDCSet.Width;
            staticItemRFI.Height = staticPDCSet.Height;
            staticItemRFI.LinkTo = "pdcRFIEdt";
            staticItemRFI.FromPane = 3;
            staticItemRFI.ToPane = 3;
            (staticItemRFI.Specific as SAPbouiCOM.StaticText).Caption = Translation.GetTranslatedMessage("PdcRfid");

            SAPbouiCOM.Item staticItemBAR = oItems.Add("pdcBARLbl", BoFormItemTypes.it_STATIC);
            staticItemBAR.Top = staticItemRFI.Top + staticItemRFI.Height + 1;
            staticItemBAR.Left = staticItemRFI.Left;
            staticItemBAR.Width = staticItemRFI.Width;
            staticItemBAR.Height = staticItemRFI.Height;
            // LinkTo names pdcBAREdt by UID. That edit is added a few lines below.
            staticItemBAR.LinkTo = "pdcBAREdt";
            staticItemBAR.FromPane = 3;
            staticItemBAR.ToPane = 3;
            (staticItemBAR.Specific as SAPbouiCOM.StaticText).Caption = Translation.GetTranslatedMessage("PdcBarC");

            SAPbouiCOM.Item editTextItemBAR = oItems.Add("pdcBAREdt", BoFormItemTypes.it_EDIT);
            editTextItemBAR.Top = editTextItemPDCRFI.Top + editTextItemPDCRFI.Height + 1;
            editTextItemBAR.Left = editTextItemPDCRFI.Left;
            editTextItemBAR.Width = editTextItemPDCRFI.Width;
            editTextItemBAR.Height = editTextItemPDCRFI.Height;
            editTextItemBAR.FromPane = 3;
            editTextItemBAR.ToPane = 3;
            editTextItemBAR.AffectsFormMode = true;
            (editTextItemBAR.Specific as SAPbouiCOM.EditText).DataBind.SetBound(true, "OHEM", "U_PDC_BARCODE"); 

            // The checkbox is twice the label width, so its caption can run into the edit column.
            // "Y" and "N" are what U_PDC_MoOthRes stores for ticked and unticked.
            SAPbouiCOM.Item checkBoxItem1A = oItems.Add("MoOResCbx", BoFormItemTypes.it_CHECK_BOX);
            checkBoxItem1A.Left = staticItemBAR.Left;
            checkBoxItem1A.Top = staticItemBAR.Top + staticItemBAR.Height + 1;
            checkBoxItem1A.Width = staticItemBAR.Width * 2;
            checkBoxItem1A.Height = staticItemBAR.Height;
            checkBoxItem1A.FromPane = 3;
            checkBoxItem1A.ToPane = 3;
            checkBoxItem1A.AffectsFormMode = true;
            (checkBoxItem1A.Specific as SAPbouiCOM.CheckBox).DataBind.SetBound(true, "OHEM", "U_PDC_MoOthRes");
            (checkBoxItem1A.Specific as SAPbouiCOM.CheckBox).Caption = Translation.GetTranslatedMessage("PDC_MoOthRes");
            (checkBoxItem1A.Specific as SAPbouiCOM.CheckBox).ValOn = "Y";
            (checkBoxItem1A.Specific as SAPbouiCOM.CheckBox).ValOff = "N";

            // DownTmTech goes in the label column, on the row below MoOResCbx.
            SAPbouiCOM.Item cbx_DownTimeTech = oItems.Add("DownTmTech", BoFormItemTypes.it_CHECK_BOX);
            cbx_DownTimeTech.Left = staticItemBAR.Left;
            cbx_DownTimeTech.Top = checkBoxItem1A.Top + checkBoxItem1A.Height + 1;
            cbx_DownTimeTech.Width = staticItemBAR.Width * 2;
            cbx_DownTimeTech.Height = staticItemBAR.Height;
            cbx_DownTimeTech.FromPane = 3;
            cbx_DownTimeTech.ToPane = 3;
            cbx_DownTimeTech.AffectsFormMode = true;
            (cbx_DownTimeTech.Specific as SAPbouiCOM.CheckBox).DataBind.SetBound(true, "OHEM", "U_PDC_IsDownTimeTech");
            (cbx_DownTimeTech.Specific as SAPbouiCOM.CheckBox).Caption = Translation.GetTranslatedMessage("PDC_IsDownTimeTech");
            (cbx_DownTimeTech.Specific as SAPbouiCOM.CheckBox).ValOn = "Y";
            (cbx_DownTimeTech.Specific as SAPbouiCOM.CheckBox).ValOff = "N";

            // DownTmSupv uses the same Top as DownTmTech, so both sit on one row. Its Left comes
            // from item 234000250, which places it to the right.
            SAPbouiCOM.Item cbx_DownTimeSuperv = oItems.Add("DownTmSupv", BoFormItemTypes.it_CHECK_BOX);
            cbx_DownTimeSuperv.Left = oItems.Item("234000250").Left;
            cbx_DownTimeSuperv.Top = checkBoxItem1A.Top + checkBoxItem1A.Height + 1;
            cbx_DownTimeSuperv.Width = staticItemBAR.Width * 2;
            cbx_DownTimeSuperv.Height = staticItemBAR.Height;
            cbx_DownTimeSuperv.FromPane = 3;
            cbx_DownTimeSuperv.ToPane = 3;
            cbx_DownTimeSuperv.AffectsFormMode = true;
            (cbx_DownTimeSuperv.Specific as SAPbouiCOM.CheckBox).DataBind.SetBound(true, "OHEM", "U_PDC_IsDownTimeSuperv");
            (cbx_DownTimeSuperv.Specific as SAPbouiCOM.CheckBox).Caption = Translation.GetTranslatedMessage("PDC_IsDownTimeSuperv");
            (cbx_DownTimeSuperv.Specific as SAPbouiCOM.CheckBox).ValOn = "Y";
            (cbx_DownTimeSuperv.Specific as SAPbouiCOM.CheckBox).ValOff = "N";

            //adding chooseFromList
            SAPbouiCOM.ChooseFromListCollection oCFLs = itemEvent.CurrentForm.ChooseFromLists;
            // The PDCSetCFL list is added here rather than in OnFormLoadBefore. It must be added
            // to the form before ChooseFromListUID refers to it below.
            SAPbouiCOM.ChooseFromListCreationParams oCFLCreationPars = ConnectionHolder.Application.CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_ChooseFromListCreationParams) as SAPbouiCOM.ChooseFromListCreationParams;

            // The alias "Code" matches the column that OnChooseFromListAfter reads from the
            // selection for this list.
            oCFLCreationPars.ObjectType = "DORBEFEN_PDCSettings";
            oCFLCreationPars.UniqueID = "PDCSetCFL";
            oCFLCreationPars.MultiSelection = false;
            oCFLs.Add(oCFLCreationPars);
            (editTextItem.Specific as SAPbouiCOM.EditText).ChooseFromListUID = "PDCSetCFL";
            (editTextItem.Specific as SAPbouiCOM.EditText).ChooseFromListAlias = "Code";

        }

        /// <summary>
        /// Adds the labour code row on pane 3. The label goes in the column of item 90 on the row
        /// of item 22, and the edit goes in the column of item 81 on the row of item 57.
        /// </summary>
        private void LoadLabourCode(PItemEvent itemEvent)
        {
            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
            SAPbouiCOM.Items oItems = oForm.Items;
            // This one variable holds the label first and is then reused for the edit.
            SAPbouiCOM.Item oStatic = null;
            SAPbouiCOM.Item oItem = oItems.Item("22");
            SAPbouiCOM.Item firstnameItem = oItems.Item("90");
            SAPbouiCOM.Item lastnameItem = oItems.Item("57");
            SAPbouiCOM.Item nicknameItem = oItems.Item("81");

            oStatic = oForm.Items.Add("LabCodLbl", BoFormItemTypes.it_STATIC);
            oStatic.Left = firstnameItem.Left;
            oStatic.Top = oItem.Top;
            oStatic.Width = firstnameItem.Width;
            oStatic.Height = firstnameItem.Height;
            oStatic.Enabled = true;
            oStatic.Visible = true;
            oStatic.FromPane = 3;
            oStatic.ToPane = 3;
            // The label is linked to LabCodTxbB by UID before that edit is added at the next step.
            oStatic.LinkTo = "LabCodTxbB";
            ((StaticText)oStatic.Specific).Caption = "Labour Code";

            // Unlike the other captions in this class, the label text above is a fixed English
            // string, not a translation lookup.
            oStatic = oForm.Items.Add("LabCodTxbB", BoFormItemTypes.it_EDIT);
            oStatic.Left = nicknameItem.Left;
            oStatic.Top = lastnameItem.Top;
            oStatic.Width = nicknameItem.Width;
            oStatic.Height = nicknameItem.Height;
            oStatic.Enabled = true;
            oStatic.Visible = true;
            oStatic.FromPane = 3;
            oStatic.ToPane = 3;
            EditText edit = ((EditText)oStatic.Specific);
            // Binds the edit to U_LabourCode. The value comes from the U_RscCode of the resource
            // picked in LabCodCFL, which OnFormLoadBefore has already created.
            edit.DataBind.SetBound(true, "OHEM", "U_LabourCode");            
            edit.ChooseFromListUID = "LabCodCFL";
            edit.ChooseFromListAlias = "U_RscCode";

        }

        /// <summary>
        /// Adds the PDC login and password rows and two Y/N checkboxes on pane 3. Labels go in the
        /// column of item 90 and edits in the column of item 81. Rows copy the Top of items 20, 18,
        /// 54, 52, 19 and 21.
        /// </summary>
        private void LoadPasswordcontrols(PItemEvent itemEvent)
        {
            SAPbouiCOM.Items oItems = itemEvent.CurrentForm.Items;
            SAPbouiCOM.Item lastnameItem = oItems.Item("20");
            SAPbouiCOM.Item AddressItem = oItems.Item("18");
            SAPbouiCOM.Item checkBoxItem1 = oItems.Item("19");
            SAPbouiCOM.Item checkBoxItem2 = oItems.Item("21");
            SAPbouiCOM.Item laberngTO = oItems.Item("54");
            SAPbouiCOM.Item laberngTO2 = oItems.Item("52");
            // Only the Left value of these two items is used, as the label column and the edit
            // column.
            int lablogCol = oItems.Item("90").Left;
            int labpassCol = oItems.Item("81").Left;

            SAPbouiCOM.Item staticItem1 = oItems.Add("LoginLabel", BoFormItemTypes.it_STATIC);
            SAPbouiCOM.Item passStaticItem = oItems.Add("PassLabel", BoFormItemTypes.it_STATIC);
            SAPbouiCOM.Item emplDfstaticItem = oItems.Item("134");
            staticItem1.Top = lastnameItem.Top;
            staticItem1.Left = lablogCol;
            staticItem1.Width = lastnameItem.Width;
            staticItem1.Height = lastnameItem.Height;
            staticItem1.FromPane = 3;
            staticItem1.ToPane = 3;
            passStaticItem.Top = AddressItem.Top;
            passStaticItem.Left = lablogCol;
            // The password label is made 5 wider than item 18.
            passStaticItem.Width = AddressItem.Width + 5;
            passStaticItem.Height = AddressItem.Height;
            passStaticItem.FromPane = 3;
            passStaticItem.ToPane = 3;
            (staticItem1.Specific as SAPbouiCOM.StaticText).Caption = Translation.GetTranslatedMessage("EmplPDCLogin");
            (passStaticItem.Specific as SAPbouiCOM.StaticText).Caption = Translation.GetTranslatedMessage("EmplPDCPass");
            SAPbouiCOM.Item editTextItem2 = itemEvent.CurrentForm.Items.Add("loginEdit", BoFormItemTypes.it_EDIT);
            staticItem1.LinkTo = "loginEdit";
            editTextItem2.Left = labpassCol;
            // The login edit takes its row and size from item 54, not from the row of its label,
            // item 20.
            editTextItem2.Top = laberngTO.Top;
            editTextItem2.Width = laberngTO.Width;
            editTextItem2.Height = laberngTO.Height;
            editTextItem2.FromPane = 3;
            editTextItem2.ToPane = 3;
            SAPbouiCOM.Item editTextItem2a = itemEvent.CurrentForm.Items.Add("passEdit", BoFormItemTypes.it_EDIT);
            editTextItem2a.Left = labpassCol;
            editTextItem2a.Top = laberngTO2.Top;
            editTextItem2a.Width = laberngTO2.Width;
            editTextItem2a.Height = laberngTO2.Height;
            editTextItem2a.FromPane = 3;
            editTextItem2a.ToPane = 3;
            editTextItem2.AffectsFormMode = true;
            (editTextItem2.Specific as SAPbouiCOM.EditText).DataBind.SetBound(true, "OHEM", "U_PDC_LOGIN");
            passStaticItem.LinkTo = "passEdit";
            editTextItem2a.AffectsFormMode = true;
            (editTextItem2a.Specific as SAPbouiCOM.EditText).DataBind.SetBound(true, "OHEM", "U_PDC_PASS");
            (editTextItem2a.Specific as SAPbouiCOM.EditText).IsPassword = true;
            SAPbouiCOM.Item checkBoxItem3 = itemEvent.CurrentForm.Items.Add("Mngmnt", SAPbouiCOM.BoFormItemTypes.it_CHECK_BOX);
            checkBoxItem3.Left = lablogCol;
            checkBoxItem3.Top = checkBoxItem1.Top;
            // The width is checkBoxItem1.Left plus the width of item 52. For example, Left 10 and
            // width 80 give a width of 90.
            checkBoxItem3.Width = checkBoxItem1.Left + laberngTO2.Width;
            checkBoxItem3.Height = checkBoxItem1.Height;
            checkBoxItem3.FromPane = 3;
            checkBoxItem3.ToPane = 3;
            checkBoxItem3.AffectsFormMode = true;
            (checkBoxItem3.Specific as SAPbouiCOM.CheckBox).DataBind.SetBound(true, "OHEM", "U_PDC_RMNGMT");
            (checkBoxItem3.Specific as SAPbouiCOM.CheckBox).Caption =Translation.GetTranslatedMessage("U_PDC_RMNGMT");
            (checkBoxItem3.Specific as SAPbouiCOM.CheckBox).ValOn = "Y";
            (checkBoxItem3.Specific as SAPbouiCOM.CheckBox).ValOff = "N";
            SAPbouiCOM.Item checkBoxItem4 = itemEvent.CurrentForm.Items.Add("FrmSet", SAPbouiCOM.BoFormItemTypes.it_CHECK_BOX);
            checkBoxItem4.Left = lablogCol;
            checkBoxItem4.Top = checkBoxItem2.Top;
            // This is the same width formula plus 25. With the numbers above, FrmSet is 115 wide
            // while Mngmnt is 90.
            checkBoxItem4.Width = checkBoxItem1.Left + laberngTO2.Width + 25;
            checkBoxItem4.Height = checkBoxItem1.Height;
            checkBoxItem4.FromPane = 3;
            checkBoxItem4.ToPane = 3;
            checkBoxItem4.AffectsFormMode = true;
            (checkBoxItem4.Specific as SAPbouiCOM.CheckBox).DataBind.SetBound(true, "OHEM", "U_PDC_FrmSett");
            (checkBoxItem4.Specific as SAPbouiCOM.CheckBox).Caption = Translation.GetTranslatedMessage("U_PDC_FrmSett");
            (checkBoxItem4.Specific as SAPbouiCOM.CheckBox).ValOn = "Y";
            (checkBoxItem4.Specific as SAPbouiCOM.CheckBox).ValOff = "N";

        }

        /// <summary>
        /// Returns true only for employee master data form events. Events from other form types are
        /// skipped.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == SapFormSource.SAP_EmployeeMasterData;
        }

        /// <summary>
        /// Copies the selected code into the matching edit. Nothing happens when CFL_Event or
        /// SelectedObjects is null, or when the list UID is neither PDCSetCFL nor LabCodCFL.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.CFL_Event != null)
                {
                    SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                    SAPbouiCOM.ChooseFromListEvent oCFLEvento = (SAPbouiCOM.ChooseFromListEvent)itemEvent.CFL_Event;
                    if (oCFLEvento.SelectedObjects != null)
                    {
                        string CFL_Id = oCFLEvento.ChooseFromListUID;
                        switch (CFL_Id)
                        {
                            case "PDCSetCFL":
                                try
                                {
                                    // Reads the Code column of row 0. The single-select list
                                    // returns at most one row.
                                    string code = itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0);
                                    (oForm.Items.Item("pdcSetEdt").Specific as SAPbouiCOM.EditText).Value = code;

                                }
                                catch (Exception ex)
                                {
                                    // Any error while setting the value is shown on the status bar
                                    // and not rethrown, so the event completes.
                                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                }
                                finally
                                {
                                    // The finally block always runs, so a form in OK mode is moved
                                    // to update mode even if the value could not be set. Other
                                    // modes, such as add or find, are left as they are.
                                    if (oForm.Mode == BoFormMode.fm_OK_MODE)
                                        oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;
                            case "LabCodCFL":
                                try
                                {
                                    // LabCodCFL returns resources, and the U_RscCode column of the
                                    // chosen one becomes the labour code.
                                    string code = itemEvent.CFL_Event.SelectedObjects.GetValue("U_RscCode", 0);
                                    (oForm.Items.Item("LabCodTxbB").Specific as SAPbouiCOM.EditText).Value = code;

                                }
                                catch (Exception ex)
                                {
                                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                }
                                finally
                                {
                                    if (oForm.Mode == BoFormMode.fm_OK_MODE)
                                        oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception that escapes the inner handling is passed on unchanged.
                throw;
            }
        }
    }
}
