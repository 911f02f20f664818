/*
 * Exercises saving and loading documents created by the factory. An item details record with one
 * revision is added and read back by key. A saved record is updated after one line is deleted, one
 * is edited and one is added. A manufacturing order is added and read back by the DocEntry it was
 * given. Each test builds a fresh random code, and the constructor prepares the API database
 * before each test.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using Xunit;

namespace CylaLia.ProcessForce.Tests.API
{
    public class UDOBeanTests
    {
        public UDOBeanTests()
        {
            ApiDatabase.Prepare();
        }

        /// <summary>
        /// Builds an unsaved item details document whose name equals its code and whose item code
        /// is the code with "I" in front, so tests can look it up by either key.
        /// </summary>
        private static IItemDetails NewItemDetails(string code)
        {
            var details = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
            details.Code = code;
            details.Name = code;
            details.U_ItemCode = "I" + code;
            return details;
        }

        private static string NewCode()
        {
            return "T" + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        [Fact]
        public void ItemDetailsWithARevisionIsSavedAndReadBackByKey()
        {
            string code = NewCode();
            IItemDetails details = NewItemDetails(code);
            // No Revisions.Add() precedes these setters, yet the saved record is expected to hold
            // exactly one revision line.
            details.Revisions.U_Code = "R1";
            details.Revisions.U_Description = "first";
            details.Revisions.U_Status = RevisionStatus.Active;
            details.Revisions.U_Default = YesNoType.Yes;
            Assert.True(details.Add() == 0, details.ErrorDescription);

            var read = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_ITEMDETAILS_UDO_API) as IItemDetails;
            Assert.True(read.GetByKey(code) == 0, read.ErrorDescription);
            Assert.Equal("I" + code, read.U_ItemCode);
            Assert.Equal(1, read.Revisions.Count);
            // After a load the current line is the line to come; a loaded line is read once selected.
            read.Revisions.SetCurrentLine(0);
            Assert.Equal("R1", read.Revisions.U_Code);
            Assert.Equal(RevisionStatus.Active, read.Revisions.U_Status);
            Assert.Equal(YesNoType.Yes, read.Revisions.U_Default);
            // The enumerators are stored under their database values.
            Assert.Equal("ACT", QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_IDT1", "U_Status", "Code", code));
        }

        [Fact]
        public void UpdateRemovesADeletedLineAndKeepsTheOthers()
        {
            string code = NewCode();
            IItemDetails details = NewItemDetails(code);
            foreach (string revision in new[] { "R1", "R2", "R3" })
            {
                details.Revisions.Add();
                details.Revisions.U_Code = revision;
                details.Revisions.U_Status = RevisionStatus.Active;
            }
            Assert.True(details.Add() == 0, details.ErrorDescription);

            // After Add the lines sit at positions 0 to 2. Deleting position 0 removes R1, so
            // position 1 is now R3, which gets the description "third", and R4 is appended as a
            // new line before Update.
            details.Revisions.DelRowAtPos(0);
            details.Revisions.SetCurrentLine(1);
            details.Revisions.U_Description = "third";
            details.Revisions.Add();
            details.Revisions.U_Code = "R4";
            Assert.True(details.Update() == 0, details.ErrorDescription);

            var read = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
            // GetByItemCode returns a bool rather than a status code, so it is asserted true
            // instead of compared with 0.
            Assert.True(read.GetByItemCode("I" + code), read.ErrorDescription);
            // R2, R3, R4 in this order shows that the surviving lines kept their order and the new
            // line went to the end.
            Assert.Equal(new[] { "R2", "R3", "R4" }, System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(read.Revisions, p => p.U_Code)));
            read.Revisions.SetCurrentLine(1);
            Assert.Equal("third", read.Revisions.U_Description);
        }
    
        [Fact]
        public void ADocumentIsKeyedByTheDocEntryTheServiceGives()
        {
            var order = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
            order.U_ItemCode = "FG1";
            order.Items.U_ItemCode = "RM1";
            Assert.True(order.Add() == 0, order.ErrorDescription);
            // The order is given no key of its own, so a positive DocEntry after Add shows the key
            // was assigned on saving; its string form is the key for GetByKey.
            Assert.True(order.DocEntry > 0);

            var read = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
            Assert.True(read.GetByKey(order.DocEntry.ToString()) == 0, read.ErrorDescription);
            Assert.Equal("FG1", read.U_ItemCode);
            read.Items.SetCurrentLine(0);
            Assert.Equal("RM1", read.Items.U_ItemCode);
            Assert.Equal(0, read.Scraps.Count);
        }
    }
}
