/*
 * Drives the vehicle inspection form, whose form type is "DORBEFEN_VehInsp". It fills the
 * inspection from a chosen delivery note or goods receipt PO, renumbers the document when the
 * series changes and clears the source code when the document type changes. It also points the
 * source-document choose-from-list and link button at the object type, picks default combo entries
 * on activation, and resizes the form. The handlers that edit data read the current form into a
 * new vehicle inspection object with LoadFromForm and write the changed values back with
 * LoadToForm. They freeze the form while they work, register errors instead of rethrowing, and
 * release COM references in finally blocks.
 */
using System;
using System.IO;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers.PriceChange;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API;


namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspection
{

    /// <summary>
    /// The form type given here is the same string that HandleEvent and OnFormResizeAfter compare
    /// against.
    /// </summary>
    [EnableEvent("DORBEFEN_VehInsp")]
    class VehicleInspectionEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Sets the starting size to 490 high by 750 wide, the same values OnFormLoadAfter falls
        /// back to when the form XML gives no usable size.
        /// </summary>
        public VehicleInspectionEventHandler()
            : base()
        {
            this.isInitResizing = true;
            this.defaultFormHeight = 490;
            this.defaultFormWidth = 750;
            this.currentFormHeight = 490;
            this.currentFormWidth = 750;
            this.dataSelectorType = "";
            this.validatingControls = new List<string>();
            InitializeFormResizeInfo();
        }

        /// <summary>
        /// Builds the resizer that OnFormResizeAfter uses from the form XML next to the working
        /// directory, with an empty item list. The list's capacity of one adds no entries.
        /// </summary>
        public void InitializeFormResizeInfo()
        {

            var formPath = Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\QualityControl\\VehicleInspection\\DORBEFEN_VehicleInspectionForm.xml";
            List<IItemResizeInfo> items = new List<IItemResizeInfo>(1);
            this.formresizer = new FormResizeInfo(formPath, items);

        }

        /// <summary>
        /// Runs after a row is chosen in either source-document list. It copies that document's
        /// number and date into the inspection and resets the series. Only row 0 is read, so any
        /// further selected rows are ignored.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent choosedEvent = itemEvent.CFL_Event;
            SAPbouiCOM.Form form = null;
            try
            {
                if (choosedEvent.SelectedObjects != null && choosedEvent.SelectedObjects.Rows.Count > 0)
                {
                    if (choosedEvent.ChooseFromListUID == "CFL_GRPDoc" || choosedEvent.ChooseFromListUID == "CFL_DlvDoc")
                    {
                        form = itemEvent.CurrentForm;

                        IVehicleInspection active = null;

                        active = (IVehicleInspection)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.udoVehicleInspection);
                        ((API.Core.UIUDOBean)active).LoadFromForm(form);

                        // In find mode nothing is copied, but LoadToForm below still writes the
                        // values it just loaded back onto the form.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                        {

                            active.U_GRCode = (choosedEvent.SelectedObjects.GetValue("DocNum", 0)).ToString();
                            // DateTime.Parse uses the current culture. If it fails, the catch
                            // below runs before LoadToForm, so the form keeps its earlier values.
                            active.U_Created = DateTime.Parse(choosedEvent.SelectedObjects.GetValue("DocDate", 0).ToString());
                            active.SetDefaultSeries();


                        }
                        ((API.Core.UIUDOBean)active).LoadToForm(form);

                        // Add and find modes are kept as is; any other mode is switched to update so the form
                        // registers the new source-document values as a change.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE && form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }

            }
            catch (Exception ex)
            {
                // Any failure while loading, parsing or writing back is reported here rather than
                // thrown to the event loop.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(choosedEvent);
            }


        }

        /// <summary>
        /// Reacts to two combos on the same event, testing each item ID in turn. Each branch has
        /// its own freeze, try and error report, and the outer finally releases the form once for
        /// both.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {

            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                // A series change in any mode except find writes the next number of the selected
                // series straight into DocNumTbx, without going through LoadToForm.
                if (itemEvent.ItemUID == "SeriesCmb" && form.Mode != BoFormMode.fm_FIND_MODE)
                {
                    try
                    {
                        form.Freeze(true);

                        IVehicleInspection active = (IVehicleInspection)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.udoVehicleInspection);
                        ((API.Core.UIUDOBean)active).LoadFromForm(form);
                        SAPbouiCOM.EditText docNumTbx = (SAPbouiCOM.EditText)form.Items.Item("DocNumTbx").Specific;

                        // The series is read from the form through the loaded object, so the
                        // number matches what the combo shows after the change.
                        var nextSeriesCode = DocumentSeriesTools.GetNextDocumentNumber("DORBEFEN_VehInsp", active.Series);                        
                        docNumTbx.Value = nextSeriesCode.ToString();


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

                // A change of document type empties the source-document code, so a code chosen
                // under the previous type is not kept beside the new one.
                if (itemEvent.ItemUID == "DocTypCmb" && form.Mode != BoFormMode.fm_FIND_MODE)
                {
                    try
                    {
                        form.Freeze(true);

                        IVehicleInspection active = (IVehicleInspection)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.udoVehicleInspection);
                        ((API.Core.UIUDOBean)active).LoadFromForm(form);

                        active.U_GRCode = "";

                        ((API.Core.UIUDOBean)active).LoadToForm(form);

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
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }

        }

        /// <summary>
        /// Reads the default height and width from the form XML using the "DORBEFEN_VehInsp_"
        /// prefix. If either comes back as 0, both are replaced: height 0 and width 800 gives a
        /// resizer of 490 by 750. An exception while reading gives the same fallback.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var defaultHeight =
                    RectangleResizer.GetDefaultHeight(
                        Path.Combine(Environment.CurrentDirectory,
                            "UI/Forms/Custom/QualityControl/VehicleInspection/DORBEFEN_VehicleInspectionForm.xml"),
                        "DORBEFEN_VehInsp_");
                var defaultWidth = RectangleResizer.GetDefaultWidth(
                        Path.Combine(Environment.CurrentDirectory,
                            "UI/Forms/Custom/QualityControl/VehicleInspection/DORBEFEN_VehicleInspectionForm.xml"),
                        "DORBEFEN_VehInsp_");
                if (defaultHeight == 0 || defaultWidth == 0)
                    resizer = new RectangleResizer(490, 750);
                else
                    resizer = new RectangleResizer(defaultHeight, defaultWidth);
            }
            catch (Exception)
            {
                resizer = new RectangleResizer(490, 750);
            }

            // Set back to true on every load. OnFormResizeAfter clears it on the first resize
            // event.
            isInitResizing = true;
        }

        /// <summary>
        /// Before the list on GRecTbx opens, it chooses which list to use from the inspection's
        /// object type. Other items pass through untouched, and the form is only fetched and
        /// released for GRecTbx.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "GRecTbx")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;

                try
                {
                    form.Freeze(true);

                    IVehicleInspection active = (IVehicleInspection)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.udoVehicleInspection);
                    ((API.Core.UIUDOBean)active).LoadFromForm(form);
                    // Only object types "15" and "20" change the list. Any other value leaves the
                    // list ID that was last set.
                    SetChooseFromListInspectedDocument(form, active.U_ObjType);
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Freeze(false) is reached on every path, including when this block fails.
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }

            }


        }

        /// <summary>
        /// Before the GRCodLnk link button opens its target, it sets the linked object to match the
        /// inspection's object type, so the link opens a delivery note or a goods receipt PO.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "GRCodLnk")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;

                try
                {
                    form.Freeze(true);

                    IVehicleInspection active = (IVehicleInspection)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.udoVehicleInspection);
                    ((API.Core.UIUDOBean)active).LoadFromForm(form);
                    SetLinkObjectTransactionDocument(form,active.U_ObjType);
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }

            }
        }

           
        /// <summary>
        /// When the form becomes active, an empty series combo gets its first entry. An empty
        /// document type combo also gets its first entry, and focus then moves to the
        /// source-document field.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            SAPbouiCOM.ComboBox docTypCmb = null;
            SAPbouiCOM.ComboBox seriesCmb = null;
            SAPbouiCOM.EditText grCodeTbx = null;

            try
            {
                form.Freeze(true);
                seriesCmb = (SAPbouiCOM.ComboBox)form.Items.Item("SeriesCmb").Specific;

                if (string.IsNullOrWhiteSpace(seriesCmb.Value))
                {
                    seriesCmb.Select(0, BoSearchKey.psk_Index);
                }

                docTypCmb = (SAPbouiCOM.ComboBox)form.Items.Item("DocTypCmb").Specific;
                if (string.IsNullOrWhiteSpace(docTypCmb.Value))
                {
                    docTypCmb.Select(0, BoSearchKey.psk_Index);
                    
                    // grCodeTbx is only assigned in this branch, so in other cases the finally
                    // block passes null to ReleaseComObject.
                    grCodeTbx = (SAPbouiCOM.EditText)form.Items.Item("GRecTbx").Specific;
                    grCodeTbx.Active = true;
                    
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The controls are released before the form that owns them.
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(grCodeTbx);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(docTypCmb);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(seriesCmb);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Clears the initial-resize flag and resizes only forms of this type that are visible.
        /// Errors from the resize itself are swallowed so that resizing never shows an error.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;

            try
            {
                isInitResizing = false;
                if (itemEvent.FormTypeEx == "DORBEFEN_VehInsp")
                {
                    // The form is looked up again by UID through the application, which replaces
                    // the reference taken from the event.
                    form = application.Forms.Item(itemEvent.FormUID);

                    try
                    {
                        if (form.VisibleEx == true)
                        {

                            formresizer.Resize(ref form);
                        }
                    }
                    catch
                    {
                    }
                }


            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);

            }

        }

        /// <summary>
        /// Returns true only when the event's form type equals "DORBEFEN_VehInsp".
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            bool retVal = false;

            retVal = itemEvent.FormTypeEx == "DORBEFEN_VehInsp";

            return retVal;

        }

        /// <summary>
        /// Maps the object type to a choose-from-list ID on GRecTbx: "15" gives CFL_DlvDoc and "20"
        /// gives CFL_GRPDoc. These are the only two list IDs that OnChooseFromListAfter copies
        /// values from.
        /// </summary>
        [Log]
        internal static void SetChooseFromListInspectedDocument(SAPbouiCOM.Form form, string objectType)
        {
            SAPbouiCOM.EditText grc = ((SAPbouiCOM.EditText)(form.Items.Item("GRecTbx").Specific));

            switch (objectType)
            {
                case "15": // delivery note
                    {
                        grc.ChooseFromListUID = "CFL_DlvDoc";
                        break;
                    }
                case "20":
                    {
                        // goods receipt PO
                        grc.ChooseFromListUID = "CFL_GRPDoc";
                        break;
                    }
            }
        }

        /// <summary>
        /// Gives the same two-way mapping for the GRCodLnk link button: "15" opens delivery notes
        /// and "20" opens goods receipt POs. Any other object type leaves the linked object as it
        /// was.
        /// </summary>
        [Log]
        internal static void SetLinkObjectTransactionDocument(SAPbouiCOM.Form form, string objectType)
        {
            SAPbouiCOM.LinkedButton grc = ((SAPbouiCOM.LinkedButton)(form.Items.Item("GRCodLnk").Specific));

            switch (objectType)
            {
                case "15": // delivery note
                    {
                        grc.LinkedObject = SAPbouiCOM.BoLinkedObject.lf_DeliveryNotes;
                        break;
                    }
                case "20":
                    {
                        // goods receipt PO

                        grc.LinkedObject = SAPbouiCOM.BoLinkedObject.lf_GoodsReceiptPO;
                        break;
                    }
            }
        }

    }
}
