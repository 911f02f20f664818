/*
 * Seeds the serial-generation form from the Data, ParentFormUID, ParentFormType and Whs members of
 * this partial class. InitializeForm parks Data in FormDataHolder under the new form's UniqueID,
 * fills the user data sources the XML layout binds to, and then shows the form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Tools.Helpers;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.CustomForms;
using CylaLia.ProcessForce.Database.Tools;
using SAPbouiCOM;
using System.Globalization;


namespace CylaLia.ProcessForce.UI.Forms.Custom.GenerateSerials
{
	[LoadForm("UI/Forms/Custom/GenerateSerials/DORBEFEN_GenerateSerialsForm.xml", new[] { "DORBEFEN_SerGenSP" }, RequiredLicenceType.Enterprise, RequiredLicenceType.Basic)]
	partial class GenerateSerialsForm : AbstractFormInitializer
	{
		public GenerateSerialsForm(SAPbouiCOM.Application app) : base(app)
		{
			
		}

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // The object is keyed by form.UniqueID and the name "DataSer", so it can be fetched
            // again by anyone holding the form's UID.
            FormDataHolder.SetResource(form.UniqueID, "DataSer", Data);
            var uds = form.DataSources.UserDataSources;
            uds.Item("Counter").Value = "1";
            uds.Item("ParentUID").Value = ParentFormUID;
            // ValueEx gets invariant-culture text, so the number's format does not depend on the
            // client's regional settings.
            uds.Item("Qty").ValueEx = Data.Quantity.ToString(CultureInfo.InvariantCulture);
            // Only a production-order parent sets MaxQty to the same value as Qty. Any other
            // parent type gets the fixed value -100.
            if (ParentFormType == FormTypeConstants.fcProductionOrder)
            {
                uds.Item("MaxQty").ValueEx = Data.Quantity.ToString(CultureInfo.InvariantCulture);
            } else
            {
                uds.Item("MaxQty").ValueEx = "-100";
            }
            uds.Item("ItemCode").Value = Data.ItemCode;
            uds.Item("ItemName").Value = CylaLia.Core.DI.Tools.ItemUtils.GetItemName("", Data.ItemCode);
            uds.Item("Revision").Value = Data.Revision;
            uds.Item("Class").Value = Data.Classification;
            uds.Item("Whs").Value = Whs;
            form.Visible = true;
        }
	}
}
