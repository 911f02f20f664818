/*
 * Opens the down-time document form. InitializeForm freezes the form, binds the user fields of a
 * new down-time document, sets the combo boxes, and loads the add-mode numbering series. Unless
 * the form opened in view mode, it switches to add mode and prefills Series and DocNum in the
 * "@DORBEFEN_ODTM" header data source. The document then exchanges values with the form, and the
 * form is resized to at least its XML size. Errors go to the status bar, and the finally block
 * always shows and unfreezes the form. The static GetDefaultSeries asks the company's
 * SeriesService for this form type's default series separately.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.Authorization;
using CylaLia.Core.Connection;
using CylaLia.Core.DI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.ResultSets;
using CylaLia.ProcessForce.API.Documents.DownTime;
using SAPbouiCOM;
using CylaLia.Core.SqlBuilder;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.Capacity;
using CylaLia.ProcessForce.API.UI.Tools;


namespace CylaLia.ProcessForce.UI.Forms.Custom.DownTime
{
    /// <summary>
    /// Registers form type "DORBEFEN_DownTime" from its XML file, tied to the "DORBEFEN_DownTime" object;
    /// it needs one of the two licence types listed.
    /// </summary>
    [LoadForm("DORBEFEN_DownTime", @"UI\Forms\Custom\DownTime\DORBEFEN_DownTimeForm.xml", new string[] { "DORBEFEN_DownTime" }, RequiredLicenceType.Factory, RequiredLicenceType.Pro)]
    public partial class DownTimeForm : AbstractFormInitializer
    {
        

        public DownTimeForm(Application appl) : base(appl) { }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                
                // Freezing stops redrawing while items are set up; the finally block unfreezes
                // even after an error.
                form.Freeze(true);
                var formItems = form.Items;
                // A new document with an empty key drives the user-field setup and the form load
                // and unload below.
                IDownTime doc = UdoFactoryClass.CreateDocument("", ObjectTypes.DownTime);
                UDFInitializator.InitializeUserFields(doc, ref form);
                var preSrsCbx = formItems.Item("preSrsCbx").Specific as SAPbouiCOM.ComboBox;
                // Description-only expansion makes the combo show each valid value's description
                // rather than its code.
                preSrsCbx.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                var porDNmBox = formItems.Item("porDNmBox").Specific as SAPbouiCOM.ComboBox;
                // The series combo is filled with the series usable for this form type in add
                // mode.
                preSrsCbx.ValidValues.LoadSeries(FormTypeEx, BoSeriesMode.sf_Add);
                var ststusBox = formItems.Item("ststusBox").Specific as SAPbouiCOM.ComboBox;
                ststusBox.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;

                // In view mode the form keeps its mode and no numbering is written.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;
                    int DocNum = 0;
                    // The default series comes back as the result, and the next number arrives
                    // through the ref parameter; both are stored as strings in row 0.
                    int DefaultSeries = CylaLia.Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(), FormTypeEx, ref DocNum);
                    SAPbouiCOM.DBDataSource dbDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_ODTM");
                    dbDataSource.SetValue("Series", 0, DefaultSeries.ToString());
                    dbDataSource.SetValue("DocNum", 0, DocNum.ToString());
                    

                }

                form.Settings.MatrixUID = "Reasons";

                // The document first takes the form's values, including the series and number set
                // above, and then writes its own back.
                doc.LoadFromForm(form);
                doc.LoadToForm(form);

                form.Freeze(true);
                // Each side takes the larger of the current and original XML size: a form 500 high
                // with an original of 600 grows to 600, while one 700 high stays 700.
                int height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                int width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                form.Resize(width, height);
                form.Freeze(false);
            }
            catch (Exception ex)
            {
                // The exception is shown in the status bar with its message and not rethrown.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", ex.Message);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }


        // Returns the default series number for FormTypeEx, or -1 when the service returns none.
        public static int GetDefaultSeries()
        {
            try
            {
                SAPbobsCOM.SeriesService seriesService = (SAPbobsCOM.SeriesService)ConnectionHolder.Company.GetCompanyService().GetBusinessService(SAPbobsCOM.ServiceTypes.SeriesService);
                SAPbobsCOM.DocumentTypeParams docTypeParam = (SAPbobsCOM.DocumentTypeParams)seriesService.GetDataInterface(SAPbobsCOM.SeriesServiceDataInterfaces.ssdiDocumentTypeParams);
                docTypeParam.Document = FormTypeEx;
                SAPbobsCOM.Series series = seriesService.GetDefaultSeries(docTypeParam);
                if (series != null)
                    return series.Series;
                return -1;
            }
            catch (Exception ex)
            {
                // Any failure is rethrown with the original exception kept as the inner exception.
                throw new Exception("An error occurred while the default series were obtained.", ex);
            }
        }


        // Holds nothing but an empty constructor.
        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        } // intenal class ChooseFromLists
    }
}
