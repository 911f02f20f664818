/*
 * Holds one serial number record: a system number, internal and manufacturer serial numbers, and
 * the id of the batch it belongs to. All fields can be read and set through properties.
 */
namespace CylaLia.ProcessForce.Tools.DataTableManager
{
    internal class SerialNumber
    {
        /// <summary>
        /// Stays 0 unless the four-argument constructor or the setter gives it a value.
        /// </summary>
        private int systemSerialNo;
        private string internalSerialNo;
        private string manufacturerSerialNo;
        private string batchId;

        public SerialNumber()
        {
            this.systemSerialNo = 0;
            this.internalSerialNo = string.Empty;
            this.manufacturerSerialNo = string.Empty;
            this.batchId = string.Empty;
        }

        /// <summary>
        /// Leaves the system serial number at 0 and keeps the three strings as passed, null
        /// included.
        /// </summary>
        public SerialNumber(string intSerialNo, string mnfSerialNo, string batchId)
        {
            this.systemSerialNo = 0;
            this.internalSerialNo = intSerialNo;
            this.manufacturerSerialNo = mnfSerialNo;
            this.batchId = batchId;
        }

        /// <summary>
        /// Runs the three-argument constructor first, which sets the system number to 0, and then
        /// overwrites it with sysSerialNo.
        /// </summary>
        public SerialNumber(int sysSerialNo, string intSerialNo, string mnfSerialNo, string batchId) : this(intSerialNo, mnfSerialNo, batchId)
        {
            this.systemSerialNo = sysSerialNo;
        }

        public int SystemSerialNumber
        {
            get
            {
                return this.systemSerialNo;
            }
            set
            {
                this.systemSerialNo = value;
            }
        }

        public string InternalSerialNumber
        {
            get
            {
                return this.internalSerialNo;
            }
            set
            {
                this.internalSerialNo = value;
            }
        }

        public string ManufacturerSerialNumber
        {
            get
            {
                return this.manufacturerSerialNo;
            }
            set
            {
                this.manufacturerSerialNo = value;
            }
        }

        public string BatchId
        {
            get
            {
                return this.batchId;
            }
            set
            {
                this.batchId = value;
            }
        }
    }
}
