/*
 * Checks the item details lookup helpers against one saved item details record with two revisions,
 * R1 and R2, where only R2 carries the default flag. The constructor prepares the API database
 * before each test. The test saves the record first, then uses the item code to read back the
 * default revision and its description, the details code and the revision list.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.Enumerators;
using Xunit;
using ItemDetailsLookup = CylaLia.ProcessForce.API.Tools.ItemUtils.ItemDetails;

namespace CylaLia.ProcessForce.Tests.API
{
    public class ItemUtilsTests
    {
        public ItemUtilsTests()
        {
            ApiDatabase.Prepare();
        }

        [Fact]
        public void TheDefaultRevisionIsTheOneFlaggedDefaultNotTheFirst()
        {
            // The random ten-character hex suffix after "T" gives an eleven-character code that
            // differs on every run, so records left from earlier runs don't collide with this one.
            string code = "T" + Guid.NewGuid().ToString("N").Substring(0, 10);
            var details = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
            details.Code = code;
            details.Name = code;
            details.U_ItemCode = "I" + code;
            foreach (string revision in new[] { "R1", "R2" })
            {
                details.Revisions.Add();
                details.Revisions.U_Code = revision;
                details.Revisions.U_Description = "rev " + revision;
                details.Revisions.U_Default = revision == "R2" ? YesNoType.Yes : YesNoType.No;
            }
            Assert.True(details.Add() == 0, details.ErrorDescription);

            string description;
            Assert.Equal("R2", ItemDetailsLookup.GetDefaultRevisionForItem(string.Empty, "I" + code, out description));
            Assert.Equal("rev R2", description);
            Assert.Equal(code, ItemDetailsLookup.GetItemDetailCode(string.Empty, "I" + code));
            Assert.Equal(new[] { "R1", "R2" }, System.Linq.Enumerable.ToArray(ItemDetailsLookup.GetListOfRevisonsForItem(string.Empty, "I" + code).Keys));
        }
    }
}
