/*
 * Handles context-menu actions on the trade form (form type DORBEFEN_Trade).
 * TradeContextMenuEventHandler acts after a menu click. The Duplicate entry copies the open trade
 * into a new form in add mode, and the matrix add or delete entries change rows through
 * MatrixContextMenuManager. TradeContextMenuInitializer prepares the right-click menu beforehand
 * and adds the matrix entries from MatrixContextMenuManager. Both classes release each form they
 * fetch in a finally block.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System;
using DI = CylaLia.Core.DI;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade;
using IRate = CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade.IRate;
using CylaLia.ProcessForce.API.Helpers;
using CylaLia.ProcessForce.API.MetaModel;
using CylaLia.ProcessForce.API.Documents.Masterdata.Resources;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Trade
{
    [EnableEvent("DORBEFEN_Trade")]
    class TradeContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Nothing is done before the click; all handling is in OnMenuClickAfter.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
        /// <summary>
        /// The Duplicate branch and the matrix add/delete checks don't exclude each other: the
        /// matrix checks run for every click, Duplicate included.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            var form = menuEvent.CurrentForm;
            try
            {


                if (menuEvent.MenuUID == "Duplicate")
                {
                    // tempUdo holds the trade shown on the source form. Only its Code,
                    // description, class, rate lines and qualification lines are copied below.
                    var tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade) as ITrade;

                    tempUdo.LoadFromForm(form);
                    // Opens a fresh trade form. It stays frozen while it is filled and is unfrozen
                    // in the finally block even if copying throws.
                    var duplicatedForm = FormDispatcher.Dispatch("DORBEFEN_Trade").LoadForm();

                    try
                    {
                        duplicatedForm.Freeze(true);
                        // Add mode makes saving the copy create a new record instead of updating
                        // the source trade.
                        duplicatedForm.Mode = BoFormMode.fm_ADD_MODE;
                        var newUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade) as ITrade;
                        // newUdo is read from the still-empty new form first, so its line
                        // collections start from that form's blank state before the copied values
                        // are written in.
                        newUdo.LoadFromForm(duplicatedForm);
                        newUdo.Code = tempUdo.Code;
                        newUdo.U_Description = tempUdo.U_Description;
                        newUdo.U_Class = tempUdo.U_Class;

                        // Only usable rate lines are copied. A line with an empty department or an
                        // hourly rate of 0 or less is skipped; for example, a rate of 0 is dropped
                        // whatever its department.
                        foreach (IRate r in tempUdo.Rates)
                        {
                            if (string.IsNullOrEmpty(r.U_Department) ||r.U_HourlyRate <= 0)
                            {
                                 continue;
                            }
                            // Each copied line is written into the last line of the collection,
                            // and Add() then appends the next line. The qualification loop follows
                            // the same pattern.
                            newUdo.Rates.SetCurrentLine(newUdo.Rates.Count - 1);
                            newUdo.Rates.U_TypeOfHours = r.U_TypeOfHours;
                            newUdo.Rates.U_Department = r.U_Department;
                            newUdo.Rates.U_HourlyRate = r.U_HourlyRate;
                            newUdo.Rates.U_StartDate = r.U_StartDate;
                            newUdo.Rates.U_EndDate = r.U_EndDate;
                            newUdo.Rates.U_Currency = r.U_Currency;
                         
                            newUdo.Rates.Add();
                        }
                        foreach (IQualification q in tempUdo.Qualifications)
                        {
                            // Qualification lines without a code are skipped.
                            if(string.IsNullOrEmpty(q.U_QualificationCode))
                            {
                                continue;
                            }
                            newUdo.Qualifications.SetCurrentLine(newUdo.Qualifications.Count - 1);
                            newUdo.Qualifications.U_QualificationCode = q.U_QualificationCode;
                            newUdo.Qualifications.U_Class = q.U_Class;
                            newUdo.Qualifications.U_Description = q.U_Description;
                            newUdo.Qualifications.Add();
                        }
                            // Pushes the assembled copy onto the new form in one step.
                            newUdo.LoadToForm(duplicatedForm);
                    }
                    finally
                    {
                        duplicatedForm.Freeze(false);
                        // Releases this handler's COM reference to the new form. The source form
                        // is released separately in the outer finally.
                        DI.Tools.Memory.ReleaseComObject(duplicatedForm);
                    }

                }

                // Each row add or delete call gets a blank document of the trade object type, and
                // the context menu is disposed after the row change.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument("", ObjectTypes.Trade));
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else
                {
                    if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                    {
                        MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument("", ObjectTypes.Trade));
                        MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    }
                }
            }
            finally
            {
                // Released on every path, including when duplication throws.
                DI.Tools.Memory.ReleaseComObject(form);
            }
        }
    }


    [EnableEvent("DORBEFEN_Trade")]
    partial class TradeContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Kept across right-click events so that OnRightClickBefore and OnRightClickAfter share
        /// the same manager.
        /// </summary>
        private ContextMenuManager _contextMenuManager;

        public TradeContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
        }
        /// <summary>
        /// Builds the menu in a fixed order: base entries through BeforeRightClickEx, then matrix
        /// entries only for the two matrices, then FinalInitializeMenu.
        /// </summary>
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_Trade")
            {
                var form = eventInfo.CurrentForm;

                try
                {
                    _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                    // DORBEFEN_TRD1 and DORBEFEN_TRD2 are the two matrices where row add and delete
                    // entries are offered.
                    if (eventInfo.ItemUID == "DORBEFEN_TRD1" ||
                        eventInfo.ItemUID == "DORBEFEN_TRD2"
                        )
                    {
                        // The matrix collection is set up once, on the first right-click over a
                        // matrix, and reused afterwards.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                    }

                    _contextMenuManager.FinalInitializeMenu(form);
                }
                finally
                {
                    DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }
        /// <summary>
        /// Passes the after-event to the same manager used in OnRightClickBefore.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_Trade")
            {
                var form = eventInfo.CurrentForm;
                try
                {
                    _contextMenuManager.AfterRightClickEx(form);
                }
                finally
                {
                    DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }
    }
}
