/*
 * Handles the item events of the vehicle inspection form in the SAP Business One UI API: it sizes
 * the form, fills default combo values when the form is activated, and keeps the inspected goods
 * receipt or delivery document in step with the form. Most handlers build an inspection document
 * through the factory, fill it from the form with LoadFromForm, change fields, and write it back
 * with LoadToForm. U_ObjType picks which choose-from-list the GRecTbx field opens and what the
 * GRCodLnk button links to, where "15" means deliveries and "20" means goods receipt POs. The
 * constructor creates formresizer, OnFormLoadAfter creates resizer, and the isInitResizing flag is
 * set on construction and load and cleared on resize. COM objects taken from events are released
 * in finally blocks.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;

using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.BaseObjects;
using CylaLia.Core.DI.BaseObjects.UI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Attributes;
using CylaLia.Core.Converters;
using CylaLia.Core.UI.Events.EventArguments;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using SAPbobsCOM;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspection.Helpers;
using CylaLia.ProcessForce.API.DbObjects;
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspection
{
    /// <summary>
    /// Bound to the user-defined form type DORBEFEN_VehInsp; HandleEvent repeats the same form-type
    /// check so events from other forms are ignored.
    /// </summary>
    [EnableEvent("DORBEFEN_VehInsp")]
    class VehicleInspectionEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Starts with a 490 by 750 default size, the same fallback OnFormLoadAfter uses, and makes
        /// the current size equal to the default before building the resize info.
        /// </summary>
        public VehicleInspectionEventHandler() : base()
        {
            isInitResizing = true;
            this.defaultFormHeight = 490;
            this.defaultFormWidth = 750;

            currentFormHeight = defaultFormHeight;
            currentFormWidth = defaultFormWidth;
            dataSelectorType = "";
            this.validatingControls = new List<string>();
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            List<IItemResizeInfo> resizeInfoItems = null;
            resizeInfoItems = new List<IItemResizeInfo>(1);
            // The item list is empty with capacity 1, so FormResizeInfo gets only the form layout
            // XML, found relative to the current working directory.
            this.formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\QualityControl\VehicleInspection\DORBEFEN_VehicleInspectionForm.xml", resizeInfoItems);
        }

        /// <summary>
        /// Handles only the goods receipt and delivery lists, and only when something was selected.
        /// Just the first selected row (index 0) is read: its DocNum goes to U_GRCode and its
        /// DocDate to U_Created. A DocDate that DateTime.Parse rejects throws, and the error is
        /// registered.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            { 
                ChooseFromListEvent cflEvent = itemEvent.CFL_Event;

                if (cflEvent.SelectedObjects != null && cflEvent.SelectedObjects.Rows.Count > 0)
                {
                    if (cflEvent.ChooseFromListUID == "CFL_GRPDoc" || cflEvent.ChooseFromListUID == "CFL_DlvDoc")
                    {
                        Form frm = itemEvent.CurrentForm;
                        IVehicleInspection inspection = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspection) as IVehicleInspection;
                        (inspection as UIUDOBean).LoadFromForm(frm);
                        // In find mode the fields hold search criteria, so they are not
                        // overwritten, but the form is still reloaded from the document below.
                        if (frm.Mode != BoFormMode.fm_FIND_MODE)
                        {
                            inspection.U_GRCode = cflEvent.SelectedObjects.GetValue("DocNum", 0).ToString();
                            inspection.U_Created = DateTime.Parse(cflEvent.SelectedObjects.GetValue("DocDate", 0).ToString());
                            inspection.SetDefaultSeries();
                        }
                        (inspection as UIUDOBean).LoadToForm(frm);
                        // For example, if a document is picked while the form is in OK mode, the
                        // form switches to update mode so the new values can be saved. Add and
                        // find modes keep their mode.
                        if(frm.Mode != BoFormMode.fm_ADD_MODE && frm.Mode != BoFormMode.fm_FIND_MODE)
                            frm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        /// <summary>
        /// Both combo branches are skipped in find mode. The outer finally releases frm whichever
        /// branch ran.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form frm = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "SeriesCmb" &&frm.Mode!=BoFormMode.fm_FIND_MODE)
                {
                    try
                    {
                        frm.Freeze(true);
                        IVehicleInspection inspection = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspection);
                        (inspection as UIUDOBean).LoadFromForm(frm);
                        EditText docNumTbx = frm.Items.Item("DocNumTbx").Specific as EditText;
                        // The series is read from the form through the inspection's LoadFromForm,
                        // and the next number for that series of this form type is shown in
                        // DocNumTbx.
                        int nextDocNumTbx = DocumentSeriesTools.GetNextDocumentNumber("DORBEFEN_VehInsp", inspection.Series);
                        docNumTbx.Value = nextDocNumTbx.ToString();
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        frm.Freeze(false);
                    }
                }
                if (itemEvent.ItemUID == "DocTypCmb" && frm.Mode != BoFormMode.fm_FIND_MODE)
                {
                    try
                    {
                        frm.Freeze(true);
                        IVehicleInspection inspection = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspection);
                        (inspection as UIUDOBean).LoadFromForm(frm);
                        // Changing the document type clears U_GRCode, so a code chosen under the
                        // earlier type does not stay on the form.
                        inspection.U_GRCode = "";
                        (inspection as UIUDOBean).LoadToForm(frm);  

                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        frm.Freeze(false);
                    }
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(frm);
            }
        }
        /// <summary>
        /// Reads the default height and width for the form from its XML layout. If either value is
        /// 0, or reading throws, both fall back to 490 by 750. For example, a height of 600 with a
        /// width of 0 still gives 490 by 750.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    int defaultHeight = RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/QualityControl/VehicleInspection/DORBEFEN_VehicleInspectionForm.xml"), "DORBEFEN_VehInsp_");
                    int defaultWidth = RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/QualityControl/VehicleInspection/DORBEFEN_VehicleInspectionForm.xml"), "DORBEFEN_VehInsp_");

                    if (defaultHeight == 0 || defaultWidth == 0)
                        this.resizer = new RectangleResizer(490, 750);
                    else
                        this.resizer = new RectangleResizer(defaultHeight, defaultWidth);

                }
                catch (Exception )
                {
                    this.resizer = new RectangleResizer(490, 750);
                }
                // Set again on every load. OnFormResizeAfter clears it.
                isInitResizing = true;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Runs before the list opens, so GRecTbx already points at the list that matches U_ObjType
        /// when it is shown. The form is frozen while the document is loaded from it.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
             try
            {
                if(itemEvent.ItemUID == "GRecTbx")
                {
                    Form frm = itemEvent.CurrentForm;
                    try
                    {
                        frm.Freeze(true);
                        IVehicleInspection inspection = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspection);
                        (inspection as UIUDOBean).LoadFromForm(frm);
                        SetChooseFromListInspectedDocument(frm, inspection.U_ObjType);
                       
                        // Unfreezing is done in the finally block, so the form is unfrozen even
                        // if loading fails.
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        frm.Freeze(false);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(frm);
                    }
                    
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Runs before the press is handled, so GRCodLnk already targets the object type matching
        /// U_ObjType when it opens the linked document.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

                       try
            {
                if(itemEvent.ItemUID == "GRCodLnk")
                {
                    Form frm = itemEvent.CurrentForm;
                    try
                    {
                        frm.Freeze(true);
                        IVehicleInspection inspection = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspection);
                        (inspection as UIUDOBean).LoadFromForm(frm);
                        SetLinkObjectTransactionDocument(frm, inspection.U_ObjType);
                       
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        frm.Freeze(false);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(frm);
                    }
                    
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Fills defaults only where a combo is still empty, so values the user chose are kept. An
        /// empty series combo gets its first entry. An empty document type combo gets its first
        /// entry and moves focus to GRecTbx, so the inspected document can be chosen next.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form frm = itemEvent.CurrentForm;
                ComboBox series = null; 
                ComboBox docSeries = null; 
                EditText lpbtGRDoc = null;

                try
                {
                    frm.Freeze(true);
                    series = frm.Items.Item("SeriesCmb").Specific;
                    if(String.IsNullOrWhiteSpace( series.Value))
                        series.Select(0,BoSearchKey.psk_Index);

                    docSeries = frm.Items.Item("DocTypCmb").Specific;
                    if (String.IsNullOrWhiteSpace(docSeries.Value))
                    {
                        docSeries.Select(0, BoSearchKey.psk_Index);
                        lpbtGRDoc = frm.Items.Item("GRecTbx").Specific;
                        lpbtGRDoc.Active = true;
                    }

                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    frm.Freeze(false);
                    // lpbtGRDoc stays null when the document type was already set, because GRecTbx
                    // is only fetched in the branch that fills the document type.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(lpbtGRDoc);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(docSeries);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(series);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(frm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }


        }
        /// <summary>
        /// Clears isInitResizing on every resize, then fetches the form again by its UID from the
        /// application. Resize runs only while the form is visible, and any error from it is
        /// ignored.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form frm = itemEvent.CurrentForm;

                try
                {
                    this.isInitResizing = false;
                    if (itemEvent.FormTypeEx == "DORBEFEN_VehInsp")
                    {
                        frm = base.application.Forms.Item(itemEvent.FormUID);
                        try
                        {
                            if (frm.VisibleEx)
                                this.formresizer.Resize(ref frm);
                        }
                        catch { }
                    }
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(frm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Accepts only events whose form type is DORBEFEN_VehInsp. This matches the EnableEvent
        /// attribute.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool result =  itemEvent.FormTypeEx == "DORBEFEN_VehInsp";
            return result ;
        }

        /// <summary>
        /// Sends object type "15" to the delivery list and "20" to the goods receipt PO list. These
        /// are the two list UIDs that OnChooseFromListAfter handles. Any other value leaves the
        /// field's current list unchanged.
        /// </summary>
        internal static void SetChooseFromListInspectedDocument(Form form, string objectType)
        {
            var grDocTbx = form.Items.Item("GRecTbx").Specific as EditText;
            switch(objectType)
            {
                case "15":
                grDocTbx.ChooseFromListUID = "CFL_DlvDoc";
                break;
                
                case "20":
                grDocTbx.ChooseFromListUID = "CFL_GRPDoc";
                break;

            }

        }

        /// <summary>
        /// Uses the same mapping as SetChooseFromListInspectedDocument, but for the link target.
        /// "15" opens delivery notes and "20" opens goods receipt POs, and any other value keeps
        /// the current target.
        /// </summary>
        internal static void SetLinkObjectTransactionDocument(Form form, string objectType)
        {
            var linkGrDocBtn = form.Items.Item("GRCodLnk").Specific as LinkedButton;
            switch(objectType)
            {
                case "15":
                linkGrDocBtn.LinkedObject = BoLinkedObject.lf_DeliveryNotes;
                break;
                
                case "20":
                linkGrDocBtn.LinkedObject = BoLinkedObject.lf_GoodsReceiptPO;
                break;

            }

        }
        }
}
