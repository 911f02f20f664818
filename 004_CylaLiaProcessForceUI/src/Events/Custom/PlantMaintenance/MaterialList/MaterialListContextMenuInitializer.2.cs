/*
 * Builds and handles the context menu for right-clicks on forms of type "DORBEFEN_MatList" and
 * ignores every other form type. Before a click is processed, the shared ContextMenuManager
 * prepares the menu. If the click lands on the matrix item, matrix-specific entries are added
 * through the manager's CreationManager, and then the menu is finalized. After the click, the same
 * manager instance receives the follow-up call. Each handler releases the form's COM object once
 * it is done.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using PostSharp.Patterns.Diagnostics;
using System;

using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.Database.SystemObjects.SystemInfo;
using CylaLia.Core.Lkp;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.DataAccess;
using CylaLia.ProcessForce.API.Items.Helpers;
using CylaLia.ProcessForce.API.Items.UserFields.Enums;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.Models.Enums;
using CylaLia.ProcessForce.Models.Helpers;
using CylaLia.ProcessForce.UI.Forms.PlantMaintenance.OPLE;
using CylaLia.ProcessForce.UI.Forms;
using SAPbouiCOM;
using Form = SAPbouiCOM.Form;
using CylaLia.ProcessForce.UI.Forms.PlantMaintenance.OPRS;
using CylaLia.ProcessForce.DataAccess.Repository.PlantMaintenance.DAO;
using CylaLia.ProcessForce.Functions.PlantMaintenance;
using CylaLia.ProcessForce.UI.Events.Extensions;
using CylaLia.ProcessForce.UI.ServicesWrappers;
using CylaLia.ProcessForce.UI.Factories;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaterialList
{
    [EnableEvent("DORBEFEN_MatList")]
    class MaterialListContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Compared with formTypeEx in both handlers to decide whether this initializer acts at
        /// all.
        /// </summary>
        private const string formUID = "DORBEFEN_MatList";
        /// <summary>
        /// Item UID checked against eventInfo.ItemUID; only this item gets the matrix menu entries.
        /// </summary>
        private const string matrixID = "DORBEFEN_MLT1";

        public MaterialListContextMenuInitializer()
        {
            // A single manager is created per initializer and used by both the before and after
            // handlers.
            this._contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == formUID)
                {
                    Form form = eventInfo.CurrentForm;
                    try
                    {
                        // Runs for a right-click on any item of the form, not only the matrix.
                        _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                        if (eventInfo.ItemUID == matrixID)
                        {
                            // The matrix collection is static, so it is built on the first matrix
                            // click and reused on later clicks.
                            if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                                MatrixContextMenuManager.InitializeMatrixCollection();

                            // Passing the manager's CreationManager lets the matrix entries go
                            // into the same menu being built above.
                            MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                        }
                        // Called after the matrix entries are added, so they are part of the
                        // finalized menu.
                        _contextMenuManager.FinalInitializeMenu(form);
                    }
                    finally
                    {
                        // In finally so the COM reference to the form is released even when menu
                        // building throws.
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == formUID)
                {
                    Form form = eventInfo.CurrentForm;
                    try
                    {
                        // Receives the same form type filter as the before handler, so it only
                        // sees menus this initializer prepared.
                        _contextMenuManager.AfterRightClickEx(form);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        protected ContextMenuManager _contextMenuManager;
    }
}
