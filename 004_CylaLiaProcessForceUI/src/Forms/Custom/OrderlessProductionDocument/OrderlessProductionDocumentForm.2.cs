/*
 * Prepares the orderless production document form and supplies its default series.
 * GetDefaultSeries asks the SAP Business One DI API series service for the default series of the
 * DORBEFEN_OlProd document type. InitializeForm runs with the form frozen and adds user fields
 * from a new UDO. When any series exist for adding, it presets Series and DocNum in the
 * @DORBEFEN_OPRD data source. It then passes the UDO through the form, hides the branch column
 * when branches are off and makes ttcol show descriptions. Finally it runs the form resizer and
 * enforces at least the XML size. Errors are shown and registered, not rethrown.
 */
using System;



using CylaLia.Core.UI.Events;
using CylaLia.DataAccess;
using CylaLia.Core.UI.Menu;

using CylaLia.Core;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;

using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;

using SAPbouiCOM;

using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Items;

using CylaLia.Core.Helpers;

using System.Xml.Serialization;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Connection;
using System.Threading;
using CylaLia.ProcessForce.Controls;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.DatabaseManagment;
using CylaLia.ProcessForce.DataAccess.DatedTaxRates;
using CylaLia.ProcessForce.API.UI.Tools;
using ItemUtils = CylaLia.Core.DI.Tools.ItemUtils;

namespace CylaLia.ProcessForce.UI.Forms.Custom.OrderlessProductionDocument
{
    [LoadForm(XmlFile: @"UI\Forms\Custom\OrderlessProductionDocument\OrderlessProductionDocumentForm.xml", SQL: new string[] { "DORBEFEN_OlProd" }, RequiredEnterpriseLicense: RequiredLicenceType.MarketingDocuments, RequiredProcessForceLicense: RequiredLicenceType.StagesConsumptionProductionReceipt)]
    public class OrderlessProductionDocumentForm : AbstractFormInitializer
    {
        public OrderlessProductionDocumentForm(Application appl) : base(appl)
        {
        }

        public static int GetDefaultSeries()
        {
            try
            {
                SAPbobsCOM.SeriesService oSeriesService = ConnectionHolder.Company.GetCompanyService().GetBusinessService(SAPbobsCOM.ServiceTypes.SeriesService);
                SAPbobsCOM.DocumentTypeParams oDocumentTypeParam = oSeriesService.GetDataInterface(SAPbobsCOM.SeriesServiceDataInterfaces.ssdiDocumentTypeParams);
                oDocumentTypeParam.Document = "DORBEFEN_OlProd";

                SAPbobsCOM.Series oSeries = oSeriesService.GetDefaultSeries(oDocumentTypeParam);

                // A null series gives -1. Any exception from the service is rethrown wrapped, with
                // the original as the inner exception.
                return oSeries != null ? oSeries.Series : -1;
            }
            catch (Exception ex)
            {
                throw new Exception("An error occurred while the default series were obtained.", ex);
            }
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);

                Items oItems = form.Items;

                var mUDO = (IOrderlessProductionDocument)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OPRD_UDO);
                UDFInitializator.InitializeUserFields(mUDO, ref form);

                ComboBox seriesCbx = oItems.Item("Series").Specific as ComboBox;
                seriesCbx.ValidValues.LoadSeries(FormTypeEx, BoSeriesMode.sf_Add);
                seriesCbx.ExpandType = BoExpandType.et_DescriptionOnly;

                // With no series loaded, the form keeps its mode and the header's Series and
                // DocNum are left untouched. Otherwise add mode is set unless the form is in view
                // mode.
                if (seriesCbx.ValidValues.Count > 0)
                {
                    if(form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_ADD_MODE;
                    int DocNum = 0;
                    // Unlike GetDefaultSeries above, this goes through DocumentsHelper with
                    // FormTypeEx and also returns a document number through ref DocNum.
                    int Series = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(), FormTypeEx, ref DocNum);
                    
                    DBDataSource dataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_OPRD");
                    dataSource.SetValue("Series", 0, Series.ToString());
                    dataSource.SetValue("DocNum", 0, DocNum.ToString());
                }
        
                form.Settings.MatrixUID = "Lines";

                UIUDOBean uiUDO = mUDO;

                uiUDO.LoadFromForm(form);
                uiUDO.LoadToForm(form);

                Matrix matrix = oItems.Item("Lines").Specific as Matrix;
                // ItemUtils here resolves to the alias declared in the usings for
                // CylaLia.Core.DI.Tools.ItemUtils.
                if (!ItemUtils.BrancheEnabled())
                {
                    Column oBranchCol = matrix.Columns.Item("branch");
                    oBranchCol.Visible = false;
                }

                Column cstctgrs = matrix.Columns.Item("ttcol");
                cstctgrs.ExpandType = BoExpandType.et_DescriptionOnly;
                // Makes the ttcol column show descriptions, in its cells and in its dropdown
                // alike.
                cstctgrs.DisplayDesc = true;

                ((ApplicationItemEvent)UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx)).formresizer.UpdateFromOnLoad(form);

                Thread.Sleep(10);
                form.Freeze(true);

                // Grows the form back to at least originalXmlHeight and originalXmlWidth if the
                // resizer left it smaller. A width of 700 against an XML width of 820 becomes 820,
                // while a larger height is kept.
                int newheight = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                int newwidth = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                form.Resize(newwidth, newheight);

                form.Freeze(false);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            finally
            {
                // The form is shown and unfrozen even after a failure, so the user sees it whether
                // or not setup completed.
                form.Visible = true;
                form.Freeze(false);
            }
        }
    }
}
