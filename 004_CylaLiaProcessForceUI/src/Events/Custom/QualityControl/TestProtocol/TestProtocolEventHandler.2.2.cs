/*
 * Handles item events on the test protocol form. Matrix link presses open the master data record
 * behind the clicked cell, a counter in a user data source cancels a set number of matrix load
 * events, and choose-from-list openings get filtered conditions or are replaced by a data selector
 * form. Most branches build a test protocol document from the form through the UDO factory and
 * LoadFromForm, then move one of its line collections to the clicked row. The handler then cancels
 * SAP's default handling with SetBubbleEvent(false) where it acts itself. Errors in the link and
 * choose-from-list handlers go to ExceptionHandler.RegisterError instead of propagating.
 */
using System;

using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol;
using CylaLia.ProcessForce.API.UI;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol
{
    [EnableEvent("DORBEFEN_TestPrcl")]
    internal partial class TestProtocolEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Intercepts link-arrow presses before SAP handles them. It dispatches on the matrix and
        /// then the column. For handled columns it always cancels the default link behaviour, even
        /// when no target record is found, and opens the matching form itself. Matrices or columns
        /// not listed fall through untouched, so SAP's own link handling still runs for them.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Held for the whole method so the finally block can release the COM reference on
            // every path, including the early returns.
            var form = itemEvent.CurrentForm;
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case MatrixUIDs.Proporties:
                        // A fresh document is built and loaded from the form on each press, so the
                        // values read below match what is currently shown, including unsaved
                        // edits.
                        ITestProtocol document = UdoFactoryClass.CreateDocument(DocumentType.TestProtocol) as ITestProtocol;
                        (document as UIUDOBean).LoadFromForm(form);
                        // Matrix rows are 1-based and the line collection is 0-based, so clicking
                        // row 3 selects line index 2.
                        document.Properties.SetCurrentLine(itemEvent.Row - 1);
                        switch (itemEvent.ColUID)
                        {
                            case MatrixColumnsUIDs.Property:
                                // Bubbling is cancelled before the lookup, so an empty or
                                // unmatched property code leaves the user on the form with nothing
                                // opened rather than triggering SAP's default link.
                                SetBubbleEvent(false);
                                // The matrix holds the test property code, not the master data
                                // key, so the Code is looked up by U_TestPrpCode with a bound
                                // parameter. No match or an empty result ends the branch at the
                                // return below.
                                var propertyCode = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("SELECT Code FROM [@DORBEFEN_OTPR] WHERE U_TestPrpCode = @U_TestPrpCode;", "@U_TestPrpCode", document.Properties.U_PrpCode);
                                if (string.IsNullOrEmpty(propertyCode))
                                {
                                    // Returning inside the try still runs the finally, so the form
                                    // is released.
                                    return;
                                }

                                FormOpener.OpenMasterDataForm(FormType.TestPropertyMasterData, propertyCode, ObjectTypes.TestProperty);
                                break;
                            case MatrixColumnsUIDs.ReferenceCode:
                                SetBubbleEvent(false);
                                // Reference words are keyed the same way: the row stores
                                // U_WordCode, and the record's Code is fetched before opening the
                                // form.
                                var referenceCode = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("SELECT Code FROM [@DORBEFEN_OWRD] WHERE U_WordCode = @U_WordCode;", "@U_WordCode", document.Properties.U_RefCode);
                                if (string.IsNullOrEmpty(referenceCode))
                                {
                                    return;
                                }

                                FormOpener.OpenMasterDataForm(FormType.ReferenceWord, referenceCode, ObjectTypes.ReferenceWord);
                                break;
                        }

                        break;
                    case MatrixUIDs.ItemProporties:
                        ITestProtocol itemDocument = UdoFactoryClass.CreateDocument(DocumentType.TestProtocol) as ITestProtocol;
                        (itemDocument as UIUDOBean).LoadFromForm(form);
                        // The same 1-based to 0-based shift as above, applied to the item
                        // properties collection.
                        itemDocument.ItemProperties.SetCurrentLine(itemEvent.Row - 1);
                        switch (itemEvent.ColUID)
                        {
                            case MatrixColumnsUIDs.ItemPropertyCode:
                                SetBubbleEvent(false);
                                // Item properties live in a different table from test properties
                                // and are matched on U_PrpCode rather than U_TestPrpCode.
                                var propertyCode = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("SELECT Code FROM [@DORBEFEN_OIPR] WHERE U_PrpCode = @U_PrpCode;", "@U_PrpCode", itemDocument.ItemProperties.U_PrpCode);
                                if (string.IsNullOrEmpty(propertyCode))
                                {
                                    return;
                                }

                                // Unlike the other branches, the target form type is passed as a
                                // literal string.
                                FormOpener.OpenMasterDataForm("DORBEFEN_33", propertyCode, ObjectTypes.ItemProperty);
                                break;
                            case MatrixColumnsUIDs.ItemPorpertyReferenceCode:
                                SetBubbleEvent(false);
                                // Same reference word lookup as in the properties matrix, but
                                // reading U_RefCode from the item properties line.
                                var referenceCode = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("SELECT Code FROM [@DORBEFEN_OWRD] WHERE U_WordCode = @U_WordCode;", "@U_WordCode", itemDocument.ItemProperties.U_RefCode);
                                if (string.IsNullOrEmpty(referenceCode))
                                {
                                    return;
                                }

                                FormOpener.OpenMasterDataForm(FormType.ReferenceWord, referenceCode, ObjectTypes.ReferenceWord);
                                break;
                        }

                        break;
                    // For the frequency counter matrix the document is loaded only inside a
                    // handled column, so clicks on other columns do no work.
                    case MatrixUIDs.FrequencyCounter:
                        switch (itemEvent.ColUID)
                        {
                            case MatrixColumnsUIDs.CounterSchemeCode:
                                ITestProtocol frequencyDocument = UdoFactoryClass.CreateDocument(DocumentType.TestProtocol) as ITestProtocol;
                                (frequencyDocument as UIUDOBean).LoadFromForm(form);
                                // Moves the frequency rules collection to the clicked row, e.g.
                                // row 1 becomes index 0.
                                frequencyDocument.FrequencyRules.SetCurrentLine(itemEvent.Row - 1);
                                SetBubbleEvent(false);
                                // No lookup is needed here: the stored counter scheme code is used
                                // directly as the key of the record opened below.
                                if (string.IsNullOrEmpty(frequencyDocument.FrequencyRules.U_CounterSchemeCode))
                                {
                                    return;
                                }

                                FormOpener.OpenMasterDataForm("DORBEFEN_OCTR", frequencyDocument.FrequencyRules.U_CounterSchemeCode, ObjectTypes.CounterScheme);
                                break;
                            case MatrixColumnsUIDs.BPQualificationCodeFrom:
                                ITestProtocol qualificationFromDocument = UdoFactoryClass.CreateDocument(DocumentType.TestProtocol) as ITestProtocol;
                                (qualificationFromDocument as UIUDOBean).LoadFromForm(form);
                                qualificationFromDocument.FrequencyRules.SetCurrentLine(itemEvent.Row - 1);
                                SetBubbleEvent(false);
                                if (string.IsNullOrEmpty(qualificationFromDocument.FrequencyRules.U_BPQualCodeFrom))
                                {
                                    return;
                                }

                                // The qualification code only gates whether a form opens. The form
                                // is dispatched without that code, and the From and To columns
                                // behave identically.
                                FormDispatcher.Dispatch(FormType.QualityControlQualification).LoadForm();
                                break;
                            case MatrixColumnsUIDs.BPQualificationCodeTo:
                                ITestProtocol qualificationToDocument = UdoFactoryClass.CreateDocument(DocumentType.TestProtocol) as ITestProtocol;
                                (qualificationToDocument as UIUDOBean).LoadFromForm(form);
                                qualificationToDocument.FrequencyRules.SetCurrentLine(itemEvent.Row - 1);
                                SetBubbleEvent(false);
                                if (string.IsNullOrEmpty(qualificationToDocument.FrequencyRules.U_BPQualCodeTo))
                                {
                                    return;
                                }

                                FormDispatcher.Dispatch(FormType.QualityControlQualification).LoadForm();
                                break;
                        }

                        break;
                    // The quality plan matrix mirrors the frequency counter handling: a direct key
                    // for the plan code and the same gate-then-open pattern for the qualification
                    // columns.
                    case MatrixUIDs.QualityPlan:
                        switch (itemEvent.ColUID)
                        {
                            case MatrixColumnsUIDs.QualityPlanCode:
                                ITestProtocol doc = UdoFactoryClass.CreateDocument(DocumentType.TestProtocol) as ITestProtocol;
                                (doc as UIUDOBean).LoadFromForm(form);
                                // Moves the quality plans collection to the clicked row before
                                // reading its plan code.
                                doc.QualityPlans.SetCurrentLine(itemEvent.Row - 1);
                                SetBubbleEvent(false);
                                if (string.IsNullOrEmpty(doc.QualityPlans.U_QualityPlanCode))
                                {
                                    return;
                                }

                                // The stored plan code is used directly as the master data key,
                                // with no query.
                                FormOpener.OpenMasterDataForm(FormType.QualityPlan, doc.QualityPlans.U_QualityPlanCode, ObjectTypes.QualityPlan);
                                break;
                            case MatrixColumnsUIDs.BPQualificationCodeFrom:
                                ITestProtocol qualificationFromDocument = UdoFactoryClass.CreateDocument(DocumentType.TestProtocol) as ITestProtocol;
                                (qualificationFromDocument as UIUDOBean).LoadFromForm(form);
                                qualificationFromDocument.QualityPlans.SetCurrentLine(itemEvent.Row - 1);
                                SetBubbleEvent(false);
                                if (string.IsNullOrEmpty(qualificationFromDocument.QualityPlans.U_BPQualCodeFrom))
                                {
                                    return;
                                }

                                FormDispatcher.Dispatch(FormType.QualityControlQualification).LoadForm();
                                break;
                            case MatrixColumnsUIDs.BPQualificationCodeTo:
                                ITestProtocol qualificationToDocument = UdoFactoryClass.CreateDocument(DocumentType.TestProtocol) as ITestProtocol;
                                (qualificationToDocument as UIUDOBean).LoadFromForm(form);
                                qualificationToDocument.QualityPlans.SetCurrentLine(itemEvent.Row - 1);
                                SetBubbleEvent(false);
                                if (string.IsNullOrEmpty(qualificationToDocument.QualityPlans.U_BPQualCodeTo))
                                {
                                    return;
                                }

                                FormDispatcher.Dispatch(FormType.QualityControlQualification).LoadForm();
                                break;
                        }

                        break;
                }
            }
            catch (Exception exception)
            {
                // Any failure while loading the document, querying or opening a form ends here. By
                // this point bubbling may already have been cancelled.
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                // Runs after every exit path, including the early returns inside the switch.
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Uses the "Load" user data source as a countdown of matrix load events to swallow. With a
        /// value of "2", the first event is cancelled and the value set to "1", the second is
        /// cancelled and set to "0", and the third goes through normally.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // Convert.ToInt32 throws on empty or non-numeric text, and Item throws if the data
                // source does not exist. Both land in the empty catch, leaving bubbling untouched
                // so the load proceeds.
                int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    // The decremented count is written back as a string because user data source
                    // values are textual.
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch
            {
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs before a choose-from-list opens. Some lists only get conditions set on them and
        /// then open normally. The revision list is replaced by a custom data selector. The
        /// reference code lists are blocked until their row has a property code.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
                switch (cflEvent.ChooseFromListUID)
                {
                    // Each list is identified by its UID, so renaming a list on the form silently
                    // drops its filtering.
                    case "CFL_ResourceCode":
                        itemEvent.CurrentForm.ChooseFromLists.Item("CFL_ResourceCode").SetConditions(GetQcResourceConditions());
                        break;
                    case "CFL_ItemItemCode":
                        itemEvent.CurrentForm.ChooseFromLists.Item("CFL_ItemItemCode").SetConditions(GetQcItemConditions());
                        break;
                    case "CFL_RevisionCode":
                        Form revisionForm = itemEvent.CurrentForm;
                        var document = UdoFactoryClass.CreateDocument(DocumentType.TestProtocol) as ITestProtocol;
                        (document as UIUDOBean).LoadFromForm(revisionForm);
                        // The form is released as soon as the document has been loaded from it,
                        // since only FormUID is needed afterwards.
                        Memory.ReleaseComObject(revisionForm);
                        // These static settings are assigned before the selector form is
                        // dispatched, and FormUid tells it which form the selection belongs to.
                        CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.FormUid = FormUID;
                        // The query text depends on the database type: MSSQL uses bracketed
                        // identifiers, and the other branch uses double-quoted identifiers. The
                        // item code is embedded as text, so a null code becomes empty and single
                        // quotes are doubled, e.g. A'B becomes A''B. Only revisions whose parent
                        // item and header item both match are listed.
                        CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.DataTable = string.Format(CylaLia.Core.Connection.ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.MSSQL ? "SELECT U_Code, U_Description, U_Status, U_ValidFrom, U_ValidTo FROM [@DORBEFEN_IDT1] WHERE U_ParentItemCode = N'{0}' AND Code IN (SELECT Code FROM [@DORBEFEN_OIDT] WHERE U_ItemCode = N'{0}')" : @"SELECT ""U_Code"", ""U_Description"", ""U_Status"", ""U_ValidFrom"", ""U_ValidTo"" FROM ""@DORBEFEN_IDT1"" WHERE ""U_ParentItemCode"" = n'{0}' AND ""Code"" IN (SELECT ""Code"" FROM ""@DORBEFEN_OIDT"" WHERE ""U_ItemCode"" = n'{0}')", (document.U_ItemCode ?? string.Empty).Replace("'", "''"));
                        CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelectorTitle");
                        // The five captions are in the same order as the five selected columns.
                        CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.GridCaptions = new string[]
                        {
                            CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_CodeColumn"),
                            CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_DescriptionColumn"),
                            CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_StatusColumn"),
                            CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_ValidFromColumn"),
                            CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_ValidToColumn")
                        };
                        FormDispatcher.Dispatch(CylaLia.Core.UI.Forms.FormType.DataSelectorForm).LoadForm();
                        // Cancels the standard list after the selector has been dispatched, so
                        // only the custom form appears.
                        SetBubbleEvent(false);
                        break;
                    case "CFL_ReferenceCode":
                        Form referenceForm = itemEvent.CurrentForm;
                        var referenceDocument = UdoFactoryClass.CreateDocument(DocumentType.TestProtocol) as ITestProtocol;
                        (referenceDocument as UIUDOBean).LoadFromForm(referenceForm);
                        // Row - 1 converts the 1-based matrix row to the 0-based properties line.
                        referenceDocument.Properties.SetCurrentLine(itemEvent.Row - 1);
                        // A reference code is only chosen after a test property is set on the same
                        // row. Otherwise the user is told and the list is cancelled.
                        if (string.IsNullOrEmpty(referenceDocument.Properties.U_PrpCode))
                        {
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_TestProtocol_SelectTestPropertyFirst");
                            SetBubbleEvent(false);
                            return;
                        }

                        // The conditions are built per row, so the offered reference codes follow
                        // that row's property.
                        referenceForm.ChooseFromLists.Item(cflEvent.ChooseFromListUID).SetConditions(GetTestPropertyReferenceCodeConditions(referenceForm, itemEvent.Row - 1));
                        break;
                    case "CFL_ItemsReferenceCode":
                        Form itemReferenceForm = itemEvent.CurrentForm;
                        var itemReferenceDocument = UdoFactoryClass.CreateDocument(DocumentType.TestProtocol) as ITestProtocol;
                        (itemReferenceDocument as UIUDOBean).LoadFromForm(itemReferenceForm);
                        itemReferenceDocument.ItemProperties.SetCurrentLine(itemEvent.Row - 1);
                        if (string.IsNullOrEmpty(itemReferenceDocument.ItemProperties.U_PrpCode))
                        {
                            // Same guard as for test properties, applied to the item properties
                            // line, with its own message.
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_TestProtocol_SelectItemPropertyFirst");
                            SetBubbleEvent(false);
                            return;
                        }

                        // Row-specific conditions for item property reference codes.
                        itemReferenceForm.ChooseFromLists.Item(cflEvent.ChooseFromListUID).SetConditions(GetReferenceCodeConditions(itemReferenceForm, itemEvent.Row - 1));
                        break;
                    case "CFL_WarehouseCode":
                        Form warehouseForm = itemEvent.CurrentForm;
                        try
                        {
                            // Freezing suppresses redraws while the document is loaded from the
                            // form. The finally unfreezes it even when loading or setting
                            // conditions throws.
                            warehouseForm.Freeze(true);

                            var warehouseDocument = UdoFactoryClass.CreateDocument(DocumentType.TestProtocol) as ITestProtocol;
                            (warehouseDocument as UIUDOBean).LoadFromForm(warehouseForm);
                            // Warehouses are filtered by the header item code as read at the
                            // moment the list opens.
                            warehouseForm.ChooseFromLists.Item(cflEvent.ChooseFromListUID).SetConditions(GetWarehouseConditions(warehouseDocument.U_ItemCode));
                        }
                        finally
                        {
                            warehouseForm.Freeze(false);
                        }

                        break;
                    case "CFL_BinCode":
                        Form binForm = itemEvent.CurrentForm;
                        try
                        {
                            binForm.Freeze(true);

                            var binDocument = UdoFactoryClass.CreateDocument(DocumentType.TestProtocol) as ITestProtocol;
                            (binDocument as UIUDOBean).LoadFromForm(binForm);
                            // Bin locations are filtered by the warehouse code currently on the
                            // header, so they follow whichever warehouse was chosen first.
                            binForm.ChooseFromLists.Item(cflEvent.ChooseFromListUID).SetConditions(GetBinLocationConditions(binDocument.U_WhsCode));
                        }
                        finally
                        {
                            binForm.Freeze(false);
                        }

                        break;
                }
            }
            catch (Exception exception)
            {
                // Errors are registered and swallowed, so a failed condition setup lets the list
                // open with its previous conditions.
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
        }
    }
}
