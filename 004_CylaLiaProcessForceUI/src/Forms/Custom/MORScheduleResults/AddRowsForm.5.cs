/*
 * Sets up the add-rows form. It finds the "Data" data table and the "AddRowGrd" grid, and adds the
 * manufacturing order's user-field headers to the grid. It then makes the grid the form's settings
 * matrix and adds a single starting row. Any error is reported through ExceptionHandler, and the
 * form is shown and unfrozen either way. A private helper turns a pair of one-letter database type
 * codes into a UI field type.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Tools;
using SAPbouiCOM;
using Factory = CylaLia.ProcessForce.API.Core.Factory;



namespace CylaLia.ProcessForce.UI.Forms.Custom.MORScheduleResults
{
    [LoadForm(XmlPath: @"UI/Forms/Custom/MORScheduleResults/AddRowsForm.xml", FormTypes: new[] { "DORBEFEN_ADDMORROWS" }, RequiredLicensePlatform: RequiredLicenceType.SAPB1, RequiredLicensePackage: RequiredLicenceType.StandardPlus)]
    public class AddRowsForm : AbstractFormInitializer
    {
        private static string query = string.Empty;

        public AddRowsForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            Item item;
            try
            {
                var dataTable = form.DataSources.DataTables.Item("Data");
                item = form.Items.Item("AddRowGrd");
                Grid grid = item.Specific;
                // Adds the manufacturing order's user fields from table DORBEFEN_OMOR as column
                // headers of the grid.
                UDFInitializator.InitializeDataTableUserFieldsHeader(
                    (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder)
                     as IManufacturingOrder), ref form, "AddRowGrd", "DORBEFEN_OMOR");
                form.Settings.MatrixUID = "AddRowGrd";
                // Adds one row, so the grid opens with a single line rather than empty.
                dataTable.Rows.Add(1);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Runs even when setup throws, so a failed initialization still leaves the form
                // visible and unfrozen.
                form.Visible = true;
                form.Freeze(false);
            }

        }

        // Gets the type from value1 first and then, for some types, from value2. For example,
        // ("B","P") gives ft_Price, ("B","X") falls to default and gives ft_Quantity, ("M","B")
        // gives ft_AlphaNumeric, and ("M","X") gives ft_Text. Any unmatched value1 reaches the
        // final return and gives ft_AlphaNumeric.
        private BoFieldsType TranslateDBTypeToUITypeOfFields(string value1, string value2)
        {
            if (value1 == "A")
            {
                switch (value2)
                {
                    // Breaking here reaches the ft_AlphaNumeric return at the end, so every "A"
                    // subtype, listed or not, ends up alphanumeric.
                    case "":
                    case "I":
                        break;
                    case "?":
                    case "#":
                        return BoFieldsType.ft_AlphaNumeric;
                }
            }
            else if (value1 == "B")
            {
                switch (value2)
                {
                    case "%":
                        return BoFieldsType.ft_Percent;
                    case "M":
                    case "S":
                        return BoFieldsType.ft_Measure;
                    case "P":
                        return BoFieldsType.ft_Price;
                    case "R":
                        return BoFieldsType.ft_Rate;
                    default:
                        return BoFieldsType.ft_Quantity;
                }
            }
            else if (value1 == "D")
                return BoFieldsType.ft_Date;
            else if (value1 == "M")
                return value2 == "B" ? BoFieldsType.ft_AlphaNumeric : BoFieldsType.ft_Text;
            else if (value1 == "N")
                return BoFieldsType.ft_Integer;

            return BoFieldsType.ft_AlphaNumeric;
        }

        // Matches the form type given in the LoadForm attribute.
        public const string Code = "DORBEFEN_ADDMORROWS";
    }

}
