/*
 * Stores an item details record with one revision through the API and loads the screen from its
 * form XML. It prepares the screen with the UI assembly's ItemDetailsForm, shows the stored record
 * on it, prints, and catches the layout key. The record is added before GetByKey reads it back,
 * and InitializeForm runs before LoadToForm fills the form.
 */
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
    /// The item details screen (DORBEFEN_ItemDetails), opened behind the licence check from its
    /// shipped form XML: a stored record shown on it is printed under its own code as layout key.
    /// </summary>
    public class ItemDetailsScreenTests
    {
        [Fact]
        public void PrintingTheShownRecordTakesItsCodeAsLayoutKey()
        {
            FreshDatabase.Make("sbo_test_itemdetails_print", "ItemDetails");
            // A GUID in "N" format gives 32 hex characters; the first 8 follow "IDS", so each run
            // stores a new code of 11 characters.
            string code = "IDS" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var stored = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
            stored.Code = stored.Name = stored.U_ItemCode = code;
            stored.Revisions.Add();
            stored.Revisions.U_Code = "R1";
            // Add returns 0 on success; otherwise ErrorDescription becomes the assertion message.
            Assert.True(stored.Add() == 0, stored.ErrorDescription);

            var api = new SAPbouiCOM.SboGuiApi();
            api.Connect("0");
            SAPbouiCOM.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly ui = Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            string xml = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UI/Forms/Custom/ItemDetails/DORBEFEN_ItemDetailsForm.xml"));
            application.LoadBatchActions(ref xml);
            // Picks the last form of type DORBEFEN_ItemDetails, taken as the one just loaded.
            SAPbouiCOM.Form form = application.Forms.Cast<SAPbouiCOM.Form>().Last(f => f.TypeEx == "DORBEFEN_ItemDetails");
            Type screen = ui.GetType("CylaLia.ProcessForce.UI.Forms.Custom.ItemDetails.ItemDetailsForm");
            // ItemDetailsForm is created by reflection, reaching any constructor visibility and
            // passing the application. Its InitializeForm then prepares the loaded form.
            var initializer = Activator.CreateInstance(screen, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { application }, null);
            screen.GetMethod("InitializeForm").Invoke(initializer, new object[] { form });

            var shown = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
            Assert.True(shown.GetByKey(code) == 0, shown.ErrorDescription);
            (shown as UIUDOBean).LoadToForm(form);
            string printedKey = null;
            // Only the after-action event for this form records the key, and bubble stays true so
            // printing goes on.
            application.LayoutKeyEvent += (ref SAPbouiCOM.LayoutKeyInfo info, out bool bubble) =>
            {
                bubble = true;
                if (!info.BeforeAction && info.FormUID == form.UniqueID) printedKey = info.LayoutKey;
            };
            form.Select();
            // Menu 520 prints the selected form, which raises the layout key event caught above.
            application.ActivateMenuItem("520");

            Assert.Equal(code, printedKey);
        }
    }
}
