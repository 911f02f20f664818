/*
 * Handles SAP Business One UI events for the vehicle inspection form whose type is
 * "DORBEFEN_VehInsp". HandleEvent filters events by that form type. Most handlers read the form
 * into an IVehicleInspection bean with LoadFromForm, change fields on the bean, and write it back
 * with LoadToForm. The document type field U_ObjType decides which choose-from-list the goods
 * receipt field uses and which object its link button opens: "15" picks the delivery variants and
 * "20" the goods receipt PO variants. Picking a source document copies its number and date into
 * the inspection, and changing the series refreshes the next document number. Form sizing uses the
 * inherited resizer fields, which are set in the constructor and again on form load.
 */
using System;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection;
using CylaLia.ProcessForce.API.Core;
using System.IO;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.DatabaseMetadata;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspection
{
    /// <summary>
    /// The form type string here is the same one HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_VehInsp")]
    class VehicleInspectionEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Sets both the default and the current size to 490 high by 750 wide. These match the
        /// fallback used in OnFormLoadAfter. Starts with no data selector and an empty list of
        /// validating controls.
        /// </summary>
        public VehicleInspectionEventHandler()
        {
            isInitResizing = true;

            defaultFormHeight = 490;
            defaultFormWidth = 750;

            currentFormHeight = 490;
            currentFormWidth = 750;

            dataSelectorType = "";
            validatingControls = new List<string>();

            InitializeFormResizeInfo();
        }

        /// <summary>
        /// The item list stays empty; the capacity of 1 only preallocates. The XML path is built
        /// from Environment.CurrentDirectory, so it depends on the process working directory.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            List<IItemResizeInfo> items = new List<IItemResizeInfo>(1);
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\QualityControl\VehicleInspection\DORBEFEN_VehicleInspectionForm.xml", items);
        }

        /// <summary>
        /// Acts only on the two source-document lists, which SetChooseFromListInspectedDocument
        /// assigns to GRecTbx. Only row 0 of the selection is used.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent oCFLE = ((ChooseFromListEvent)(itemEvent.CFL_Event));
                // A cancelled selection has null or zero rows, and the form is left unchanged.
                if (oCFLE.SelectedObjects != null && oCFLE.SelectedObjects.Rows.Count > 0)
                {
                    if (oCFLE.ChooseFromListUID == "CFL_GRPDoc" || oCFLE.ChooseFromListUID == "CFL_DlvDoc")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection.IVehicleInspection document = UdoFactoryClass.CreateDocument("", (ObjectTypes)VehicleInspectionUDO.ObjectType) as CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection.IVehicleInspection;
                        ((UIUDOBean)document).LoadFromForm(form);

                        // In find mode nothing is copied, but the bean is still written back to
                        // the form unchanged.
                        if (form.Mode != BoFormMode.fm_FIND_MODE)
                        {
                            document.U_GRCode = oCFLE.SelectedObjects.GetValue("DocNum", 0).ToString();
                            // DateTime.Parse uses the current culture. A value it cannot parse
                            // throws, and the catch below reports the error.
                            document.U_Created = DateTime.Parse(oCFLE.SelectedObjects.GetValue("DocDate", 0).ToString());
                            document.SetDefaultSeries();
                        }

                        ((UIUDOBean)document).LoadToForm(form);
                        // In add mode the form stays in add mode. In any other non-find mode it is
                        // switched to update mode, so the copied values count as a pending change.
                        if (form.Mode != BoFormMode.fm_ADD_MODE && form.Mode != BoFormMode.fm_FIND_MODE)
                        {
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Handles two combo boxes, each inside its own freeze/unfreeze block.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                // The next number comes from the series now in the bean, which LoadFromForm takes
                // from the form after the selection.
                if (itemEvent.ItemUID == "SeriesCmb" && form.Mode != BoFormMode.fm_FIND_MODE)
                {
                    try
                    {
                        form.Freeze(true);
                        CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection.IVehicleInspection document = UdoFactoryClass.CreateDocument("", (ObjectTypes)VehicleInspectionUDO.ObjectType) as CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection.IVehicleInspection;
                        ((UIUDOBean)document).LoadFromForm(form);
                        ((SAPbouiCOM.EditText)form.Items.Item("DocNumTbx").Specific).Value = DocumentSeriesTools.GetNextDocumentNumber("DORBEFEN_VehInsp", document.Series).ToString();
                    }
                    catch (Exception ex)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }

                // Clears the chosen source code. A code picked under one document type belongs to
                // the other type's list.
                if (itemEvent.ItemUID == "DocTypCmb" && form.Mode != BoFormMode.fm_FIND_MODE)
                {
                    try
                    {
                        form.Freeze(true);
                        CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection.IVehicleInspection document = UdoFactoryClass.CreateDocument("", (ObjectTypes)VehicleInspectionUDO.ObjectType) as CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection.IVehicleInspection;
                        ((UIUDOBean)document).LoadFromForm(form);
                        document.U_GRCode = "";
                        ((UIUDOBean)document).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            finally
            {
                // The form COM object is released once, after both branches have run.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Reads the default size for the "DORBEFEN_VehInsp_" prefix from the form XML. If either
        /// value is zero, or reading throws, it uses 490 by 750. For example, a height of 0 with a
        /// width of 800 still gives 490 by 750.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            int defaultheight;
            int defaultwidth;
            try
            {
                defaultheight = RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, @"UI/Forms/Custom/QualityControl/VehicleInspection/DORBEFEN_VehicleInspectionForm.xml"), "DORBEFEN_VehInsp_");
                defaultwidth = RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory, @"UI/Forms/Custom/QualityControl/VehicleInspection/DORBEFEN_VehicleInspectionForm.xml"), "DORBEFEN_VehInsp_");

                if (defaultheight == 0 || defaultwidth == 0)
                    resizer = new RectangleResizer(490, 750);
                else
                    resizer = new RectangleResizer(defaultheight, defaultwidth);
            }
            catch (Exception)
            {
                resizer = new RectangleResizer(490, 750);
            }
            // Marks the next resize as an initial one. OnFormResizeAfter clears this flag.
            isInitResizing = true;
        }

        /// <summary>
        /// Before the list opens on GRecTbx, switches its choose-from-list to match the document
        /// type currently on the form.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "GRecTbx")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IVehicleInspection document = UdoFactoryClass.CreateDocument("", (ObjectTypes)VehicleInspectionUDO.ObjectType) as IVehicleInspection;
                    ((UIUDOBean)document).LoadFromForm(form);

                    SetChooseFromListInspectedDocument(form, document.U_ObjType);
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally { form.Freeze(false); CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form); }
            }
        }
        /// <summary>
        /// Before the link arrow acts, points GRecTbx's link button at the object that matches the
        /// document type, so it opens a delivery or a goods receipt PO.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "GRCodLnk")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IVehicleInspection document = UdoFactoryClass.CreateDocument("", (ObjectTypes)VehicleInspectionUDO.ObjectType) as IVehicleInspection;
                    ((UIUDOBean)document).LoadFromForm(form);

                    SetLinkObjectTransactionDocument(form, document.U_ObjType);
                    form.Freeze(false);
                }
                catch { }
                finally { CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form); }
            }
        }
        /// <summary>
        /// When the form is activated, fills empty combos with their first entry.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = null;
            SAPbouiCOM.ComboBox seriesComboBox = null, doctypCombobox = null;
            SAPbouiCOM.EditText grecEditText = null;
            form = itemEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                seriesComboBox = ((SAPbouiCOM.ComboBox)(form.Items.Item("SeriesCmb").Specific));
                // A series already chosen, for example on a loaded document, is kept.
                if (string.IsNullOrWhiteSpace(seriesComboBox.Value))
                {
                    seriesComboBox.Select(0, BoSearchKey.psk_Index);
                }
                doctypCombobox = ((SAPbouiCOM.ComboBox)(form.Items.Item("DocTypCmb").Specific));
                // Focus moves to GRecTbx only when the document type had to be defaulted, so
                // grecEditText may still be null when the finally block runs.
                if (string.IsNullOrWhiteSpace(doctypCombobox.Value))
                {
                    doctypCombobox.Select(0, BoSearchKey.psk_Index);
                    grecEditText = ((SAPbouiCOM.EditText)(form.Items.Item("GRecTbx").Specific));
                    grecEditText.Active = true;
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally { form.Freeze(false); CylaLia.Core.DI.Tools.Memory.ReleaseComObject(grecEditText); CylaLia.Core.DI.Tools.Memory.ReleaseComObject(doctypCombobox); CylaLia.Core.DI.Tools.Memory.ReleaseComObject(seriesComboBox); CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form); }
        }
        /// <summary>
        /// Any resize after the first marks initial sizing as finished.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                isInitResizing = false;
                if (itemEvent.FormTypeEx == "DORBEFEN_VehInsp")
                {
                    // Looks up the form again by its UID through the application.
                    form = application.Forms.Item(itemEvent.FormUID);
                    try
                    {
                        // Hidden forms are not resized, and errors from the resizer are ignored.
                        if (form.VisibleEx)
                            formresizer.Resize(ref form);
                    }
                    catch { }
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Returns true only for the vehicle inspection form type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_VehInsp";
        }

        /// <summary>
        /// Maps the object type to a list: "15" gives CFL_DlvDoc and "20" gives CFL_GRPDoc. Any
        /// other value, including null, leaves the current list in place.
        /// </summary>
        internal static void SetChooseFromListInspectedDocument(SAPbouiCOM.Form form, string objectType)
        {
            SAPbouiCOM.EditText edit = form.Items.Item("GRecTbx").Specific as SAPbouiCOM.EditText;
            switch (objectType)
            {
                case "15":
                    edit.ChooseFromListUID = "CFL_DlvDoc";
                    break;
                case "20":
                    edit.ChooseFromListUID = "CFL_GRPDoc";
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Uses the same mapping as the list selection, so a code picked from the delivery list
        /// opens delivery notes and one picked from the goods receipt PO list opens goods receipts
        /// PO. Other values leave the link unchanged.
        /// </summary>
        internal static void SetLinkObjectTransactionDocument(SAPbouiCOM.Form form, string objectType)
        {
            SAPbouiCOM.LinkedButton lkbut = form.Items.Item("GRCodLnk").Specific as SAPbouiCOM.LinkedButton;
            switch (objectType)
            {
                case "15":
                    lkbut.LinkedObject = BoLinkedObject.lf_DeliveryNotes;
                    break;
                case "20":
                    lkbut.LinkedObject = BoLinkedObject.lf_GoodsReceiptPO;
                    break;
                default:
                    break;
            }
        }
    }
}
