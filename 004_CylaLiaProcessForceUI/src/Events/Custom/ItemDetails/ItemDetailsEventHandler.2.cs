/*
 * Intercepts item events on the ItemDetails form before the platform acts on them. A double-click
 * on the attachments matrix is passed to a shared attachments helper, whose two output flags set a
 * static file-dialog state on the form class and may cancel the event. A link press in the
 * classification, phrase, group, text or property matrix reads that row's code, resolves it to a
 * master-data record and opens its form, and the default link action is cancelled. A matrix load
 * is skipped while the "Load" user data source holds a count above zero, and each skip lowers that
 * count by one.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemDetails
{
    [EnableEvent("DORBEFEN_ItemDetails")]
    internal partial class ItemDetailsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Only double-clicks on the attachments matrix are handled; events from any other item
        /// pass through untouched.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "idtAttMtx")
            {
                // The helper is given the column holding the file path and the three columns to
                // refill, and reports back through two out flags.
                Attachments.AttachmentsMatrixOnDoubleClickBefore(
                    matrixItemUID: "idtAttMtx",
                    columnUIDForPath: "fpathCol",
                    updateColumns: new List<string>
                    {
                        "attFPtCol",
                        "attFNmCol",
                        "attFDtCol",
                    },
                    objectType: API.Core.ObjectTypes.otItemDetails,
                    itemEvent: itemEvent,
                    setFlagToBubble: out bool fileDialogFlag,
                    setFlagToCancelBubbling: out bool bubblingFlag);
                // The flag is stored on a static property of the form class, so it is shared by
                // every open ItemDetails form, not kept per form.
                UI.Forms.Custom.ItemDetails.ItemDetailsForm.IsFileDialogDisplayed = fileDialogFlag;
                // The event is cancelled only when the helper asks for it; otherwise the
                // platform's own double-click handling still runs.
                if (bubblingFlag) SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Each matrix block runs only for its own item and column IDs, so at most one block acts
        /// on a given press.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "idtClsMtx")
            {
                // Both the code column and the name column lead to the same record, because the
                // lookup always uses the row's code.
                if (itemEvent.ColUID == "clsCodCol" || itemEvent.ColUID == "clsNamCol")
                {
                    // Each COM object in the chain is held in its own variable so that the finally
                    // block can release every one of them.
                    var form = itemEvent.CurrentForm;
                    var ds = form.DataSources;
                    var dbd = ds.DBDataSources;
                    var cls = dbd.Item("@DORBEFEN_IDT3");
                    try
                    {
                        // Matrix rows are numbered from 1 and data source offsets from 0, so
                        // clicking row 3 reads offset 2.
                        var clsCode = cls.GetValue("U_ClsCode", itemEvent.Row - 1).Trim();
                        if (!string.IsNullOrEmpty(clsCode))
                        {
                            // The empty first argument is passed as it stands; only the
                            // classification code read from the row is supplied.
                            var code = API.Tools.ItemUtils.ItemDetails.GetItemClassificationTableCode("", clsCode);
                            if (!string.IsNullOrEmpty(code))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_32", code, API.Core.ObjectTypes.otItemBindTableClassification);
                            }
                        }
                        // The default link action is cancelled even when the row has no code or no
                        // table code is found, so nothing opens in that case.
                        SetBubbleEvent(false);
                    }
                    finally
                    {
                        // Objects are released in the reverse order of acquisition, the table
                        // first and the form last.
                        Memory.ReleaseComObject(cls);
                        Memory.ReleaseComObject(dbd);
                        Memory.ReleaseComObject(ds);
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            // The phrase matrix repeats the classification pattern, reading U_PhCode from IDT6 and
            // opening the phrase binding form.
            if (itemEvent.ItemUID == "idtPhMtx")
            {
                if (itemEvent.ColUID == "clsCodCol" || itemEvent.ColUID == "clsNamCol")
                {
                    var form = itemEvent.CurrentForm;
                    var ds = form.DataSources;
                    var dbd = ds.DBDataSources;
                    var phr = dbd.Item("@DORBEFEN_IDT6");
                    try
                    {
                        var phCode = phr.GetValue("U_PhCode", itemEvent.Row - 1).Trim();
                        if (!string.IsNullOrEmpty(phCode))
                        {
                            var code = API.Tools.ItemUtils.ItemDetails.GetItemPhraseTableCode("", phCode);
                            if (!string.IsNullOrEmpty(code))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_35", code, API.Core.ObjectTypes.otItemBindTablePhrase);
                            }
                        }
                        SetBubbleEvent(false);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(phr);
                        Memory.ReleaseComObject(dbd);
                        Memory.ReleaseComObject(ds);
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            // The group matrix uses the same column IDs as the classification matrix but reads
            // U_GrpCode from IDT5.
            if (itemEvent.ItemUID == "idtGrpMtx")
            {
                if (itemEvent.ColUID == "clsCodCol" || itemEvent.ColUID == "clsNamCol")
                {
                    var form = itemEvent.CurrentForm;
                    var ds = form.DataSources;
                    var dbd = ds.DBDataSources;
                    var grp = dbd.Item("@DORBEFEN_IDT5");
                    try
                    {
                        var grpCode = grp.GetValue("U_GrpCode", itemEvent.Row - 1).Trim();
                        if (!string.IsNullOrEmpty(grpCode))
                        {
                            var code = API.Tools.ItemUtils.ItemDetails.GetItemGroupTableCode("", grpCode);
                            if (!string.IsNullOrEmpty(code))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_37", code, API.Core.ObjectTypes.otItemBindTableGroup);
                            }
                        }
                        SetBubbleEvent(false);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(grp);
                        Memory.ReleaseComObject(dbd);
                        Memory.ReleaseComObject(ds);
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            // The text matrix follows the same pattern, reading U_TxtCode from IDT7.
            if (itemEvent.ItemUID == "idtTxtMtx")
            {
                if (itemEvent.ColUID == "clsCodCol" || itemEvent.ColUID == "clsNamCol")
                {
                    var form = itemEvent.CurrentForm;
                    var ds = form.DataSources;
                    var dbd = ds.DBDataSources;
                    var txt = dbd.Item("@DORBEFEN_IDT7");
                    try
                    {
                        var txtCode = txt.GetValue("U_TxtCode", itemEvent.Row - 1).Trim();
                        if (!string.IsNullOrEmpty(txtCode))
                        {
                            var code = API.Tools.ItemUtils.ItemDetails.GetItemTextTableCode("", txtCode);
                            if (!string.IsNullOrEmpty(code))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_39", code, API.Core.ObjectTypes.otItemBindTableText);
                            }
                        }
                        SetBubbleEvent(false);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(txt);
                        Memory.ReleaseComObject(dbd);
                        Memory.ReleaseComObject(ds);
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            // The property matrix reads the clicked line through a document object loaded from the
            // form rather than directly from a DB data source.
            if (itemEvent.ItemUID == "idtPrpMtx")
            {
                if (itemEvent.ColUID == "prpCodCol")
                {
                    try
                    {
                        var form = itemEvent.CurrentForm;
                        // The document is created with an empty key; its contents come only from
                        // the form in the next call.
                        var itemDetails = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.otItemDetails) as IItemDetails;
                        (itemDetails as API.Core.UIUDOBean).LoadFromForm(form);
                        // The current line must be set before U_PrpCode is read, because that
                        // field reflects whichever line is current.
                        itemDetails.Properties.SetCurrentLine(itemEvent.Row - 1);
                        string code = GetPropertyCode(itemDetails.Properties.U_PrpCode);
                        if (!string.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_33", code, API.Core.ObjectTypes.otItemPrpBind);
                        }
                    } catch(Exception e)
                    {
                        throw e;
                    }
                    finally
                    {
                        // Because the cancel sits in finally, the default link action is
                        // suppressed even when loading or the lookup throws.
                        SetBubbleEvent(false);
                    }
                }
                if (itemEvent.ColUID == "prpWrCCol")
                {
                    try
                    {
                        var form = itemEvent.CurrentForm;
                        var itemDetails = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.otItemDetails) as IItemDetails;
                        (itemDetails as API.Core.UIUDOBean).LoadFromForm(form);
                        itemDetails.Properties.SetCurrentLine(itemEvent.Row - 1);
                        // This branch resolves the word code of the clicked line instead of the
                        // property code.
                        string code = GetWordCode(itemDetails.Properties.U_WordCode);
                        if (!string.IsNullOrEmpty(code))
                        {
                            // No object type is passed here, unlike the other master-data forms
                            // opened in this handler.
                            FormOpener.OpenMasterDataForm("DORBEFEN_34", code);
                        }
                    }
                    catch(Exception e)
                    {
                        throw e;
                    }
                    finally
                    {
                        SetBubbleEvent(false);
                    }
                }
            }
        }

        /// <summary>
        /// The "Load" user data source acts as a countdown of matrix loads to suppress.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // A value that cannot be converted throws, the empty catch swallows it, and the
                // load then proceeds normally.
                var val = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                // With "2" stored, the first load writes "1" and is cancelled, the second writes
                // "0" and is cancelled, and the third goes ahead.
                if (val > 0)
                {
                    form.DataSources.UserDataSources.Item("Load").Value = (val - 1).ToString();
                    SetBubbleEvent(false);
                }
            }
            catch (Exception) { }
        }
    }
}
