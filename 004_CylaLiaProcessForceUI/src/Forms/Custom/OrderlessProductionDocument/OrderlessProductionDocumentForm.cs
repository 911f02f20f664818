/*
 * Prepares the SAP Business One form for an orderless production document when it loads. It binds
 * the document's user-defined fields and fills the series combo for add mode. It also writes the
 * default series and its next document number into the header data source, hides the branch column
 * when branches are disabled, and keeps the form at least as large as its XML layout. A static
 * helper reads the company's default series through the DI SeriesService and returns -1 when no
 * series comes back. Initialization errors are shown on the status bar and registered, and the
 * form is then shown and unfrozen in every case.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.Core.Messages;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using System.Threading;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.Common;

namespace CylaLia.ProcessForce.UI.Forms.Custom.OrderlessProductionDocument
{
    [LoadForm("DORBEFEN_OlProd", "UI\\Forms\\Custom\\OrderlessProductionDocument\\OrderlessProductionDocumentForm.xml", new[] { "DORBEFEN_OlProd" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.ProcessForceLimited)]
    public class OrderlessProductionDocumentForm : AbstractFormInitializer
    {
        [Log(AttributeExclude = true)]
        public OrderlessProductionDocumentForm(Application appl) : base(appl)
        {
        }

        [Log]
        public static int GetDefaultSeries()
        {
            try
            {
                SeriesService seriesService = ConnectionHolder.Company.GetCompanyService().GetBusinessService(ServiceTypes.SeriesService);
                DocumentTypeParams dtParams = seriesService.GetDataInterface(SeriesServiceDataInterfaces.ssdiDocumentTypeParams);
                dtParams.Document = FormTypeEx;

                var series = seriesService.GetDefaultSeries(dtParams);
                // A null result from GetDefaultSeries becomes -1, so callers must test for that
                // value instead of a null.
                return series?.Series ?? -1;
            }
            catch(Exception exception)
            {
                // Any failure from the service calls is wrapped in one message, with the original
                // exception kept as the inner exception.
                throw new Exception("An error occurred while the default series were obtained.", exception);
            }
        }

        [Log]
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
                #region Items
                var Items = form.Items;
                #endregion
                // This document bean is used twice: first to add its user fields to the form, then
                // later to load data from the form and back to it.
                IOrderlessProductionDocument OrderlessProductionDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderlessProductionDocument);
                UDFInitializator.InitializeUserFields(OrderlessProductionDocument, ref form);

                ComboBox cbSeries = form.Items.Item("Series").Specific as ComboBox;
                cbSeries.ValidValues.LoadSeries(FormTypeEx, BoSeriesMode.sf_Add);
                cbSeries.ExpandType = BoExpandType.et_DescriptionOnly;
                // The mode and the header values are set only when at least one series was loaded.
                // A form that is already in view mode keeps that mode.
                if(cbSeries.ValidValues.Count > 0)
                {
                    if(form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_ADD_MODE;
                    int docnum = 0;
                    // docnum is passed by ref and receives the next number for the returned
                    // series. Both values are then stored as strings on row 0 of the header table.
                    int series = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(), FormTypeEx, ref docnum);
                    var dbDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_OPRD");
                    dbDataSource.SetValue("Series", 0, series.ToString());
                    dbDataSource.SetValue("DocNum", 0, docnum.ToString());
                }
                form.Settings.MatrixUID = "Lines";
                (OrderlessProductionDocument as UIUDOBean).LoadFromForm(form);
                (OrderlessProductionDocument as UIUDOBean).LoadToForm(form);

                Matrix mtxDocumentLine = form.Items.Item("Lines").Specific as Matrix;
                if(!ItemUtils.BrancheEnabled())
                {
                    mtxDocumentLine.Columns.Item("branch").Visible = false;
                }
                Column col = mtxDocumentLine.Columns.Item("ttcol");
                col.ExpandType = BoExpandType.et_DescriptionOnly;
                col.DisplayDesc = true;
                (UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);
                Thread.Sleep(10);

                form.Freeze(true);
                // Each dimension is raised to the XML size but never shrunk. For example, a
                // 400-high form with a 500 layout height becomes 500 high, while a 600-high form
                // stays 600.
                int height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                int width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                form.Resize(width, height);
                form.Freeze(false);

            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // This runs even after an error, so a form that failed to initialize is still
                // shown. It also balances the earlier Freeze(true) calls.
                form.Visible = true;
                form.Freeze(false);
            }

        }
    }
}
