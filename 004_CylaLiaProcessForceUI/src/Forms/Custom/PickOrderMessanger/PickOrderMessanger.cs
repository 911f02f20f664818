/*
 * Builds a SAP Business One form at runtime that shows one labelled input per
 * PickOrderMessangerDataItem, each bound to its own user data source, plus OK and Cancel buttons.
 * OpenForm lays the controls out on a temporary form, takes its XML, closes it and loads that XML
 * through a new PickOrderMessanger. SetValuesInForm then writes the document type, document
 * reference, parent form UID and each item's default value into the loaded form. GetNextId picks
 * the form's unique ID from the forms already open, and each COM wrapper obtained along the way is
 * released in a finally block.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.BusinessObjects;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Menu;
using CylaLia.Core.Resources;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UserPermissions;
using CylaLia.Core.UserPermissions.Model;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Forms.BillOfResources.Copy;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PickOrderMessanger
{
    /// <summary>
    /// Form initializer whose layout comes entirely from the XML that OpenForm generates.
    /// </summary>
    class PickOrderMessanger : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public PickOrderMessanger(Application application) : base(application)
        {

        }
        /// <summary>
        /// Left empty, so loading the XML adds no further setup.
        /// </summary>
        public override void InitializeForm(Form form)
        {

        }
        /// <summary>
        /// Returns the loaded form, not the temporary one built here. The items are laid out in
        /// list order, one row each.
        /// </summary>
        public static Form OpenForm(string documentType, string documentreference, string FormTitle, List<PickOrderMessangerDataItem> items, string parentFormUID)
        {
            SAPbouiCOM.Forms forms = ConnectionHolder.Application.Forms;
            FormCreationParams fcp = ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_FormCreationParams);
            Form form = null;

            fcp.BorderStyle = BoFormBorderStyle.fbs_Fixed;
            fcp.FormType = FormTypeEx;

            // The ID has to be free before AddEx runs, so it is computed from the forms already
            // open.
            fcp.UniqueID = GetNextId(forms);
            form = forms.AddEx(fcp);
            DataSource ds = form.DataSources;
            UserDataSources uds = ds.UserDataSources;
            Items items_f = form.Items;
            try
            {


                // The temporary form stays hidden because it is only used to produce XML.
                form.Visible = false;
                form.Title = FormTitle;


                // Document type holds up to 25 characters, document reference up to 254, and the
                // parent form UID up to 40.
                uds.Add(DocumentTypeUDS, BoDataType.dt_LONG_TEXT, 25);
                uds.Add(DocumentsReferenceUDS, BoDataType.dt_LONG_TEXT, 254);
                form.DataSources.UserDataSources.Add(BaseFormUID, BoDataType.dt_LONG_TEXT, 40).Value = parentFormUID;
                uds.Item(DocumentTypeUDS).Value = documentType;
                uds.Item(DocumentsReferenceUDS).Value = documentreference;
                // i numbers the labels, and top is the running y position. Three plain edit rows
                // get tops 5, 22 and 39, which leaves top at 56 after the loop.
                int i = 0;
                int top = 5;
                int height = 14;
                foreach (var item in items)
                {
                    // Labels get IDs "_0_", "_1_" and so on, so an item's FormItemUID must not
                    // take that form.
                    Item static_control = items_f.Add($"_{i}_", BoFormItemTypes.it_STATIC);
                    Item item_control = items_f.Add(item.FormItemUID, item.FormItemType);

                    dynamic static_spec = static_control.Specific;
                    try
                    {
                        static_control.Left = 5;
                        static_control.Width = 150;

                        item_control.Left = 170;
                        item_control.Width = 140;
                        item_control.Top = static_control.Top = top;
                        item_control.Height = static_control.Height = height;

                        static_spec.Caption = item.Caption;

                        // Linking the label to its control places them in one row and ties the
                        // caption to that field.
                        static_control.LinkTo = item_control.UniqueID;

                        // Each item needs its own data source, which the switch below binds the
                        // control to.
                        uds.Add(item.UserDataSourceUID, item.UDOType, item.UdoDataLength);

                        item_control.DisplayDesc = item.DisplyDescription;

                        item_control.FontSize = static_control.FontSize = 0;



                        switch (item.FormItemType)
                        {
                            case BoFormItemTypes.it_COMBO_BOX:

                                ComboBox combo = item_control.Specific as ComboBox;
                                // Binding a combo box, check box or edit field to the user data
                                // source means its value is read and written through that source.
                                // Other item types stay unbound.
                                combo.DataBind.SetBound(true, "", item.UserDataSourceUID);
                                foreach (var validvalue in item.ValidValues)
                                {
                                    combo.ValidValues.Add(validvalue.Key, validvalue.Value);
                                }
                                break;

                            case BoFormItemTypes.it_CHECK_BOX:
                                CheckBox check = (item_control.Specific as CheckBox);
                                check.DataBind.SetBound(true, "", item.UserDataSourceUID);
                                break;
                            case BoFormItemTypes.it_EDIT:
                            case BoFormItemTypes.it_EXTEDIT:

                                EditText text = (item_control.Specific as EditText);
                                text.DataBind.SetBound(true, "", item.UserDataSourceUID);
                                // An extended edit field is 30 taller than other rows, and top
                                // moves by the same 30 so the next row does not overlap it.
                                if (item.FormItemType == BoFormItemTypes.it_EXTEDIT)
                                {
                                    item_control.Height = height + 30;
                                    top += 30;
                                }
                                break;

                        }
                    }
                    finally
                    {
                        // Released on every pass so that no COM references pile up across the
                        // items.
                        Memory.ReleaseComObject(static_spec, item_control, static_control);
                    }
                    // Each row takes 17 units of height: 14 for the control plus a gap of 3.
                    top += 17;
                    i++;
                }




                form.Width = 350;
                // Following the example above, top 56 gives a form height of 126.
                form.Height = top + 70;

                // In SAP Business One, item UIDs "1" and "2" get the standard OK and Cancel button
                // behaviour.
                Item buttonOk = items_f.Add("1", BoFormItemTypes.it_BUTTON);
                Item buttonCancel = items_f.Add("2", BoFormItemTypes.it_BUTTON);

                buttonOk.Left = 5;
                buttonCancel.Left = 75;

                buttonOk.Width = buttonCancel.Width = 65;
                buttonCancel.Height = buttonOk.Height = 20;


                // The buttons sit 65 units above the form's bottom edge. With a height of 126 that
                // puts them at 61.
                buttonOk.Top = buttonCancel.Top = (int)form.Height - 65;
                buttonOk.FontSize = buttonCancel.FontSize = 0;
                form.Mode = BoFormMode.fm_ADD_MODE;

                form.DefButton = buttonOk.UniqueID;

                // The layout is serialized and the temporary form is closed before the XML is
                // loaded, so the final form is created through the initializer.
                string frmXML = form.GetAsXML();
                form.Close();
                Form rtn = new PickOrderMessanger(ConnectionHolder.Application).LoadForm(frmXML);
                // The header values and each item's default are written into the loaded form.
                SetValuesInForm(rtn, documentType, documentreference, items, parentFormUID);
                return rtn;
            }
            finally
            {
                // The form released here is the temporary one, which is already closed. The
                // returned form is not released.
                Memory.ReleaseComObject(items_f, uds, ds, form, fcp, forms);
            }
        }
        /// <summary>
        /// Returns FormUniqueId followed by one more than the highest numeric suffix among open
        /// forms of type FormTypeEx. With none open the suffix is 0, and with suffixes 0 and 2 it
        /// is 3, so gaps are not reused.
        /// </summary>
        static string GetNextId(SAPbouiCOM.Forms forms)
        {
            List<int> numbers = new List<int>();
            for (int i = 0; i < forms.Count; i++)
            {
                Form f = forms.Item(i);
                try
                {
                    int numbr;
                    // Forms of another type, or whose ID without the prefix is not an integer, are
                    // skipped.
                    if (f.TypeEx == FormTypeEx && int.TryParse(f.UniqueID.Replace(FormUniqueId, ""), out numbr))
                    {
                        numbers.Add(numbr);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(f);
                }
            }
            return $"{FormUniqueId}{(numbers.Count == 0 ? 0 : numbers.Max() + 1)}";
        }


        /// <summary>
        /// Errors are reported instead of thrown, so OpenForm still returns the form even if
        /// filling values fails.
        /// </summary>
        static void SetValuesInForm(Form form, string documentType, string documentreference, List<PickOrderMessangerDataItem> controls, string parentFormUID)
        {
            try
            {
                // Freezing stops the form from redrawing after each value is set. It is lifted in
                // the outer finally.
                form.Freeze(true);
                DataSource ds = form.DataSources;
                UserDataSources uds = ds.UserDataSources;
                UserDataSource baseFormUID = uds.Item(BaseFormUID);
                UserDataSource documentT = uds.Item(DocumentTypeUDS);
                UserDataSource documentRef = uds.Item(DocumentsReferenceUDS);
                Items items = form.Items;
                try
                {
                    baseFormUID.Value = parentFormUID;
                    documentT.Value = documentType;
                    documentRef.Value = documentreference;
                    foreach (var item in controls)
                    {
                        BoFormItemTypes type = item.FormItemType;
                        switch (type)
                        {
                            case BoFormItemTypes.it_CHECK_BOX:
                                Item controlCheckBox = items.Item(item.FormItemUID);
                                CheckBox UIcheckBox = controlCheckBox.Specific as CheckBox;
                                try
                                {
                                    // A check box starts checked only when its ValOn equals the
                                    // default value. Otherwise it is explicitly unchecked.
                                    UIcheckBox.Checked = (item.ValOn == item.DefaultValue);
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(UIcheckBox, controlCheckBox);

                                }
                                break;
                            case BoFormItemTypes.it_COMBO_BOX:
                                Item controlComboBox = items.Item(item.FormItemUID);
                                ComboBox UIcomboBox = (controlComboBox.Specific as ComboBox);
                                try
                                {
                                    // The default is looked up by key. If it is not a key, no
                                    // selection is made and the status bar lists the valid options
                                    // as "{Value (Id = Key)}", separated by commas.
                                    if (item.ValidValues.ContainsKey(item.DefaultValue))
                                        UIcomboBox.Select(item.DefaultValue, BoSearchKey.psk_ByValue);
                                    else
                                    {
                                        var message = Translation.GetTranslatedMessage("DORBEFEN_PickOrder_DocumentSerieSettingException", item.Caption, item.DefaultValue, string.Join(", ", item.ValidValues.Select(vv => $"{{{vv.Value} (Id = {vv.Key})}}")));
                                        ConnectionHolder.Application.StatusBar.SetText(message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                                    }
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(UIcomboBox, controlComboBox);

                                }
                                break;
                            case BoFormItemTypes.it_EDIT:
                            case BoFormItemTypes.it_EXTEDIT:
                                Item controlTxt = items.Item(item.FormItemUID);
                                EditText UIedttxt = (controlTxt.Specific as EditText);
                                try
                                {
                                    // Edit and extended edit fields simply take the default value
                                    // as text.
                                    UIedttxt.Value = item.DefaultValue;
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(UIedttxt, controlTxt);
                                }
                                break;
                        }
                    }
                }
                finally
                {
                    // Released in reverse order of acquisition. The form itself belongs to the
                    // caller.
                    Memory.ReleaseComObject(items, documentRef, documentT, baseFormUID, uds, ds);
                }
            }

            catch (Exception ex)
            {
                // The message appears in the status bar and is also passed to ExceptionHandler for
                // logging, with showMessage set.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, showMessage: true, ex: ex);
            }
            finally
            {
                // Runs even after an error, so the form is never left frozen.
                form.Freeze(false);
            }
        }

    }
}
