using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Pick
{
    /// <summary>
    /// The pick receipt screen (menu DORBEFEN_53) on a database of its own with 001's pick receipt object:
    /// (and the QC tests the menu looks up): a saved pick receipt whose line comes from a manufacturing order, found on the screen, offers on a
    /// right click of that line the goods receipt for production and the creation of a QC test for the line
    /// (PickReceiptContextMenuInitializer and the pick receipt's output documents).
    /// </summary>
    public class PickReceiptContextMenuTests
    {
        [Fact]
        public void ARightClickOnAProductionPickReceiptLineOffersItsGoodsReceiptAndAQCTest()
        {
            FreshDatabase.Make("sbo_test_pick_receipt_menu", "PickReceipt", "QualityControl.QualityControlTest");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            var receipt = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickReceipt) as IPickReceipt;
            receipt.RequiredItems.Add();
            receipt.RequiredItems.U_ItemCode = "PR-A";
            receipt.RequiredItems.U_DocType = "59";
            receipt.RequiredItems.U_BaseType = "999000001";
            receipt.RequiredItems.U_BaseEntry = 7;
            Assert.True(receipt.Add() == 0, receipt.ErrorDescription);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_53").LoadForm();
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("porDNmBox").Specific).Value = receipt.DocNum.ToString();
            form.Items.Item("1").Click();
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);

            bool goodsReceiptOffered = false, qcTestOffered = false;
            application.RightClickEvent += (ref Gui.ContextMenuInfo info, out bool bubble) =>
            {
                bubble = true;
                if (!info.BeforeAction)
                    return;
                goodsReceiptOffered = form.Menu.Exists("DORBEFEN_PickListAddGReceiptDocumentMOR");
                qcTestOffered = form.Menu.Exists("DORBEFEN_CreateQualityControlTest|" + form.UniqueID + "|1");
            };
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "preRqIMtx", "rqIItCCol", "1" } });

            Assert.True(goodsReceiptOffered);
            Assert.True(qcTestOffered);
        }
    }
}
