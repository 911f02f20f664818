/*
 * Sets up the serial template form and fills its header with default values. InitializeForm
 * freezes the form and adds user-defined fields from a new serial template document. On row 0 of
 * the "@DORBEFEN_OSTM" data source it sets three date formats and three counters. It then clicks
 * item "Dst" and finally shows and unfreezes the form. Errors appear in the status bar and are not
 * rethrown.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.SerialTemplate;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using SAPbouiCOM.Framework;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Forms.Custom.SerialTemplate
{
    /// <summary>
    /// Bound to form type DORBEFEN_69 and gated on both Quality Management and base licences.
    /// </summary>
    [LoadForm("UI/Forms/Custom/SerialTemplate/DORBEFEN_SerialTemplate.xml", new string[] { "DORBEFEN_69" }, RequiredLicenceType.QualityManagement, RequiredLicenceType.BaseProcessForce)]
    internal partial class SerialTemplateForm : AbstractFormInitializer
    {
        public SerialTemplateForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // The user fields are added before the header defaults are written.
                UDFInitializator.InitializeUserFields(Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.tSerialTemplate) as ISerialTemplate, ref form);
                var datasource = form.DataSources.DBDataSources.Item("@DORBEFEN_OSTM");

                // The three date format fields all start as "yyyy-MM-dd", so 5 March 2024 would
                // appear as 2024-03-05.
                datasource.SetValue("U_DistDtFr", 0, "yyyy-MM-dd");
                datasource.SetValue("U_MnfDtFr", 0, "yyyy-MM-dd");
                datasource.SetValue("U_LotDtFrmt", 0, "yyyy-MM-dd");
                // SetValue takes strings, so the counters start as the text "0".
                datasource.SetValue("U_DistCntr", 0, "0");
                datasource.SetValue("U_LotCntr", 0, "0");
                datasource.SetValue("U_MnfCntr", 0, "0");
                // The item with UID "Dst" gets a regular click while the form is still frozen,
                // before it is shown.
                form.Items.Item("Dst").Click(BoCellClickType.ct_Regular);
            }
            catch (global::System.Exception e)
            {
                // The status bar message uses the form-init error key plus the exception text.
                // Because the exception is swallowed, the finally block still runs.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_FormTypeEx_FormInitError",e.Message);
            }
            finally
            {
                // The form is shown and unfrozen whether or not the defaults were written.
                form.Visible = true;

                form.Freeze(false);
            }
        }

        internal partial class Controls
        {
            internal partial class Dist
            {
            }

            internal partial class Manufacturing
            {
            }

            internal partial class Lot
            {
            }
        }

        internal partial class DataSources
        {
            internal class DataTables
            {
            }

            internal class DbDataSources
            {
            }

            internal class UserDataSources
            {
            }
        }

        internal class ChooseFromLists
        {
        }
    }
}
