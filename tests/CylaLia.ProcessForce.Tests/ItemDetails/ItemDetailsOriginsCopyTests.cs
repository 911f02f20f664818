using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;

namespace CylaLia.ProcessForce.Tests.ItemDetails
{
    /// <summary>
    /// The item details screen's copy-from button on the origins tab (its item handler): the countries
    /// of origin of the item named in the copy-from field join those of the shown item, each once.
    /// </summary>
    public class ItemDetailsOriginsCopyTests
    {
        [Fact]
        public void CopyFromAddsTheOtherItemsCountriesOfOrigin()
        {
            ApiDatabase.Prepare();
            string suffix = Guid.NewGuid().ToString("N").Substring(0, 8);
            string source = "IOS" + suffix, target = "IOT" + suffix;
            Store(source, "PL", "DE");
            Store(target, "DE");

            var api = new SAPbouiCOM.SboGuiApi();
            api.Connect("0");
            SAPbouiCOM.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly ui = Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // The form's UID is fixed: one another test left open is closed first.
            foreach (var open in application.Forms.Cast<SAPbouiCOM.Form>().Where(f => f.UniqueID == "DORBEFEN_ItemDetails").ToList())
            {
                open.Close();
            }
            string xml = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UI/Forms/Custom/ItemDetails/DORBEFEN_ItemDetailsForm.xml"));
            application.LoadBatchActions(ref xml);
            SAPbouiCOM.Form form = application.Forms.Cast<SAPbouiCOM.Form>().Last(f => f.TypeEx == "DORBEFEN_ItemDetails");
            Type screen = ui.GetType("CylaLia.ProcessForce.UI.Forms.Custom.ItemDetails.ItemDetailsForm");
            var initializer = Activator.CreateInstance(screen, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { application }, null);
            screen.GetMethod("InitializeForm").Invoke(initializer, new object[] { form });

            var shown = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
            Assert.True(shown.GetByKey(target) == 0, shown.ErrorDescription);
            (shown as UIUDOBean).LoadToForm(form);
            form.DataSources.UserDataSources.Item("CpyFDs").ValueEx = source;
            form.Items.Item("OgnCpyFBtn").Click();

            SAPbouiCOM.DBDataSource origins = form.DataSources.DBDataSources.Item("@DORBEFEN_IDT12");
            var countries = Enumerable.Range(0, origins.Size).Select(i => origins.GetValue("U_CountryCode", i).Trim()).ToList();
            form.Close();
            Assert.Equal(new[] { "DE", "PL" }, countries);
        }

        private static void Store(string code, params string[] countries)
        {
            var details = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
            details.Code = details.Name = details.U_ItemCode = code;
            details.Revisions.Add();
            details.Revisions.U_Code = "R1";
            foreach (string country in countries)
            {
                details.Origins.Add();
                details.Origins.U_CountryCode = country;
            }
            Assert.True(details.Add() == 0, details.ErrorDescription);
        }
    }
}
