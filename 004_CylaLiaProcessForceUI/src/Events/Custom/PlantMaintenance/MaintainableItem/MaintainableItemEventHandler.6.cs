/*
 * Handles item presses on the maintainable item form before the default processing runs. Link
 * buttons open related forms, and the attachments matrix and buttons manage files. Most link cases
 * create a new maintainable item model, fill it from the current form, and open the target form
 * only when the field they need is not empty. The two assignment links read their text box
 * directly and release each COM object they take. The outer finally releases the form after every
 * case, so nothing may use it after the switch.
 */
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    /// <summary>
    /// The handler runs only for forms of type DORBEFEN_MainItem.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MainItem")]
    internal class MaintainableItemEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Called before the press is processed. Only the attachments matrix case calls
        /// SetBubbleEvent(false) to stop the default handling; all other cases let it continue.
        /// Exceptions are not caught here and pass to the caller after the form is released.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "MiClassLnk":
                        // The empty key creates a blank model, and LoadFromForm then fills it. The
                        // link therefore follows the values the form holds now, not a stored
                        // record.
                        IMaintainableItem maintainableItemModel = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.at_MaintainableItem);
                        (maintainableItemModel as UIUDOBean).LoadFromForm(form);
                        if (!string.IsNullOrEmpty(maintainableItemModel.U_MIClass))
                        {
                            // LoadForm gets null, so the class value is not passed to the new
                            // form. The value only decides whether the class form opens.
                            FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm(null);
                        }
                        break;
                    case "MiCtgLnk":
                        IMaintainableItem maintainableItemModel1 = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.at_MaintainableItem);
                        (maintainableItemModel1 as UIUDOBean).LoadFromForm(form);
                        if (!string.IsNullOrEmpty(maintainableItemModel1.U_MICategory))
                        {
                            // As with the class link, the category value only decides whether the
                            // category form opens; it is not passed on.
                            FormDispatcher.Dispatch("DORBEFEN_Category").LoadForm(null);
                        }
                        break;
                    case "PMiCodeLnk":
                        IMaintainableItem maintainableItemModel2 = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.at_MaintainableItem);
                        (maintainableItemModel2 as UIUDOBean).LoadFromForm(form);
                        if (!string.IsNullOrEmpty(maintainableItemModel2.U_ParentMICode))
                        {
                            // Opens another form of this same type, positioned on the parent
                            // item's code.
                            API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", maintainableItemModel2.U_ParentMICode, ObjectTypes.at_MaintainableItem, false);
                        }
                        break;
                    case "RscCodeLnk":
                        IMaintainableItem maintainableItemModel3 = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.at_MaintainableItem);
                        (maintainableItemModel3 as UIUDOBean).LoadFromForm(form);
                        if (!string.IsNullOrEmpty(maintainableItemModel3.U_ResourceCode))
                        {
                            // The resource shown on the form is not the key the resource form
                            // opens by, so the code is looked up from U_RscCode in @DORBEFEN_ORSC; if
                            // no row matches, nothing is opened.
                            var resCode = MaintainableItemUITools.GetDatabaseCode("@DORBEFEN_ORSC",
                                                                                        "U_RscCode",
                                                                                        maintainableItemModel3.U_ResourceCode);
                            if (!string.IsNullOrEmpty(resCode))
                            {
                                API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_12", resCode, ObjectTypes.at_Resource, false);
                            }
                        }
                        break;
                    case "EquipNoLnk":
                        IMaintainableItem maintainableItemModel4 = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.at_MaintainableItem);
                        (maintainableItemModel4 as UIUDOBean).LoadFromForm(form);
                        // Both values are required because the equipment card id is looked up by
                        // item code and card number together. If either is empty, the lookup is
                        // skipped.
                        if (!string.IsNullOrEmpty(maintainableItemModel4.U_ItemCode)
                            && !string.IsNullOrEmpty(maintainableItemModel4.U_EquipmentCard))
                        {
                            var eqCardID = MaintainableItemTools.GetEquipmentCardId("", maintainableItemModel4.U_ItemCode,
                                                                                            maintainableItemModel4.U_EquipmentCard);
                            // If no equipment card matches the pair, the lookup gives an empty id
                            // and no form opens.
                            if (!string.IsNullOrEmpty(eqCardID))
                            {
                                // Opens the built-in installation base form, keyed by the id that
                                // was looked up rather than by the card number on the form.
                                ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_InstallBase,
                                                                                      "",
                                                                                      eqCardID);
                            }
                        }
                        break;
                    case "ReadDocLnk":
                        IMaintainableItem maintainableItemModel5 = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.at_MaintainableItem);
                        (maintainableItemModel5 as UIUDOBean).LoadFromForm(form);
                        // Unlike the class, category, parent and resource checks, this uses
                        // IsNullOrWhiteSpace, so a reading number made only of spaces opens
                        // nothing.
                        if (!string.IsNullOrWhiteSpace(maintainableItemModel5.U_ReadingDocNo))
                        {
                            API.UI.FormOpener.OpenDocumentForm("DORBEFEN_MeterRead", maintainableItemModel5.U_ReadingDocNo, ObjectTypes.jdt_MeterReading);
                        }
                        break;
                    case "AsgToMILnk":
                        // This link reads the AsgToMITbx text box directly instead of loading a
                        // model. The items collection, the item and its EditText are each COM
                        // references.
                        var items = form.Items;
                        var parentMbl = items.Item("AsgToMITbx");
                        var parentMblTbx = parentMbl.Specific as EditText;
                        try
                        {
                            var value = parentMblTbx.Value;

                            if (!string.IsNullOrWhiteSpace(value))
                            {
                                API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", value, ObjectTypes.at_MaintainableItem, false);
                            }
                        }
                        finally
                        {
                            // Releases the references in reverse order of retrieval, and does so
                            // even if reading the value or opening the form throws.
                            Memory.ReleaseComObject(parentMblTbx);
                            Memory.ReleaseComObject(parentMbl);
                            Memory.ReleaseComObject(items);
                        }
                        break;
                    case "AsgToEMLnk":
                        var typeItems = form.Items;
                        var parentTypeMbl = typeItems.Item("AsgToEMTbx");
                        var parentTypeMblTbx = parentTypeMbl.Specific as EditText;
                        try
                        {
                            // The text only decides whether the DORBEFEN_EMType form opens; its
                            // value is not passed to that form.
                            if (!string.IsNullOrWhiteSpace(parentTypeMblTbx.Value))
                            {
                                FormDispatcher.Dispatch("DORBEFEN_EMType").LoadForm(null);
                            }
                        }
                        finally
                        {
                            // Released in reverse order, as in the AsgToMILnk case.
                            Memory.ReleaseComObject(parentTypeMblTbx);
                            Memory.ReleaseComObject(parentTypeMbl);
                            Memory.ReleaseComObject(typeItems);
                        }
                        break;
                    case "DORBEFEN_MIT2":
                        // The helper is given the matrix id, the event and the Path and FullPath
                        // column names. When it returns true, bubbling is turned off so the
                        // default processing of the press does not also run.
                        if (Helpers.Attachments.AttachmentsMatrixPathColumnsClicked("DORBEFEN_MIT2", new List<string> { "Path", "FullPath" }, itemEvent))
                        {
                            this.SetBubbleEvent(false);
                        }
                        break;
                    case "BrowseBtn":
                        // The Browse, Display and Delete buttons all act on the DORBEFEN_MIT2
                        // attachments matrix, and the first two use its FullPath column.
                        Helpers.Attachments.BrowseForAttachmentFile(itemEvent.CurrentForm, "DORBEFEN_MIT2", "FullPath", ObjectTypes.at_MaintainableItem);
                        break;
                    case "DisplayBtn":
                        Helpers.Attachments.DisplayAttachmentFile(itemEvent.CurrentForm, "DORBEFEN_MIT2", "FullPath", ObjectTypes.at_MaintainableItem);
                        break;
                    case "DeleteBtn":
                        Helpers.Attachments.DeleteAttachmentFile(itemEvent.CurrentForm, "DORBEFEN_MIT2", ObjectTypes.at_MaintainableItem);
                        break;
                    default:
                        break;
                }
            }
            finally
            {
                // Runs after every case, including the default and any case that throws, so each
                // press releases the form's COM reference exactly once.
                Memory.ReleaseComObject(form);
            }
        }
    }
}
