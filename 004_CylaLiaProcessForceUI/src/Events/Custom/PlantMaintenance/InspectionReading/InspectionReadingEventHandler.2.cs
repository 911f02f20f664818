/*
 * Reacts to SAP Business One UI events on inspection reading forms, the form type that HandleEvent
 * accepts, and keeps the on-screen record consistent after list choices, validations and button
 * presses. Most handlers follow one sequence: create an IInspectionReading through the factory,
 * LoadFromForm to pick up the current screen values, change fields or call a document method, then
 * LoadToForm to write them back and switch an OK-mode form to update mode. The choose-from-list
 * before handler narrows or cancels the standard lists. For aspect points it opens a separate data
 * selector form instead and records the list UID in DataSelectorType, which OnDataSelectionAfter
 * later reads to apply the returned row. COM objects taken from the form or event are passed to
 * Memory.ReleaseComObject in finally blocks, and the form is frozen around writes that touch
 * several fields.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading
{
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;
    using CylaLia.Core.UI.Tools.DataSelector;
    using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
    using CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading;
    using CylaLia.ProcessForce.API.Enumerators;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
    using SAPbouiCOM;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The attribute carries the same form type string that HandleEvent tests for, so the two
    /// strings are kept equal here.
    /// </summary>
    [EnableEvent("DORBEFEN_InspRead")]
    internal class InspectionReadingEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Lists the item UIDs whose validate events OnValidateAfter acts on. Only ValueTbx and
        /// AspPntTbx have a case in that switch, so SeriesCmb and MiCodeTbx pass the filter but
        /// then fall through to the default branch.
        /// </summary>
        public InspectionReadingEventHandler() : base()
        {
            this.ItemsToValidate = new List<string>(1);
            this.ItemsToValidate.Add("SeriesCmb");
            this.ItemsToValidate.Add("MiCodeTbx");
            this.ItemsToValidate.Add("ValueTbx");
            this.ItemsToValidate.Add("AspPntTbx");
        }

        /// <summary>
        /// Runs before a choose-from-list opens. Depending on the list UID it restricts the list
        /// with conditions, cancels it with a status message through SetBubbleEvent(false), or
        /// replaces it with the data selector form.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = null;
            ChooseFromListEvent choseEvent = null;
            ChooseFromListCollection cflCollection = null;
            try
            {
                form = itemEvent.CurrentForm;
                choseEvent = itemEvent.CFL_Event;
                cflCollection = form.ChooseFromLists;
                // The reading is built from the form once, up front, so U_MICode reflects what is
                // on screen, including unsaved edits, for every case below.
                IInspectionReading udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_InspectionReading);
                ((API.Core.UIUDOBean)udo).LoadFromForm(form);
                switch (choseEvent.ChooseFromListUID)
                {
                    case "CFLMICodes":
                        {
                            // DataSelectorType is recorded here too, although OnDataSelectionAfter
                            // only acts when it holds "CFL_AspectPoints".
                            this.DataSelectorType = choseEvent.ChooseFromListUID;
                            ChooseFromList cfl = cflCollection.Item(choseEvent.ChooseFromListUID);
                            List<string> miCodes = PlantMaintenanceTools.GetData(InspectionReadingResources.GetMiCodesNotInterhited, true);
                            // With no codes available the list is cancelled instead of being
                            // opened unfiltered. The list object is released inside this branch
                            // because this case has no finally of its own.
                            if (miCodes.Count == 0)
                            {
                                SetBubbleEvent(false);
                                StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoMiCodesAvailable");
                                Memory.ReleaseComObject(cfl);
                                break;
                            }

                            // GetConditions turns the code list into conditions on the "Code"
                            // column, so the list offers only the codes returned by the query.
                            cfl.SetConditions(PlantMaintenanceTools.GetConditions(miCodes, "Code"));
                            Memory.ReleaseComObject(cfl);
                            break;
                        }

                    // Maintenance orders are looked up per MI code, so the list is refused until
                    // an MI code is on the form. The finally releases the list object on all three
                    // exits: the two early breaks and the normal path.
                    case "CFLMainOrders":
                        {
                            ChooseFromList cfl = cflCollection.Item(choseEvent.ChooseFromListUID);
                            try
                            {
                                if (string.IsNullOrEmpty(udo.U_MICode))
                                {
                                    SetBubbleEvent(false);
                                    StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_FirstYouNeedToSelectMICode");
                                    // A break inside the try leaves the switch, and the finally
                                    // below still runs first.
                                    break;
                                }

                                // The query is filtered by the current MI code. The message for an
                                // empty result is given that code as an argument so the user sees
                                // which item has no orders.
                                List<string> maintenanceOrders = PlantMaintenanceTools.GetData(InspectionReadingResources.GetMaintenanceOrders, udo.U_MICode, true);
                                if (maintenanceOrders.Count == 0)
                                {
                                    SetBubbleEvent(false);
                                    StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoMaintenanceOrdersInReleaseStatus", udo.U_MICode);
                                    break;
                                }

                                // Orders are matched on "DocEntry", the same column that
                                // OnChooseFromListAfter reads back from the selection.
                                cfl.SetConditions(PlantMaintenanceTools.GetConditions(maintenanceOrders, "DocEntry"));
                            }
                            finally
                            {
                                Memory.ReleaseComObject(cfl);
                            }

                            break;
                        }

                    // Aspect points also require an MI code. When one is present the standard list
                    // is always suppressed, and the DataSelector form is shown in its place.
                    case "CFL_AspectPoints":
                        {
                            if (string.IsNullOrEmpty(udo.U_MICode))
                            {
                                SetBubbleEvent(false);
                                StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_FirstYouNeedToSelectMICode");
                                break;
                            }

                            // Stored so that OnDataSelectionAfter, which runs later on this
                            // handler, knows which field the returned row belongs to.
                            this.DataSelectorType = choseEvent.ChooseFromListUID;
                            try
                            {
                                // The static DataSelectorForm settings are filled in before
                                // LoadForm, which uses them to build the selector.
                                DataSelectorForm.FormUid = FormUID;
                                // Single quotes in the MI code are doubled before the code is
                                // formatted into the query text; for example A'1 becomes A''1.
                                DataSelectorForm.DataTable = string.Format(MaintainableItem.MaintainableItemQueries.GetCurrentMIAspectPoints, EscapeSqlLiteral(udo.U_MICode));
                                DataSelectorForm.Title = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AspectPoints_DataSelectorTitle");
                                // Three translated column captions are supplied, for code,
                                // description and unit of measure.
                                DataSelectorForm.GridCaptions = new string[] { Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AspectPoints_DataSelector_CodeColumn"),
                                Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AspectPoints_DataSelector_DescriptionColumn"),
                                Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AspectPoints_DataSelector_UomColumn")};
                                DataSelectorForm.GridVisibles = new bool[] { true, true };
                                FormDispatcher.Dispatch("DataSelector").LoadForm();
                            }
                            finally
                            {
                                // Placed in finally so the standard list stays suppressed even
                                // when loading the selector form throws.
                                SetBubbleEvent(false);
                            }

                            break;
                        }

                    // Other list UIDs, such as the template order and checkpoint lists handled
                    // after selection, open with whatever conditions the form already defines.
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                // Released in every outcome, including after a rethrow. The list objects taken in
                // the cases are released separately, where they are used.
                Memory.ReleaseComObject(choseEvent);
                Memory.ReleaseComObject(cflCollection);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs after a choice is made and copies values from the first selected row into the
        /// reading. Any further selected rows are ignored.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = null;
            ChooseFromListEvent choseEvent = null;
            SAPbouiCOM.DataTable dt = null;
            SAPbouiCOM.DataRows rows = null;
            try
            {
                form = itemEvent.CurrentForm;
                choseEvent = itemEvent.CFL_Event;
                dt = choseEvent.SelectedObjects;
                // In find mode the selection is left to the standard behaviour and the reading is
                // not touched.
                if (form.Mode != BoFormMode.fm_FIND_MODE)
                {
                    if (dt != null)
                    {
                        rows = dt.Rows;
                        // Nothing is written when the list closes with no selection.
                        if (rows.Count > 0)
                        {
                            try
                            {
                                // The freeze stops repainting while LoadToForm writes many fields.
                                // The matching unfreeze is in the finally below.
                                form.Freeze(true);
                                IInspectionReading udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass
                                    .CreateDocument("", API.Core.ObjectTypes.DORBEFEN_InspectionReading);
                                ((API.Core.UIUDOBean)udo).LoadFromForm(form);
                                switch (choseEvent.ChooseFromListUID)
                                {
                                    case "CFLMICodes":
                                        {
                                            string code = dt.GetValue("Code", 0).ToString();
                                            if (!string.IsNullOrEmpty(code))
                                            {
                                                // A new MI code clears the aspect point and unit of
                                                // measure, because aspect points are picked per MI
                                                // code through GetCurrentMIAspectPoints. It also
                                                // puts the status back to Open.
                                                udo.U_MICode = code;
                                                udo.U_AspectPointId = "";
                                                udo.U_UoM = "";
                                                udo.U_Status = InspectionReadingStatus.Open;
                                                ((API.Core.UIUDOBean)udo).LoadToForm(form);
                                                // An OK-mode form is switched to update mode so the
                                                // change can be saved. Add-mode and update-mode
                                                // forms keep their mode.
                                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                            }
                                        }
                                        break;

                                    case "CFLMainOrders":
                                        {
                                            // The order is identified by its DocEntry, which is
                                            // what the CFLMainOrders conditions are built on.
                                            string code = dt.GetValue("DocEntry", 0).ToString();
                                            if (!string.IsNullOrEmpty(code))
                                            {
                                                udo.U_MaintenanceOrder = code;
                                                ((API.Core.UIUDOBean)udo).LoadToForm(form);
                                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                            }
                                        }
                                        break;

                                    case "CFLTempMainOrders":
                                        {
                                            string code = dt.GetValue("Code", 0).ToString();
                                            if (!string.IsNullOrEmpty(code))
                                            {
                                                // Choosing a template order also sets U_Critical to
                                                // the string "NO".
                                                udo.U_Critical = "NO";
                                                udo.U_TemplateMainOrder = code;
                                                ((API.Core.UIUDOBean)udo).LoadToForm(form);
                                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                            }
                                        }
                                        break;

                                    // A checkpoint brings several of its own fields with it, and
                                    // each column is read from row 0 before the code is checked.
                                    case "CFLCheckpoints":
                                        {
                                            string code = dt.GetValue("Code", 0).ToString();
                                            string mo = dt.GetValue("U_CheckScope", 0).ToString();
                                            string type = dt.GetValue("U_Type", 0).ToString();
                                            string requiredentry = dt.GetValue("U_RequiredEntry", 0).ToString();
                                            string done = dt.GetValue("U_Done", 0).ToString();
                                            string followup = dt.GetValue("U_FollowUp", 0).ToString();
                                            string memo = dt.GetValue("U_MemoFollowUp", 0).ToString();
                                            string micode = dt.GetValue("U_MICode", 0).ToString();
                                            string tmo = dt.GetValue("U_TemplateMainOrder", 0).ToString();
                                            dynamic tmostatus = dt.GetValue("U_MainOrderStatus", 0).ToString();
                                            string tmopriority = dt.GetValue("U_MainOrderPriority", 0).ToString();
                                            // When the code is empty, none of the values read
                                            // above are applied.
                                            if (!string.IsNullOrEmpty(code))
                                            {
                                                udo.U_CheckCode = code;
                                                udo.U_CheckScope = mo;
                                                // Only the exact value "Y" maps to Yes, so an empty
                                                // or other value gives No; the same rule is applied
                                                // to U_FollowUp.
                                                udo.U_RequiredEntry = requiredentry == "Y" ? YesNoType.Yes : YesNoType.No;
                                                // A newly chosen checkpoint always starts as not
                                                // done, whatever the column held.
                                                udo.U_Done = YesNoType.No;
                                                // The checkpoint's MI code replaces any MI code
                                                // already on the form.
                                                udo.U_MICode = micode;
                                                udo.U_FollowUp = followup == "Y" ? YesNoType.Yes : YesNoType.No;
                                                udo.U_Memo = memo;
                                                udo.U_TemplateMainOrder = tmo;
                                                udo.U_MainOrderStatus = tmostatus;
                                                udo.U_MainOrderPriority = tmopriority;
                                                // Any finding chosen earlier is cleared, because it
                                                // was chosen for a different checkpoint.
                                                udo.U_FindCode = "";
                                                ((API.Core.UIUDOBean)udo).LoadToForm(form);
                                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                            }
                                        }
                                        break;
                                }
                            }
                            finally
                            {
                                form.Freeze(false);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dt);
                Memory.ReleaseComObject(choseEvent);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Called when the data selector returns. It applies the first returned row to the reading
        /// according to the DataSelectorType stored by OnChooseFromListBefore.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            try
            {
                // The form lookup runs only when the holder has a form UID, because &&
                // short-circuits. The type test keeps selections made for other form types away
                // from this handler.
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid)
                    && CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_InspRead")
                {
                    Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid);
                    try
                    {
                        form.Freeze(true);
                        // Both the outer list and its first row must hold entries. Otherwise
                        // nothing is written, but the finally still disposes of the selector.
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                        {
                            IInspectionReading udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass
                                .CreateDocument("", API.Core.ObjectTypes.DORBEFEN_InspectionReading);
                            ((API.Core.UIUDOBean)udo).LoadFromForm(form);
                            switch (DataSelectorType)
                            {
                                case "CFL_AspectPoints":
                                    // The dictionary keys must match the column names of the
                                    // aspect point query. A missing key throws
                                    // KeyNotFoundException, which the catch below reports.
                                    udo.U_AspectPointId = (string)data[data.Keys[0]]["U_AspectPointId"];
                                    udo.U_UoM = (string)data[data.Keys[0]]["U_Uom"];
                                    ((API.Core.UIUDOBean)udo).LoadToForm(form);
                                    // Same rule as after a list choice: an OK-mode form moves to
                                    // update mode so the aspect point can be saved.
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    break;

                                default:
                                    break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are registered and not rethrown, so the cleanup in the finally
                        // always runs.
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                        // Disposing of the selector form and holder after every selection, whether
                        // it succeeded or not, leaves no stale FormUid to satisfy the guard above
                        // on a later call.
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Link-style items open the record referenced by a field of the current reading. An empty
        /// field does nothing.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = null;
            try
            {
                form = itemEvent.CurrentForm;
                switch (itemEvent.ItemUID)
                {
                    case "MiCodeLnk":
                        {
                            IInspectionReading reading = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass
                                   .CreateDocument("", API.Core.ObjectTypes.DORBEFEN_InspectionReading);
                            ((API.Core.UIUDOBean)reading).LoadFromForm(form);
                            // MI codes, checkpoints and template orders are opened as master data
                            // forms, while maintenance orders, including follow-up orders, are
                            // opened as document forms.
                            if (!string.IsNullOrEmpty(reading.U_MICode))
                                API.UI.FormOpener.OpenMasterDataForm(
                                                                    "DORBEFEN_MainItem",
                                                                    reading.U_MICode,
                                                                    CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_MaintainableItem);
                            break;
                        }

                    case "MainOrdLnk":
                        {
                            IInspectionReading reading = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass
                                   .CreateDocument("", API.Core.ObjectTypes.DORBEFEN_InspectionReading);
                            ((API.Core.UIUDOBean)reading).LoadFromForm(form);
                            // The same DORBEFEN_MainOrd form is used here and for the follow-up
                            // order below; only the source field differs.
                            if (!string.IsNullOrEmpty(reading.U_MaintenanceOrder))
                                API.UI.FormOpener.OpenDocumentForm(
                                    "DORBEFEN_MainOrd",
                                    reading.U_MaintenanceOrder,
                                    CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_MaintenanceOrder);
                            break;
                        }

                    case "ChkCodeLnk":
                        {
                            IInspectionReading reading = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass
                                   .CreateDocument("", API.Core.ObjectTypes.DORBEFEN_InspectionReading);
                            ((API.Core.UIUDOBean)reading).LoadFromForm(form);
                            if (!string.IsNullOrEmpty(reading.U_CheckCode))
                                API.UI.FormOpener.OpenMasterDataForm(
                                    "DORBEFEN_TempCheck",
                                    reading.U_CheckCode,
                                    CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_TemplateCheckpoint);
                            break;
                        }

                    case "TempMOLnk":
                        {
                            IInspectionReading reading = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass
                                   .CreateDocument("", API.Core.ObjectTypes.DORBEFEN_InspectionReading);
                            ((API.Core.UIUDOBean)reading).LoadFromForm(form);
                            if (!string.IsNullOrEmpty(reading.U_TemplateMainOrder))
                                API.UI.FormOpener.OpenMasterDataForm(
                                    "DORBEFEN_MainOrdTemp",
                                    reading.U_TemplateMainOrder,
                                    CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_TemplateMaintenanceOrder);
                            break;
                        }

                    case "MoPrtyLnk":
                        {
                            // The priority form opens without any key from the reading, so it does
                            // not depend on what the form holds.
                            Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_Priority").LoadForm();
                            break;
                        }

                    case "MoFoUpLnk":
                        {
                            IInspectionReading reading = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass
                                   .CreateDocument("", API.Core.ObjectTypes.DORBEFEN_InspectionReading);
                            ((API.Core.UIUDOBean)reading).LoadFromForm(form);
                            if (!string.IsNullOrEmpty(reading.U_FollowUpMaintenanceOrder))
                                API.UI.FormOpener.OpenDocumentForm(
                                    "DORBEFEN_MainOrd",
                                    reading.U_FollowUpMaintenanceOrder,
                                    CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_MaintenanceOrder);
                            break;
                        }

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Handles button and checkbox presses after SAP has processed them. The base handler runs
        /// first, before any case here.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = null;
            try
            {
                base.OnItemPressedAfter(FormUID, ref itemEvent);

                form = itemEvent.CurrentForm;
                switch (itemEvent.ItemUID)
                {
                    case "CnfmZroCbx":
                        {
                            // The order matters: values are read from the form,
                            // SetTemplateMaintenanceOrderProperties adjusts them,
                            // UISetFormControls receives the adjusted reading, and LoadToForm
                            // writes the result back. FindingCmb and OnValidateAfter repeat this
                            // sequence.
                            IInspectionReading udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_InspectionReading);
                            ((API.Core.UIUDOBean)udo).LoadFromForm(form);
                            ((API.Documents.PlantMaintenance.InspectionReading.InspectionReading)udo).SetTemplateMaintenanceOrderProperties();
                            API.Documents.PlantMaintenance.InspectionReading.InspectionReading.UISetFormControls(form, udo);
                            ((API.Core.UIUDOBean)udo).LoadToForm(form);
                            break;
                        }
                    case "ClsChckBtn":
                        // The current form is passed to the helper below, which saves the closed
                        // checkpoint by pressing item "1".
                        CloseCheckpoint(form);
                        break;

                    case "1":
                        try
                        {
                            form.Freeze(true);
                            // Acts only when the press succeeded and the form is still in add
                            // mode, and then activates menu item "1291".
                            if (form.Mode == BoFormMode.fm_ADD_MODE)
                                if (itemEvent.ActionSuccess)
                                    CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1291").Activate();
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                        break;

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// The user data source "Load" works as a countdown of matrix loads to suppress. While it
        /// is above zero, each load is cancelled and the count is lowered by one. For example, a
        /// value of "2" blocks the next two loads and lets the third through.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = null;
            DataSource ds = null;
            UserDataSources uds = null;
            UserDataSource uds2 = null;
            try
            {
                form = itemEvent.CurrentForm;
                ds = form.DataSources;
                uds = ds.UserDataSources;
                uds2 = uds.Item("Load");
                try
                {
                    // A value that Convert.ToInt32 cannot parse, such as an empty string, throws
                    // here. The empty catch swallows it, so the load goes ahead unchanged. A
                    // missing "Load" source fails earlier, outside the inner try.
                    int loads = Convert.ToInt32(uds2.ValueEx);
                    if (loads > 0)
                    {
                        SetBubbleEvent(false);
                        uds2.ValueEx = (--loads).ToString();
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                Memory.ReleaseComObject(uds2);
                Memory.ReleaseComObject(uds);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = null;
            try
            {
                form = itemEvent.CurrentForm;
                switch (itemEvent.ItemUID)
                {
                    // The findings combo is refilled before it opens, so its values match the
                    // current state of the form.
                    case "FindingCmb":
                        Forms.Custom.PlantMaintenance.InspectionReading.InspectionReadingForm.FillFindingsComboBox(form);
                        break;

                    default:
                        break;
                }
                // The form is released at the end of the try, so it is released only when no
                // exception occurs.
                Memory.ReleaseComObject(form);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Skipped in find and view modes. Choosing a series previews its next document number, and
        /// choosing a finding recomputes the template order fields.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = null;
            try
            {
                form = itemEvent.CurrentForm;
                if (form.Mode != BoFormMode.fm_FIND_MODE && form.Mode != BoFormMode.fm_VIEW_MODE)
                    switch (itemEvent.ItemUID)
                    {
                        case "SeriesCmb":
                            Items items = form.Items;
                            Item si = items.Item("SeriesCmb");
                            ComboBox seriesCmb = (ComboBox)si.Specific;
                            ValidValue sv = seriesCmb.Selected;
                            try
                            {
                                // The combo value is parsed into an integer series. A value that
                                // does not parse leaves series at 0, and 0 is then passed to the
                                // number lookup.
                                string val = sv.Value;
                                IInspectionReading udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_InspectionReading);
                                ((API.Core.UIUDOBean)udo).LoadFromForm(form);
                                int series = 0;
                                int.TryParse(val, out series);
                                udo.Series = series;
                                Item di = items.Item("DocNumTbx");
                                EditText docNumTbx = (EditText)di.Specific;
                                try
                                {
                                    // DocNumTbx is written directly with the next number for the
                                    // chosen series of DORBEFEN_InspectionRead.
                                    docNumTbx.Value = CylaLia.ProcessForce.UI.Events.Helpers.DocumentSeriesTools
                                                    .GetNextDocumentNumber("DORBEFEN_InspectionRead", udo.Series)
                                                    .ToString();
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(docNumTbx);
                                    Memory.ReleaseComObject(di);
                                }
                                ((API.Core.UIUDOBean)udo).LoadToForm(form);
                            }
                            finally
                            {
                                Memory.ReleaseComObject(sv);
                                Memory.ReleaseComObject(seriesCmb);
                                Memory.ReleaseComObject(si);
                                Memory.ReleaseComObject(items);
                            }
                            break;

                        case "FindingCmb":
                            {
                                IInspectionReading udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_InspectionReading);
                                ((API.Core.UIUDOBean)udo).LoadFromForm(form);
                                ((API.Documents.PlantMaintenance.InspectionReading.InspectionReading)udo).SetTemplateMaintenanceOrderProperties();
                                API.Documents.PlantMaintenance.InspectionReading.InspectionReading.UISetFormControls(form, udo);
                                ((API.Core.UIUDOBean)udo).LoadToForm(form);
                                break;
                            }

                        default:
                            break;
                    }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only in add mode is the reading read from the form and written straight back to it. In
        /// any other mode the form is just frozen and unfrozen.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = null;
            try
            {
                form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IInspectionReading udo;
                    switch (form.Mode)
                    {
                        case BoFormMode.fm_ADD_MODE:
                            udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_InspectionReading);
                            ((API.Core.UIUDOBean)udo).LoadFromForm(form);
                            ((API.Core.UIUDOBean)udo).LoadToForm(form);
                            break;
                    }
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Reacts only to items that changed and are listed in ItemsToValidate. The form is
        /// released on both branches of the check.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = null;
            try
            {
                form = itemEvent.CurrentForm;
                if (itemEvent.ItemChanged && this.ItemsToValidate.Contains(itemEvent.ItemUID))
                    try
                    {
                        form.Freeze(true);
                        switch (itemEvent.ItemUID)
                        {
                            case "ValueTbx":
                            case "AspPntTbx":
                                IInspectionReading udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_InspectionReading);
                                ((API.Core.UIUDOBean)udo).LoadFromForm(form);
                                // Entering 0 in ValueTbx resets U_ConfirmZero to No, so a zero
                                // reading needs a fresh confirmation through CnfmZroCbx. Entering
                                // 5, for example, leaves the flag as it was.
                                if (itemEvent.ItemUID == "ValueTbx" && udo.U_Value == 0)
                                {
                                    udo.U_ConfirmZero = YesNoType.No;
                                }

                                ((API.Documents.PlantMaintenance.InspectionReading.InspectionReading)udo).SetTemplateMaintenanceOrderProperties();
                                API.Documents.PlantMaintenance.InspectionReading.InspectionReading.UISetFormControls(form, udo);
                                ((API.Core.UIUDOBean)udo).LoadToForm(form);
                                break;

                            default:
                                break;
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(form);
                    }
                else
                    Memory.ReleaseComObject(form);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Events are taken only from forms whose type is "DORBEFEN_InspRead". All others return
        /// false.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            switch (itemEvent.FormTypeEx)
            {
                case "DORBEFEN_InspRead":
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal; for example
        /// it's becomes it''s. Null is returned unchanged.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Closes the current checkpoint on the reading and saves it by pressing item "1". Errors
        /// are shown on the status bar and not rethrown.
        /// </summary>
        private static void CloseCheckpoint(Form form)
        {
            form.Freeze(true);
            Items items = form.Items;
            Item btn1 = items.Item("1");
            try
            {
                IInspectionReading udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("",
                    CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_InspectionReading);
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadFromForm(form);
                ((API.Documents.PlantMaintenance.InspectionReading.InspectionReading)udo).CloseCheckPoint();
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadToForm(form);
                API.Documents.PlantMaintenance.InspectionReading.InspectionReading.UISetFormControls(form, udo);
                // The mode is switched first so the press on item "1" runs with the form in update
                // mode rather than OK mode.
                if (form.Mode == BoFormMode.fm_OK_MODE)
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                btn1.Click();
            }
            catch (Exception ex)
            {
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar
                    .SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                // The unfreeze and releases run whether the close succeeded or was reported as an
                // error.
                form.Freeze(false);
                Memory.ReleaseComObject(btn1);
                Memory.ReleaseComObject(items);
            }
        }
    }
}
