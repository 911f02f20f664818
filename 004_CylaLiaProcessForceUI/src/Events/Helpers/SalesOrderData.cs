/*
 * Carries a sales order's DocEntry and DocNo as two integers, set by the constructor and
 * replaceable later through read-write properties.
 */
namespace CylaLia.ProcessForce.UI.Events.Helpers {
    class SalesOrderData {
        private int docEntry;
        private int docNo;

        public SalesOrderData( int docEntry, int docNo ) {
            this.docEntry = docEntry;
            this.docNo = docNo;
        }

        public int DocEntry { get => docEntry; set => docEntry = value; }
        public int DocNo { get => docNo; set => docNo = value; }
    }
}
