/*
 * Handles a context-menu click for the form type the attribute enables. When the clicked entry is
 * "SSCcm", it reads the business partner code and name from row 0 of the form's OCRD data source.
 * It then either opens the existing supplier score card for that code and runs its summary and
 * detail queries, or loads a new score card form and fills in the code and name through the score
 * card model. Errors in that work are shown through ExceptionHandler, and afterwards the "SSCcm"
 * entry is removed from menu "1280".
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.Core.S95.Extensions;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Exceptions;
namespace CylaLia.ProcessForce.UI.Events.SAP.BusinessParnters
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.Other.SupplierScoreCard;
    using CylaLia.ProcessForce.API.UI.Forms;
    using CylaLia.ProcessForce.UI.Events.Custom.SupplierScoreCard;
    using SAPbouiCOM;
    using System;

    [EnableEvent("134")]
    internal class BusinessParntersContextMenuEventHandler : ApplicationContextMenuEvent
    {
        [Log]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // Only clicks whose MenuUID is "SSCcm" are acted on; every other menu click passes
                // through with no effect.
                if (menuEvent.MenuUID == "SSCcm")
                {
                    Form form = menuEvent.CurrentForm;
                    var lpFormUID = form.UniqueID;
                    try
                    {
                        string BpCode = string.Empty;
                        string BpName = string.Empty;

                        DataSource dataSources = form.DataSources;
                        var dBDataSources = dataSources.DBDataSources;
                        DBDataSource ocrd = dBDataSources.Item("OCRD");
                        try
                        {
                            // Index 0 reads the first row of the data source.
                            BpCode = ocrd.GetValue("CardCode", 0);
                            BpName = ocrd.GetValue("CardName", 0);
                        }
                        finally
                        {
                            // Releases the three COM wrappers obtained above in one call, whether
                            // or not the reads succeeded.
                            Memory.ReleaseComObject(ocrd, dBDataSources, dataSources);
                        }

                        // An empty first argument is passed along with the code; a true result
                        // opens the existing card instead of creating another.
                        if (SupplierScoreCardTools.CheckIfSupplierScoreCardAlreadyExists("", BpCode))
                        {
                            FormOpener.OpenSupplierScoreCardReturnForm(BpCode).ExecuteSummaryAndDetailsQueries();
                        }
                        else
                        {
                            Form sscFormCreateNew = FormDispatcher.Dispatch("DORBEFEN_SSC").LoadForm();

                            var sscModel = (ISupplierScoreCard)UdoFactoryClass.CreateDocument("", ObjectTypes.extNone_SupplierScoreCard);
                            // The model first reads the freshly loaded form, so the write-back
                            // keeps the form's other values and changes only the partner code and
                            // name.
                            sscModel.LoadFromForm(sscFormCreateNew);

                            sscModel.U_BpCode = BpCode;
                            sscModel.DS_BpName = BpName;

                            sscModel.LoadToForm(sscFormCreateNew);
                        }


                    }
                    catch (Exception e1)
                    {
                        // Failures are reported to the user here rather than propagated, so the
                        // menu cleanup in finally still runs.
                        ExceptionHandler.RegisterErrorAndDisplay(e1.Message, true, e1);
                    }
                    finally
                    {
                        try
                        {
                            // Runs whether the open or create succeeded or failed, so the "SSCcm"
                            // entry is removed after each use; any error during removal is
                            // swallowed.
                            var SapBusinessMenu = ConnectionHolder.Application.Menus.Item("1280");
                            if (SapBusinessMenu.SubMenus.Exists("SSCcm"))
                            {
                                SapBusinessMenu.SubMenus.RemoveEx("SSCcm");
                            }
                        }
                        catch
                        {
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }



        /// <summary>
        /// Nothing happens after the click; all the work is done in the before-click handler.
        /// </summary>
        [Log]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        { }

    }
}
