/*
 * Handles context-menu clicks on a trade form. A "Duplicate" click reads the open form into a
 * trade document and opens a new form of the same registered kind in add mode. It copies the
 * header fields and every filled rate and qualification row into that form, then closes the
 * original. Matrix add-row and delete clicks go to MatrixContextMenuManager with a new trade
 * document, and the context menu is disposed afterwards. The outer finally releases the current
 * form's COM reference on every path.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Trade
{
    [EnableEvent("DORBEFEN_Trade")]
    class TradeContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Adds nothing before the click and only defers to the base handler.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickBefore(ref menuEvent, BubbleEvent);
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickAfter(ref menuEvent, BubbleEvent);
            // Taken before the try so that the outer finally can release it whichever branch runs
            // or throws.
            Form form = menuEvent.CurrentForm;
            try
            {
                if (menuEvent.MenuUID == "Duplicate")
                {
                    Form duplicateForm = null;
                    // The source document is filled from the form being duplicated, before the new
                    // form is opened.
                    CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade.ITrade tradeSource = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Trade);
                    ((CylaLia.ProcessForce.API.Core.UIUDOBean)tradeSource).LoadFromForm(form);
                    duplicateForm = Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_Trade").LoadForm();
                    try
                    {
                        // Freezing hides repaints during the many field writes, and the inner
                        // finally unfreezes the form even if copying throws.
                        duplicateForm.Freeze(true);
                        duplicateForm.Mode = BoFormMode.fm_ADD_MODE;
                        // Loaded from the fresh form, so its line collections start with that
                        // form's default empty row.
                        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade.ITrade trade = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Trade);
                        ((CylaLia.ProcessForce.API.Core.UIUDOBean)trade).LoadFromForm(duplicateForm);
                        trade.Code = tradeSource.Code;
                        trade.U_Description = tradeSource.U_Description;
                        trade.U_Class = tradeSource.U_Class;
                        // Rows with no department or with a rate of zero or less are skipped, so a
                        // source row with U_HourlyRate 0 is not copied.
                        foreach (CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade.IRate row in tradeSource.Rates)
                            if (!string.IsNullOrEmpty(row.U_Department) && row.U_HourlyRate > 0)
                            {
                                // Each kept row overwrites the trailing empty line, and Add then
                                // appends a new one, so after two copied rows the count goes from
                                // 1 to 3.
                                trade.Rates.SetCurrentLine(trade.Rates.Count - 1); //last empty for default row
                                trade.Rates.U_TypeOfHours = row.U_TypeOfHours;
                                trade.Rates.U_Department = row.U_Department;
                                trade.Rates.U_HourlyRate = row.U_HourlyRate;
                                trade.Rates.U_StartDate = row.U_StartDate;
                                trade.Rates.U_EndDate = row.U_EndDate;
                                trade.Rates.U_Currency = row.U_Currency;
                                trade.Rates.Add();

                            }
                        // A qualification row is kept whenever it has a code, whatever its class
                        // or description.
                        foreach (CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade.IQualification row in tradeSource.Qualifications)
                            if (!string.IsNullOrEmpty(row.U_QualificationCode))
                            {
                                trade.Qualifications.SetCurrentLine(trade.Qualifications.Count - 1); //last empty for default row
                                trade.Qualifications.U_QualificationCode = row.U_QualificationCode;
                                trade.Qualifications.U_Class = row.U_Class;
                                trade.Qualifications.U_Description = row.U_Description;
                                trade.Qualifications.Add();
                            }

                    

                        ((CylaLia.ProcessForce.API.Core.UIUDOBean)trade).LoadToForm(duplicateForm);
                        // The original is closed only after its data has been copied into the new
                        // document and written to the new form.
                        form.Close();
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                    }
                    finally
                    {
                        duplicateForm.Freeze(false);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(duplicateForm);
                    }


                }
                // This is a separate if rather than an else, so the matrix menu types are still
                // checked after a Duplicate click.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.AddRow)
                {
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Trade));
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    // Returning here still runs the outer finally, as does the delete branch below
                    // when it falls through.
                    return;
                }
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Trade));
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
    }
}
