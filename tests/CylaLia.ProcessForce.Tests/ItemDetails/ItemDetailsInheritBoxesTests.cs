// The item details screen (opened from its menu behind the licence check): unticking "inherit batch queue" or "inherit
// batch statuses" lets the user edit the item's own batch queue or default batch statuses; ticking it makes them read-only.
using CylaLia.ProcessForce.Tests.API;
using Xunit;

namespace CylaLia.ProcessForce.Tests.ItemDetails
{
    public class ItemDetailsInheritBoxesTests
    {
        [Fact]
        public void TheInheritBoxesLockAndFreeTheBatchQueueAndStatuses()
        {
            FreshDatabase.Make("sbo_test_itemdetails_inherit", "ItemDetails");
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_1");
            string[] fields = { "BatchQueueTbx", "SapDfBSTbx", "PFDfBSTbx" };

            user.Do("set", form, "HierQCbx", "N");
            user.Do("set", form, "HierSCbx", "N");
            foreach (string field in fields)
                Assert.True(user.Application.Forms.Item(form).Items.Item(field).Enabled, field);

            user.Do("set", form, "HierQCbx", "Y");
            user.Do("set", form, "HierSCbx", "Y");
            foreach (string field in fields)
                Assert.False(user.Application.Forms.Item(form).Items.Item(field).Enabled, field);
        }
    }
}
