/*
 * Builds a dialog at runtime from a list of field descriptions. Each field gets a caption label
 * and an input control bound to its own user data source. OpenForm first probes for a free unique
 * ID, then scales row heights for large fonts. It stores the document type, the document reference
 * and the parent form UID in user data sources on the form. Fields are stacked top to bottom, with
 * OK and Cancel buttons below them. The form is then sized and scaled. InitializeForm does
 * nothing, because the whole layout is built in OpenForm.
 */
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UDO;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Menu;
using CylaLia.Core.Resources;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PickOrderMessanger
{
    class PickOrderMessanger : AbstractFormInitializer
    {
        public const string FormType = "DORBEFEN_DCF";

        public const string DocumentTypeUDS = "DocType";
        public const string DocumentsReferenceUDS = "DocRefs";
        public const string BaseDocumentTypeUDS = "BaseDocType";
        public const string BaseFormUID = "BFormUID";

        /// <summary>
        /// A static counter shared by every call. It only grows, and it supplies the numeric suffix
        /// of the form UID.
        /// </summary>
        public static int ID = 0;

        public const int Width = 300;
        public const int Height = 200;
        public const int Top = 200;
        public const int Left = 200;

        /// <summary>
        /// The field list drives the layout. Label UIDs are "5", "6" and so on, and they share the
        /// form's item namespace with each item.FormItemUID and with the buttons "1" and "2".
        /// </summary>
        public static SAPbouiCOM.Form OpenForm(string DocumentType, string documentreference, string FormTitle, List<PickOrderMessangerDataItem> items, string parentFormUID)
        {
            Form form = null;
            FormCreationParams creationParams = null;
            creationParams = (SAPbouiCOM.FormCreationParams)(ConnectionHolder.Application.CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_FormCreationParams));

            creationParams.BorderStyle = BoFormBorderStyle.fbs_Fixed;
            creationParams.FormType = FormType;
            string uid = "DORBEFEN_DCF_" + ID;
            // Forms.Item throws when no open form has that UID. The first failure therefore marks
            // a free UID. While forms DORBEFEN_DCF_0 and _1 are open, the loop ends on _2.
            while (true)
            {
                try
                {
                    ConnectionHolder.Application.Forms.Item(uid);
                }
                catch
                {
                    break;
                }
                ID++;
                uid = "DORBEFEN_DCF_" + ID;
            }
            creationParams.UniqueID = uid;
            form = ConnectionHolder.Application.Forms.AddEx(creationParams);
            int DiffrenceFontHeight = 0;

            // Adds two pixels per point above font height 10. At FontHeight 12 the difference is
            // 4, so controls are 18 high and rows step by 21.
            if (ConnectionHolder.Application.FontHeight > 10)
            {
                DiffrenceFontHeight = (ConnectionHolder.Application.FontHeight - 10) * 2;
            }
            form.Title = FormTitle;
            form.DataSources.UserDataSources.Add(DocumentTypeUDS, BoDataType.dt_LONG_TEXT, 25);
            form.DataSources.UserDataSources.Add(DocumentsReferenceUDS, BoDataType.dt_LONG_TEXT, 254);
            // The caller's form UID and the document values are kept on the new form so they stay
            // with it.
            form.DataSources.UserDataSources.Add(BaseFormUID, BoDataType.dt_LONG_TEXT, 40).Value = parentFormUID;
            form.DataSources.UserDataSources.Item(DocumentTypeUDS).Value = DocumentType;
            form.DataSources.UserDataSources.Item(DocumentsReferenceUDS).Value = documentreference;
            int i = 5, top = 5, height = 14 + DiffrenceFontHeight;
            foreach (PickOrderMessangerDataItem item in items)
            {
                Item ctlItem = form.Items.Add(i.ToString(), BoFormItemTypes.it_STATIC);
                ctlItem.Top = top;
                ctlItem.Left = 5;
                ctlItem.Width = 150;
                ctlItem.Height = height;
                (ctlItem.Specific as StaticText).Caption = item.Caption;

                // Each control sits to the right of its label at the same top. LinkTo ties the
                // label to the control.
                Item valItem = form.Items.Add(item.FormItemUID, item.FormItemType);
                ctlItem.LinkTo = item.FormItemUID;
                valItem.Left = 170; valItem.Top = top; valItem.Width = 140; valItem.Height = height;
                form.DataSources.UserDataSources.Add(item.UserDataSourceUID, item.UDOType, item.UdoDataLength);
                valItem.DisplayDesc = item.DisplyDescription;
                switch (item.FormItemType)
                {
                    case SAPbouiCOM.BoFormItemTypes.it_CHECK_BOX:
                        (valItem.Specific as SAPbouiCOM.CheckBox).DataBind.SetBound(true, "", item.UserDataSourceUID);
                        (valItem.Specific as CheckBox).Checked = item.ValOn == item.DefaultValue;
                        break;

                    case SAPbouiCOM.BoFormItemTypes.it_COMBO_BOX:
                        (valItem.Specific as SAPbouiCOM.ComboBox).DataBind.SetBound(true, "", item.UserDataSourceUID);
                        foreach (KeyValuePair<string, string> vv in item.ValidValues)
                            (valItem.Specific as SAPbouiCOM.ComboBox).ValidValues.Add(vv.Key, vv.Value);
                        // If the default is not one of the combo's keys, the form still opens with
                        // nothing selected. The status bar then shows an error listing each valid
                        // value with its Id.
                        if (item.ValidValues.ContainsKey(item.DefaultValue))
                            (valItem.Specific as SAPbouiCOM.ComboBox).Select(item.DefaultValue, SAPbouiCOM.BoSearchKey.psk_ByValue);
                        else
                        {
                            var msg = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PickOrder_DocumentSerieSettingException", args: new object[] { item.Caption, item.DefaultValue, string.Join(", ", item.ValidValues.Select(vv => $"{{{vv.Value} (Id = {vv.Key})}}")) });
                            Core.Connection.ConnectionHolder.Application.StatusBar.SetText(msg,
                                BoMessageTime.bmt_Medium,
                            BoStatusBarMessageType.smt_Error);
                        }
                        break;
                    case SAPbouiCOM.BoFormItemTypes.it_EDIT:
                        (valItem.Specific as SAPbouiCOM.EditText).DataBind.SetBound(true, "", item.UserDataSourceUID);
                        (valItem.Specific as SAPbouiCOM.EditText).Value = item.DefaultValue;
                        break;
                    case SAPbouiCOM.BoFormItemTypes.it_EXTEDIT:
                        (valItem.Specific as SAPbouiCOM.EditText).DataBind.SetBound(true, "", item.UserDataSourceUID);
                        (valItem.Specific as SAPbouiCOM.EditText).Value = item.DefaultValue;
                        // A multi-line edit is 30 pixels taller, so every later row moves down by
                        // the same amount.
                        valItem.Height = height + 30;
                        top += 30;
                        break;
                    default:

                        break;
                }
                // With font height 10, two plain edit fields sit at tops 5 and 22, and the buttons
                // land at 39. If the first field is a multi-line edit, the second moves to 52 and
                // the buttons to 69.
                top += 17 + DiffrenceFontHeight;
                i++;
            }
            // Item UIDs "1" and "2" are the platform's standard OK and Cancel buttons. That lets
            // them close the form without any handler here.
            var SubmitButton = form.Items.Add("1", BoFormItemTypes.it_BUTTON);
            SubmitButton.Left = 5; SubmitButton.Top = top; SubmitButton.Width = 63; SubmitButton.Height = 21;

            var CancelButton = form.Items.Add("2", BoFormItemTypes.it_BUTTON);
            CancelButton.Left = 73; CancelButton.Width = 63; CancelButton.Top = top; CancelButton.Height = 21;

            form.Width = 350;
            // Seventy pixels below the button row leave room for the buttons and the title bar.
            // For example, buttons at 39 give a form height of 109.
            form.Height = top + 70;
            form.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;
            form.DefButton = "1";

            // When the optional patch scaler is on, it replaces the height. The general scale step
            // then runs for every form.
            if (AbstractFormInitializer.EnablePatchHeightScaler)
            {
                var overFormheight = AbstractFormInitializer.UpdateFormPatchHeightScale(form.Height);
                form.Height = overFormheight;
            }
            ScalerCreatedForm.UpdateFormByScale(form);
            form.Visible = true;
            return form;
        }

        public PickOrderMessanger(Application application) : base(application)
        {

        }

        public override void InitializeForm(Form form)
        {

        }
    }
}
