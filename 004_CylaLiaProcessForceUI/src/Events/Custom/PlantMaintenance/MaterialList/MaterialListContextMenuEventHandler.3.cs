/*
 * Reacts to menu clicks on the material list form once the click has been processed. A "Duplicate"
 * click reads the current list from the clicked form. It then opens a second material list form in
 * add mode and copies in the code, description, class and every item line that has an item code.
 * Matrix add and delete entries are passed to MatrixContextMenuManager together with a fresh,
 * empty material list document. The event's form reference is released once handling finishes,
 * even when an exception propagates.
 */
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaterialList;
using System;
using System.Runtime.CompilerServices;
using CylaLia.Core.Interfaces;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.Models.DB.PlantMaintenance.MaterialList;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaterialList
{
    [EnableEvent("DORBEFEN_MatList")]
    class MaterialListContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Nothing happens before the click is processed; all the work is in OnMenuClickAfter.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            var form = menuEvent.CurrentForm;
            try
            {
                switch (menuEvent.MenuUID)
                {
                    case "Duplicate":
                        {
                            // The source document is read from the clicked form before a new form
                            // is opened, so the values are captured from the form that raised the
                            // event.
                            IMaterialList udo = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.MaterialList);
                            udo.LoadFromForm(form);
                            // Dispatching by form type opens another material list form, which
                            // becomes the target of the copy.
                            var activeForm = FormDispatcher.Dispatch("DORBEFEN_MatList").LoadForm();

                            try
                            {
                                // Freezing suppresses redraws while the mode and fields change;
                                // the finally block unfreezes even if the copy throws.
                                activeForm.Freeze(true);
                                // Add mode is set before the target bean is loaded, so the copied
                                // data is entered as a new record.
                                activeForm.Mode = BoFormMode.fm_ADD_MODE;
                                // tmp starts from the new form's own state and is then overwritten
                                // with the source header values.
                                IMaterialList tmp = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.MaterialList);
                                tmp.LoadFromForm(activeForm);
                                tmp.Code = udo.Code;
                                tmp.U_Description = udo.U_Description;
                                tmp.U_Class = udo.U_Class;
                                foreach (var item in udo.Items)
                                {
                                    // Lines without an item code are skipped; with source items A,
                                    // empty, B, only A and B are copied.
                                    if (!string.IsNullOrEmpty(item.U_ItemCode))
                                    {
                                        // Each copy is written to the last line (Count - 1), and
                                        // Add() is called after its fields are set.
                                        tmp.Items.SetCurrentLine(tmp.Items.Count - 1);
                                        tmp.Items.U_ItemCode = item.U_ItemCode;
                                        tmp.Items.U_RevisionCode = item.U_RevisionCode;
                                        tmp.Items.U_Description = item.U_Description;
                                        tmp.Items.U_Quantity = item.U_Quantity;
                                        tmp.Items.U_UoM = item.U_UoM;
                                        tmp.Items.U_WhsCode = item.U_WhsCode;
                                        tmp.Items.U_IssueType = item.U_IssueType;
                                        tmp.Items.Add();
                                    }
                                }

                                // Writing tmp back to the new form is what makes the copied values
                                // visible there.
                                tmp.LoadToForm(activeForm);
                            }
                            finally
                            {
                                activeForm.Freeze(false);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(activeForm);
                            }
                        }
                        break;
                }

                // This check runs after the switch for every menu id, Duplicate included;
                // GetContextMenuEventType decides whether the click was a matrix row add or
                // delete.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) ==
                    MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.MaterialList));
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) ==
                         MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.MaterialList));
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
            }
            finally
            {
                // There is no catch, so exceptions propagate, but the form reference is still
                // released.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
    }
}
