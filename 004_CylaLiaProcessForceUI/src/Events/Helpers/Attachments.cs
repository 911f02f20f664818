/*
 * Static helpers for an attachments matrix on SAP Business One UI forms. Each method builds a
 * document of the given object type through the factory, fills it from the form with LoadFromForm,
 * moves its Attachments lines to the row the user chose and then acts on the full-path cell. Some
 * methods act by simulating a double-click on that cell, others by writing changes back with
 * LoadToForm. Double-click handling is split in two: the before handler raises
 * isFileDialogDisplayed when an empty path cell is opened on a document that is not closed, and
 * the after handler consumes and resets that flag, so callers must carry it from one call to the
 * other.
 */
using CylaLia.Core.UI.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    public static class Attachments
    {
        /// <summary>
        /// Returns true only when the event's item is the attachments matrix and its column is one
        /// of pathColumnList; an event on any other item gives false.
        /// </summary>
        public static bool AttachmentsMatrixPathColumnsClicked(string attachmentsMatrixUid, List<string> pathColumnList, PItemEvent itemEvent)
        {

            bool result = false;
            if (itemEvent.ItemUID == attachmentsMatrixUid)
                result = pathColumnList.Contains(itemEvent.ColUID);
            return result;
        }

        public static void AttachmentsMatrixOnDoubleClickBefore(string attachmentsMatrixUid, string fullPathColumnUid, List<string> otherColumnIds, CylaLia.ProcessForce.API.Core.ObjectTypes objectType, PItemEvent itemEvent, out bool isFileDialogDisplayed, out bool isDocumentClosed)
        {
            // Both flags start false, so every path that exits early reports no dialog and no
            // closed document.
            isDocumentClosed = isFileDialogDisplayed = false;
            if (itemEvent.ItemUID == attachmentsMatrixUid)
            {

                var form = itemEvent.CurrentForm;

                try
                {
                    // Freezing the form during the load is undone in the finally block, even when
                    // loading throws.
                    form.Freeze(true);
                    // The full-path column plus otherColumnIds form the set of handled columns; a
                    // double-click in any other column does nothing.
                    var columnIds = new List<string> { fullPathColumnUid };
                    columnIds.AddRange(otherColumnIds);
                    if (columnIds.Contains(itemEvent.ColUID))
                    {
                        var udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", objectType);
                        (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        var isAttachmentsMatrixRecord = itemEvent.Row >= 1 && itemEvent.Row <= udo.Attachments.Count;

                        if (isAttachmentsMatrixRecord)
                        {
                            udo.Attachments.SetCurrentLine(itemEvent.Row - 1);

                            if (itemEvent.ColUID == fullPathColumnUid)
                            {
                                if (string.IsNullOrEmpty(udo.Attachments.U_FullPath))
                                {
                                    // The dialog flag is raised only for an empty path on a
                                    // document that is not closed; a filled path returns with both
                                    // flags false.
                                    isDocumentClosed = CheckIfDocumentIsClosed(udo, objectType);
                                    isFileDialogDisplayed = !isDocumentClosed;
                                }
                                return;
                            }

                            // A double-click on one of the other listed columns is turned into a
                            // simulated double-click on the full-path cell of the same row.
                            CylaLia.Core.UI.Tools.UITools.DoubleClickOnCell(form, attachmentsMatrixUid, fullPathColumnUid, itemEvent.Row);
                        }
                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }
        public static void AttachmentsMatrixOnDoubleClickAfter(string attachmentsMatrixUid, string fullPathColumnUid, CylaLia.ProcessForce.API.Core.ObjectTypes objectType, PItemEvent itemEvent, ref bool isFileDialogDisplayed)
        {
            if (itemEvent.ItemUID == attachmentsMatrixUid && itemEvent.ColUID == fullPathColumnUid)
            {
                var form = itemEvent.CurrentForm;

                try
                {
                    form.Freeze(true);
                    var udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", objectType);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                    // The flag is reset here, so the path re-assignment below runs once for each
                    // dialog the before handler announced.
                    if (isFileDialogDisplayed)
                    {
                        isFileDialogDisplayed = false;
                        udo.Attachments.SetCurrentLine(itemEvent.Row - 1);
                        string pathToDisplay = udo.Attachments.U_FullPath;
                        if (!string.IsNullOrEmpty(pathToDisplay))
                        {
                            // The path read from the line is cleared and then set again to the
                            // same value before the document is written back to the form.
                            udo.Attachments.U_FullPath = "";
                            udo.Attachments.U_FullPath = pathToDisplay;
                            // A form in add mode stays in add mode; any other mode becomes update
                            // mode.
                            if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }

                        (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }

        }
        /// <summary>
        /// Only production orders can count as closed, with status "CL"; every other object type
        /// gives false. Because udo is dynamic, U_Status is resolved at run time.
        /// </summary>
        private static bool CheckIfDocumentIsClosed(dynamic udo, CylaLia.ProcessForce.API.Core.ObjectTypes objectType)
        {
            if (objectType == CylaLia.ProcessForce.API.Core.ObjectTypes.ProductionOrder)
                return udo.U_Status.Equals("CL");

            return false;
        }

        public static void BrowseForAttachmentFile(SAPbouiCOM.Form form, string attachmentsMatrixUid, string fullPathColumnUid, CylaLia.ProcessForce.API.Core.ObjectTypes objectType)
        {

            var udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, objectType);
            (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
            // Attachments.Count is used as the 1-based row, so the last attachment's cell is
            // double-clicked; with 2 attachments that is row 2.
            var selectedRow = udo.Attachments.Count;
            CylaLia.Core.UI.Tools.UITools.DoubleClickOnCell(form, attachmentsMatrixUid, fullPathColumnUid, selectedRow);
        }

        public static void DisplayAttachmentFile(SAPbouiCOM.Form form, string attachmentsMatrixUid, string fullPathColumnUid, CylaLia.ProcessForce.API.Core.ObjectTypes objectType)
        {
            var udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, objectType);
            (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
            var selectedRow = CylaLia.Core.UI.Tools.UITools.GetSelectedRow(form, attachmentsMatrixUid);

            var isAttachmentsMatrixRecord = (selectedRow >= 1 && selectedRow <= udo.Attachments.Count);
            if (isAttachmentsMatrixRecord)
            {
                udo.Attachments.SetCurrentLine(selectedRow - 1);
                // The full-path cell is double-clicked only when the selected row already holds a
                // path.
                if (!string.IsNullOrEmpty(udo.Attachments.U_FullPath))
                    CylaLia.Core.UI.Tools.UITools.DoubleClickOnCell(form, attachmentsMatrixUid, fullPathColumnUid, selectedRow);
            }
        }

        public static void DeleteAttachmentFile(SAPbouiCOM.Form form, string attachmentsMatrixUid, CylaLia.ProcessForce.API.Core.ObjectTypes objectType)
        {


            try
            {
                form.Freeze(true);
                var udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, objectType);

                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                var selectedRow = CylaLia.Core.UI.Tools.UITools.GetSelectedRow(form, attachmentsMatrixUid);

                if (selectedRow != -1 && selectedRow - 1 < udo.Attachments.Count)
                {
                    udo.Attachments.SetCurrentLine(selectedRow - 1);
                    if (!string.IsNullOrEmpty(udo.Attachments.U_FullPath))
                    {
                        // A row is deleted only when it has a path, and the form is then reloaded
                        // from the document.
                        udo.Attachments.DelRowAtPos(selectedRow - 1);
                        (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    }
                }
                // The form leaves add mode untouched but is switched to update mode even when no
                // row was deleted.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
            }
            finally
            {
                form.Freeze(false);
            }
        }

    }
}
