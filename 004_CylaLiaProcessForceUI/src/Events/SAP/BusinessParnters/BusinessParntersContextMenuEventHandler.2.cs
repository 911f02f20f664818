/*
 * Acts on a click of the "SSCcm" context-menu entry. It reads the card code and name of the
 * business partner on the current form, then checks whether a supplier score card already exists
 * for that code. If one exists, it opens that score card and runs its summary and detail queries.
 * If none exists, it opens a blank score card form prefilled with the partner. In every case it
 * then removes "SSCcm" from menu "1280".
 */
using System;
using CylaLia.Core.Forms.Arguments;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Other.SupplierScoreCard;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.SupplierScoreCard;

namespace CylaLia.ProcessForce.UI.Events.SAP.BusinessParnters
{
    [EnableEvent("134")]
    class BusinessParntersContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Other menu UIDs reach no code here, so the click passes through untouched.
            if (menuEvent.MenuUID == "SSCcm")
            {
                SAPbouiCOM.Form form = menuEvent.CurrentForm;
                String FormUID = form.UniqueID;

                try
                {
                    string selectedbpcardCode = String.Empty;
                    string selectedbpName = String.Empty;

                    SAPbouiCOM.DataSource dataSource = form.DataSources;
                    SAPbouiCOM.DBDataSources dbDataSource = dataSource.DBDataSources;
                    // Card code and name are read from record offset 0 of the OCRD data source,
                    // the first record held by the form.
                    SAPbouiCOM.DBDataSource dbDs = dbDataSource.Item("OCRD");
                    try
                    {
                        selectedbpcardCode = dbDs.GetValue("CardCode", 0);
                        selectedbpName = dbDs.GetValue("CardName", 0);
                    }
                    finally
                    {
                        // The wrappers are released in the reverse order they were fetched, inside
                        // finally, so they are freed even when GetValue throws.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dbDs);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dbDataSource);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                    }

                    // The lookup is keyed on the partner code alone; the first argument is passed
                    // empty.
                    bool recordsFound = SupplierScoreCardTools.CheckIfSupplierScoreCardAlreadyExists(String.Empty, selectedbpcardCode);

                    if (recordsFound)
                    {
                        // The form returned by the opener is handed straight to the query runner,
                        // so the queries fill that opened form.
                        SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(FormOpener.OpenSupplierScoreCardReturnForm(selectedbpcardCode));
                    }
                    else
                    {
                        // The form must exist before LoadFromForm binds the bean to it. The
                        // partner fields are set only after that load, or they would be
                        // overwritten, and LoadToForm then writes them back into the form.
                        SAPbouiCOM.Form supplierScoreCardForm = FormDispatcher.Dispatch("DORBEFEN_SSC").LoadForm();

                        ISupplierScoreCard SSC = (ISupplierScoreCard)UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.pf_SupplierScoreCard);
                        (SSC as UIUDOBean).LoadFromForm(supplierScoreCardForm);

                        SSC.U_BpCode = selectedbpcardCode;
                        SSC.DS_BpName = selectedbpName;
                        (SSC as UIUDOBean).LoadToForm(supplierScoreCardForm);
                    }
                }
                catch (Exception exception)
                {
                    // An error is reported to the user here, and the finally block below still
                    // removes the menu entry.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
                }
                finally
                {
                    try
                    {
                        // The Exists check keeps RemoveEx from running on an entry that is already
                        // gone. Any error during removal is caught and dropped, so it cannot
                        // replace the outcome of the click.
                        SAPbouiCOM.MenuItem rootMenu = CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1280");
                        if (rootMenu.SubMenus.Exists("SSCcm"))
                            rootMenu.SubMenus.RemoveEx("SSCcm");
                    }
                    catch { }
                }
            }
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
    }
}
