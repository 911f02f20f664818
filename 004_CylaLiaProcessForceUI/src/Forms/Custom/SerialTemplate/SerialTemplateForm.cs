/*
 * Sets up the serial template form on load. It freezes the form, binds user-defined fields from a
 * new serial template document, seeds the header record of @DORBEFEN_OSTM with default date
 * formats and zero counters, and clicks item "Dst". Errors appear in the status bar under one
 * message key. Either way, the finally block shows the form and unfreezes it. The nested classes
 * are empty.
 */
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.SerialTemplate
{
    [LoadForm("DORBEFEN_SerialTemplate", "UI/Forms/Custom/SerialTemplate/DORBEFEN_SerialTemplate.xml", new[] { "DORBEFEN_69" }, licenceType: RequiredLicenceType.PPEnterprise, relativeToAssemblyLocation: true)]
    partial class SerialTemplateForm : AbstractFormInitializer
    {
        public SerialTemplateForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);


                // Fields are bound before the defaults are written, so the user fields are already
                // on the form when SetValue runs.
                UDFInitializator.InitializeUserFields(UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialTemplate) as API.Documents.SerialTemplate.ISerialTemplate, ref form);

                // Set Default values to be in the right format for proper date match.
                var dbDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_OSTM");
                // Row 0 is the single header record. The pattern is a date format string, so a
                // date written with it gets a four-digit year, then a two-digit month and day,
                // separated by hyphens.
                dbDataSource.SetValue("U_DistDtFr", 0, "yyyy-MM-dd");
                dbDataSource.SetValue("U_MnfDtFr", 0, "yyyy-MM-dd");
                dbDataSource.SetValue("U_LotDtFrmt", 0, "yyyy-MM-dd");
                // SetValue takes strings, so each counter starts as the text "0" in the
                // distribution, lot and manufacturing fields.
                dbDataSource.SetValue("U_DistCntr", 0, "0");
                dbDataSource.SetValue("U_LotCntr", 0, "0");
                dbDataSource.SetValue("U_MnfCntr", 0, "0");

                // The click acts as a user click on "Dst" after the defaults are in place.
                form.Items.Item("Dst").Click();

            }
            catch (System.Exception ex)
            {
                // Only the message text is shown and the exception is not rethrown, so setup stops
                // silently apart from the status bar.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_FormTypeEx_FormInitError", ex.Message);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }

        }

        internal class Controls
        {
            internal class Dist
            {
            }

            internal class Manufacturing
            {
            }

            internal class Lot
            {
            }
        }

        internal class DataSources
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
