/*
 * Handles SAP Business One UI events for the "DORBEFEN_VehInsp" vehicle inspection form. Most
 * handlers read the form into an IVehicleInspection document with LoadFromForm, change fields on
 * it, and write it back with LoadToForm. The document's U_ObjType decides which choose-from-list
 * the "GRecTbx" field opens and which object the "GRCodLnk" link opens: "15" means delivery notes
 * and "20" means goods receipt PO. Resizing relies on two objects: a FormResizeInfo built in the
 * constructor from the form XML, and a RectangleResizer built on form load from sizes read from
 * that same XML. Handlers that fetch the form release their COM references in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CylaLia.Core.Attributes;
using CylaLia.Core.DI.Texts;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection;
using CylaLia.ProcessForce.API.Globals;
using CylaLia.ProcessForce.UI.Events.Helpers;

using CylaLia.ProcessForce.UI.Exceptions;
using SAPbouiCOM;
using Tools = CylaLia.Core.DI.Tools;



namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspection
{
    /// <summary>
    /// Docuemnt Handler Class of 'DORBEFEN_VehInsp'
    /// </summary>
    [EnableEvent("DORBEFEN_VehInsp")] 
    [PostSharp.Patterns.Diagnostics.Log(AttributeTargetMemberAttributes = PostSharp.Patterns.Diagnostics.MulticastAttributes.Protected | PostSharp.Patterns.Diagnostics.MulticastAttributes.Private)]
    internal class VehicleInspectionEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public VehicleInspectionEventHandler()
        {
            // The form starts with a default size of 490 by 750, the same size OnFormLoadAfter
            // falls back to; isInitResizing stays true until OnFormResizeAfter sets it to false.
            isInitResizing = true;
            defaultFormHeight = 490;
            defaultFormWidth = 750;
            currentFormHeight = 490;
            currentFormWidth = 750;
            dataSelectorType = "";
            // Starts empty; nothing in this handler adds controls to it.
            validatingControls = new List<string>();
            // Called here so that formresizer already exists before the first resize event reaches
            // OnFormResizeAfter.
            InitializeFormResizeInfo();
        }

        /// <summary>
        /// Init data for form resizer
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            // The list is created empty with capacity 1, so no item-specific resize rules are
            // passed in; the resizer gets only the form XML path.
            List<IItemResizeInfo> itemsResizingInfo = new List<IItemResizeInfo>(1);
            // Built from the process working directory using backslashes; OnFormLoadAfter points
            // at the same file with Path.Combine and forward slashes.
            string xmlPath = Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\QualityControl\\VehicleInspection\\DORBEFEN_VehicleInspectionForm.xml";
            formresizer = new FormResizeInfo(xmlPath, itemsResizingInfo);
        }

        /// <summary>
        /// Method executed after choose from list in a form for a specified object.
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="itemEvent"></param>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Declared outside the try so the finally block can release it; it stays null when
            // nothing was selected or another list fired, and then nothing is released.
            Form form = null;
            try
            {
                ChooseFromListEvent oCFLEvent = (ChooseFromListEvent)itemEvent.CFL_Event;

                // A cancelled list returns no selected rows, so the form is left untouched.
                if (oCFLEvent.SelectedObjects != null && oCFLEvent.SelectedObjects.Rows.Count > 0)
                {
                    // Only the two lists for the inspected source document, deliveries and goods
                    // receipts, are handled here.
                    if (oCFLEvent.ChooseFromListUID == "CFL_GRPDoc"
                    || oCFLEvent.ChooseFromListUID == "CFL_DlvDoc")
                    {
                        form = itemEvent.CurrentForm;
                        // The form is loaded into a fresh document first, so every other field is
                        // written back with its current value when LoadToForm runs.
                        IVehicleInspection oDocument = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.otDORBEFEN_VehInsp) as IVehicleInspection;

                        (oDocument as API.Core.UIUDOBean).LoadFromForm(form);

                        // In find mode the selection is not copied into the document, but the
                        // document is still written back to the form.
                        if (form.Mode != BoFormMode.fm_FIND_MODE)
                        {
                            // Only row 0 is used, even if several rows were chosen. If DocDate
                            // cannot be parsed, DateTime.Parse throws, and the catch below reports
                            // the error with the form left as it was.
                            oDocument.U_GRCode = oCFLEvent.SelectedObjects.GetValue("DocNum",0).ToString();
                            oDocument.U_Created = DateTime.Parse(oCFLEvent.SelectedObjects.GetValue("DocDate", 0).ToString());
                            oDocument.SetDefaultSeries();
                        }

                        (oDocument as API.Core.UIUDOBean).LoadToForm(form);


                        // Touching an existing inspection must move it to update mode or the
                        // changes would not be saved; add mode is kept so a new record is still
                        // created, and find mode is kept so the search is not lost.
                        if (form.Mode != BoFormMode.fm_ADD_MODE && form.Mode != BoFormMode.fm_FIND_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                    }

                }
            }
            catch (Exception oEx)
            {
                // Any failure in this handler is reported through RegisterError with the original
                // exception instead of being rethrown to the UI.
                ExceptionHandler.RegisterError(oEx.Message, true, oEx);
            }
            finally
            {
                if (form != null)
                    Tools.Memory.ReleaseComObject(form);
            }
        }


        /// <summary>
        /// Method executed after combo selection in a form for a specified object.
        /// </summary>
        /// <param name="FormUID">Filled by application</param>
        /// <param name="itemEvent">Filled by application</param> 
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Fetched once for both combo branches and released in the outer finally, whichever
            // branch runs.
            Form form = itemEvent.CurrentForm;
            {
                try
                {
                    // A new series has its own numbering, so the document number box is refilled
                    // from that series.
                    if (itemEvent.ItemUID == "SeriesCmb" && (form.Mode != BoFormMode.fm_FIND_MODE))
                    {
                        try
                        {
                            // Freezing stops repaints while the form is read and written; the
                            // inner finally unfreezes it even if the lookup throws.
                            form.Freeze(true);
                            IVehicleInspection oDocument = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.otDORBEFEN_VehInsp) as IVehicleInspection;
                            (oDocument as API.Core.UIUDOBean).LoadFromForm(form);

                            EditText controlDocNum = form.Items.Item("DocNumTbx").Specific as EditText;
                            // oDocument.Series comes from the form just loaded, so the newly
                            // selected series drives the next-number lookup.
                            var topDocNum = DocumentSeriesTools.GetNextDocumentNumber("DORBEFEN_VehInsp", oDocument.Series);
                            controlDocNum.Value = topDocNum.ToString();
                        }
                        catch (Exception oEx)
                        {
                            ExceptionHandler.RegisterError(oEx.Message, true, oEx);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }

                    // Changing the document type clears U_GRCode, because a code picked for the
                    // previous type would point at the wrong kind of document.
                    if (itemEvent.ItemUID == "DocTypCmb" && (form.Mode != BoFormMode.fm_FIND_MODE))
                    {
                        try
                        {
                            form.Freeze(true);
                            var oDocument = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.otDORBEFEN_VehInsp) as IVehicleInspection;
                            (oDocument as API.Core.UIUDOBean).LoadFromForm(form);
                            oDocument.U_GRCode = "";

                            (oDocument as API.Core.UIUDOBean).LoadToForm(form);
                        }
                        catch (Exception oEx)
                        {
                            ExceptionHandler.RegisterError(oEx.Message, true, oEx);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }

                }
                finally
                {
                    Tools.Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Method executed after form loading (form opening).
        /// Used to set up the form resizer.
        /// </summary>
        /// <param name="FormUID">Filled by application</param>
        /// <param name="itemEvent">Filled by application</param> 
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Width and height are read separately from the form XML, using the
                // "DORBEFEN_VehInsp_" prefix.
                int defHeight = Helpers.RectangleResizer.GetDefaultHeight($"{Path.Combine(Environment.CurrentDirectory, $@"UI/Forms/Custom/QualityControl/VehicleInspection/DORBEFEN_VehicleInspectionForm.xml")}", "DORBEFEN_VehInsp_");
                int defWidth = Helpers.RectangleResizer.GetDefaultWidth($"{Path.Combine(Environment.CurrentDirectory, $@"UI/Forms/Custom/QualityControl/VehicleInspection/DORBEFEN_VehicleInspectionForm.xml")}", "DORBEFEN_VehInsp_");
                // A zero in either dimension is treated as unreadable, and the 490 by 750 defaults
                // are used; for example, a height of 0 with a width of 800 still gives 490 by 750.
                if (defHeight == 0 || defWidth == 0)
                {
                    this.resizer = new Helpers.RectangleResizer(490, 750);
                }
                else
                {
                    this.resizer = new Helpers.RectangleResizer(defHeight, defWidth);
                }
            }
            catch (Exception)
            {

                // Any failure while reading the XML also falls back to the default size, so
                // resizer is always set after form load.
                this.resizer = new Helpers.RectangleResizer(490, 750);
            }
            // Set back to true on each load; the next OnFormResizeAfter clears it again.
            isInitResizing = true;
        }


        /// <summary>
        /// Method executed before form choose from list.
        /// </summary>
        /// <param name="FormUID">Filled by application</param>
        /// <param name="itemEvent">Filled by application</param> 
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs only for the inspected document field, just before its list opens.
            if (itemEvent.ItemUID == "GRecTbx")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IVehicleInspection oDocument = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.otDORBEFEN_VehInsp) as IVehicleInspection;

                    (oDocument as API.Core.UIUDOBean).LoadFromForm(form);

                    // Points the field at the list that matches the chosen type before it opens;
                    // for example, U_ObjType "20" selects CFL_GRPDoc.
                    SetChooseFromListInspectedDocument(form, oDocument.U_ObjType);
                    form.Freeze(false);
                }
                catch
                { }
                finally
                {
                    Tools.Memory.ReleaseComObject(form);
                }
            }
        }
        /// <summary>
        /// Method executed before form item is pressed.
        /// </summary>
        /// <param name="FormUID">Filled by application</param>
        /// <param name="itemEvent">Filled by application</param> 
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs before the link arrow is pressed, so the link target is set before the UI
            // follows it.
            if (itemEvent.ItemUID == "GRCodLnk")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IVehicleInspection oDocument = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.otDORBEFEN_VehInsp) as IVehicleInspection;

                    (oDocument as API.Core.UIUDOBean).LoadFromForm(form);

                    // For example, U_ObjType "15" makes the link open a delivery note.
                    SetLinkObjectTransactionDocument(form, oDocument.U_ObjType);
                    form.Freeze(false);
                }
                catch
                { }
                finally
                {
                    Tools.Memory.ReleaseComObject(form);
                }
            }
        }


        /// <summary>
        /// Method executed after activate form.
        /// </summary>
        /// <param name="FormUID">Filled by application</param>
        /// <param name="itemEvent">Filled by application</param> 
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The controls are declared outside the try so the finally block can release whichever
            // of them were obtained.
            Form form = itemEvent.CurrentForm;
            ComboBox seriesComboBox = null, docTypeComboBox = null;
            EditText docNumTextBox = null;
            try
            {
                form.Freeze(true);
                seriesComboBox = form.Items.Item("SeriesCmb").Specific;
                // An empty series combo gets its first entry, selected by index 0.
                if (String.IsNullOrWhiteSpace(seriesComboBox.Value))
                    seriesComboBox.Select(0, BoSearchKey.psk_Index);

                docTypeComboBox = form.Items.Item("DocTypCmb").Specific;
                // An empty document type combo is set to its first entry, and focus moves to the
                // document number field so the user can enter it next.
                if (String.IsNullOrWhiteSpace(docTypeComboBox.Value))
                {
                    docTypeComboBox.Select(0, BoSearchKey.psk_Index);
                    docNumTextBox = form.Items.Item("GRecTbx").Specific;
                    docNumTextBox.Active = true;
                }

                form.Freeze(false);
            }
            catch
            {
            }
            finally
            {
                // The child controls are released before the form they came from.
                Tools.Memory.ReleaseComObject(docNumTextBox);
                Tools.Memory.ReleaseComObject(docTypeComboBox);
                Tools.Memory.ReleaseComObject(seriesComboBox);
                Tools.Memory.ReleaseComObject(form);
            }
        }


        /// <summary>
        /// Method executed after resize form.
        /// </summary>
        /// <param name="FormUID">Filled by application</param>
        /// <param name="itemEvent">Filled by application</param> 
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            {
                try
                {
                    // The first resize event clears the flag that the constructor and
                    // OnFormLoadAfter set.
                    this.isInitResizing = false;
                    // VehInsp
                    if (itemEvent.FormTypeEx == "DORBEFEN_VehInsp")
                    {
                        // Releases the first reference and fetches the form again by its ID; the
                        // second one is released below.
                        Tools.Memory.ReleaseComObject(form);
                        // The reference from the event is released above and the form is fetched
                        // again by its UID through the application's form collection.
                        form = this.application.Forms.Item(itemEvent.FormUID);
                        try
                        {
                            // Hidden forms are skipped, and any error raised by Resize is ignored.
                            if (form.VisibleEx)
                            {
                                this.formresizer.Resize(ref form);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                finally
                {
                    Tools.Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Method executed when some event handled in the system.
        /// </summary>
        /// <param name="itemEvent">Filled by application</param>
        /// <returns>True - if the form is a VehInsp</returns>
        [PostSharp.Patterns.Diagnostics.Log(AttributeTargetElements = PostSharp.Patterns.Diagnostics.MulticastTargets.Method, AttributeTargetMemberAttributes = PostSharp.Patterns.Diagnostics.MulticastAttributes.Public)]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only for events from the vehicle inspection form type, and false for
            // every other form.
            return itemEvent.FormTypeEx == "DORBEFEN_VehInsp";

        }

        /// <summary>
        /// Maps the document object type to the list UID on "GRecTbx": "15" gives CFL_DlvDoc and
        /// "20" gives CFL_GRPDoc.
        /// </summary>
        internal static void SetChooseFromListInspectedDocument(SAPbouiCOM.Form form, string objectType)
        {
            EditText button = form.Items.Item("GRecTbx").Specific as EditText;

            switch (objectType)
            {
                case "15":
                    button.ChooseFromListUID = "CFL_DlvDoc";
                    break;
                case "20":
                    button.ChooseFromListUID = "CFL_GRPDoc";
                    break;
                default:
                    // Any other type, including an empty one, leaves the field's current list
                    // unchanged.
                    return;
            }
        }

        /// <summary>
        /// Sets the object that "GRCodLnk" opens: "15" gives delivery notes and "20" gives goods
        /// receipt PO.
        /// </summary>
        internal static void SetLinkObjectTransactionDocument(SAPbouiCOM.Form form, string objectType)
        {
            LinkedButton linkedButton = form.Items.Item("GRCodLnk").Specific as LinkedButton;

            switch (objectType)
            {
                case "15":
                    linkedButton.LinkedObject = BoLinkedObject.lf_DeliveryNotes;
                    break;
                case "20":
                    linkedButton.LinkedObject = BoLinkedObject.lf_GoodsReceiptPO;
                    break;
                default:
                    // Any other type leaves the link's current target unchanged.
                    return;
            }
        }


    }
}
