/*
 * Fills the serial-generation form's user data sources from Data, the parent form and the
 * warehouse, then shows it. Data is also stored with FormDataHolder under the form's unique ID and
 * the key "DataSer".
 */
using System.Globalization;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Core.Data.Tables;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.GenerateSerials
{
    [LogExceptions]
    [Trace]
    [LoadForm("UI/Forms/Custom/GenerateSerials/DORBEFEN_GenerateSerialsForm.xml", new string[] { "DORBEFEN_SerGenSP" }, RequiredLicenceType.SerialNumbers, RequiredLicenceType.Basic)]
    class GenerateSerialsForm : AbstractFormInitializer
    {
        public GenerateSerialsForm(Application app)
            : base(app)
        {
        }

        public override void InitializeForm(Form form)
        {
            FormDataHolder.SetResource(form.UniqueID, "DataSer", Data);
            UserDataSources userSources = form.DataSources.UserDataSources;

            userSources.Item("Counter").Value = "1";
            userSources.Item("ParentUID").Value = ParentFormUID;
            // Invariant culture keeps the number format the same whatever the user's locale is,
            // for example 2.5 rather than 2,5.
            userSources.Item("Qty").ValueEx = Data.Quantity.ToString(CultureInfo.InvariantCulture);
            // Only a shop floor report parent sets MaxQty to the quantity itself. Any other parent
            // type gets the fixed value "-100".
            if (ParentFormType == myFormType.ShopFloorReport)
                userSources.Item("MaxQty").ValueEx = Data.Quantity.ToString(CultureInfo.InvariantCulture);
            else
                userSources.Item("MaxQty").ValueEx = "-100";
            userSources.Item("ItemCode").Value = Data.ItemCode;
            userSources.Item("ItemName").Value = ItemUtils.GetItemName("", Data.ItemCode);
            userSources.Item("Revision").Value = Data.Revision;
            userSources.Item("Class").Value = Data.Classification;
            userSources.Item("Whs").Value = Whs;

            // The form is made visible only after every data source above has been set.
            form.Visible = true;
        }
    }
}
