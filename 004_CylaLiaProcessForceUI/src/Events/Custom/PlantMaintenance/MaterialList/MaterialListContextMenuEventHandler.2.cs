/*
 * Handles menu clicks after they complete on material list forms. A "Duplicate" click reads the
 * open document from its form, opens a new form of the same type in add mode and copies the header
 * and every item row that has an item code into it. It then closes the source form. Matrix insert
 * and delete clicks are passed to MatrixContextMenuManager with a fresh material list document.
 * The form reference is released on every path.
 */
using CylaLia.ProcessForce.API.DI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using CylaLia.ProcessForce.API.Core.BeanProvider;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaterialList;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.Utils;
using CylaLia.Core.DI.BaseObjects;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaterialList
{
    /// <summary>
    /// The identifier here matches the one dispatched below to open the copy form.
    /// </summary>
    [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MatList")]
    class MaterialListContextMenuEventHandler : global::CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {

        /// <summary>
        /// Nothing is checked or blocked before the menu action runs.
        /// </summary>
        public override void OnMenuClickBefore(ref global::CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref global::CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            var activeForm = menuEvent.CurrentForm;
            try {
                if (menuEvent.MenuUID == "Duplicate")
                {
                    global::CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaterialList.IMaterialList docToCopy = UdoFactoryClass.CreateDocument("", ObjectTypes.MaterialList);

                    (docToCopy as UIUDOBean).LoadFromForm(activeForm);

                    // The new form is a separate instance, so the source stays readable until it
                    // is closed below.
                    Form form = FormDispatcher.Dispatch("DORBEFEN_MatList").LoadForm();
                    try
                    {

                        // Freezing suppresses redraws while fields are filled; the finally block
                        // unfreezes even if copying throws.
                        form.Freeze(true);
                        form.Mode = BoFormMode.fm_ADD_MODE;

                        global::CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaterialList.IMaterialList newDoc = UdoFactoryClass.CreateDocument("", ObjectTypes.MaterialList);
                        (newDoc as UIUDOBean).LoadFromForm(form);

                        newDoc.Code = docToCopy.Code;
                        newDoc.U_Description = docToCopy.U_Description;
                        newDoc.U_Class = docToCopy.U_Class;

                        foreach (IItem item in docToCopy.Items)
                        {
                            // Rows without an item code, such as a trailing blank row, are not
                            // copied.
                            if (!string.IsNullOrEmpty(item.U_ItemCode))
                            {
                                newDoc.Items.SetCurrentLine(newDoc.Items.Count - 1);
                                newDoc.Items.U_ItemCode = item.U_ItemCode;
                                newDoc.Items.U_RevisionCode = item.U_RevisionCode;
                                newDoc.Items.U_Description = item.U_Description;
                                newDoc.Items.U_Quantity = item.U_Quantity;
                                newDoc.Items.U_UoM = item.U_UoM;
                                newDoc.Items.U_WhsCode = item.U_WhsCode;
                                newDoc.Items.U_IssueType = item.U_IssueType;
                                newDoc.Items.Add();
                            }
                        }

                        (newDoc as UIUDOBean).LoadToForm(form);

                        // The source form closes only after the copy is loaded into the new form.
                        activeForm.Close();
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                // This is a separate if, not an else-if, so it is also evaluated after a Duplicate
                // click.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Insert)
                {
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument("", ObjectTypes.MaterialList));
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument("", ObjectTypes.MaterialList));
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
            }
            finally {
                // Runs whether or not any branch matched or threw.
                Memory.ReleaseComObject(activeForm);
            }
            
        }
    }
}
