/*
 * Initializes the down time document form. It creates a down time UDO bean and prepares user
 * fields and the series and status combos. Outside view mode, it switches to add mode and writes a
 * default series and document number into row 0 of @DORBEFEN_ODTM. The bean then reads the form
 * and writes itself back, and the form is enlarged to at least its original XML size. Any error is
 * shown on the status bar, while the form is still made visible and unfrozen.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.DownTime;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbobsCOM;
using SAPbouiCOM;
using Application = SAPbouiCOM.Application;

namespace CylaLia.ProcessForce.UI.Forms.Custom.DownTime
{
    /// <summary>
    /// Registers this initializer for the DORBEFEN_DownTime form type, loaded from the XML layout and
    /// gated by the two licence types given.
    /// </summary>
    [LoadForm(@"UI\Forms\Custom\DownTime\DORBEFEN_DownTimeForm.xml", new[] { "DORBEFEN_DownTime" }, RequiredLicenceType.Extended, RequiredLicenceType.DontShow)]
    public class DownTimeForm : AbstractFormInitializer
    {
        public DownTimeForm(Application appl) : base(appl)
        {
        }


        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);

                var fItems = form.Items;

                // A document with an empty key drives the user field setup and the later
                // LoadFromForm/LoadToForm pass.
                IDownTime downTime = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DownTimeDocument);
                UDFInitializator.InitializeUserFields(downTime, ref form);
                ComboBox preDNmSerie = fItems.Item("preSrsCbx").Specific as ComboBox;
                preDNmSerie.ExpandType = BoExpandType.et_DescriptionOnly;
                EditText docDnum = fItems.Item("porDNmBox").Specific as EditText;

                // The series offered are those for FormTypeEx in add mode.
                preDNmSerie.ValidValues.LoadSeries(FormTypeEx, BoSeriesMode.sf_Add);
                (fItems.Item("ststusBox").Specific as ComboBox).ExpandType = BoExpandType.et_DescriptionOnly;
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_ADD_MODE;
                    int tempDocNum = 0;
                    // Returns the default series and fills tempDocNum through ref; both go into
                    // row 0 of the header data source.
                    int series = CylaLia.Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(CylaLia.Core.Connection.ConnectionHolder.GetCompany(), FormTypeEx, ref tempDocNum);
                    DBDataSource dtSource = form.DataSources.DBDataSources.Item("@DORBEFEN_ODTM");
                    dtSource.SetValue("Series", 0, series.ToString());
                    dtSource.SetValue("DocNum", 0, tempDocNum.ToString());
                    // Series is written again with the SeriesService default, so that value
                    // replaces the one from DocumentsHelper; when no default exists it is -1.
                    int defaultSeries = GetDefaultSeries();
                    form.DataSources.DBDataSources.Item("@DORBEFEN_ODTM").SetValue("Series", 0, defaultSeries.ToString());

                }

                form.Settings.MatrixUID = "Reasons";
                (downTime as UIUDOBean).LoadFromForm(form);
                (downTime as UIUDOBean).LoadToForm(form);
                form.Freeze(true);
                // Each side keeps the larger of its current and original XML size, so the form is
                // resized to no smaller than its layout.
                var forceHeight = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                var forceWidth = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                form.Resize(forceWidth, forceHeight);
                form.Freeze(false);


            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", ex.Message);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Asks the company's SeriesService for the default series of FormTypeEx; it returns -1 if
        // the service gives null and wraps any failure with its own message.
        public static int GetDefaultSeries()
        {
            try
            {
                SeriesService SeriesService = ConnectionHolder.Company.GetCompanyService().GetBusinessService(ServiceTypes.SeriesService);
                DocumentTypeParams oDocumentTypeParams = SeriesService.GetDataInterface(SeriesServiceDataInterfaces.ssdiDocumentTypeParams);
                oDocumentTypeParams.Document = FormTypeEx;
                Series oSeries = SeriesService.GetDefaultSeries(oDocumentTypeParams);
                return oSeries != null ? oSeries.Series : -1;
            }
            catch (Exception e)
            {
                throw new Exception(@"An error occurred while the default series were obtained.", e);
            }
        }

        internal class ChooseFromLists
        {
        }
    }

  
}
