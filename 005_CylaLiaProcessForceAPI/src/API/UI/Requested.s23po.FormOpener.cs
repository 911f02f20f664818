using System;
using CylaLia.Core.Connection;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.UI
{
    public static partial class FormOpener
    {
        // The client's bin location object (OBIN), as the add-on's bin lists name it (ObjectType 10000206);
        // OpenBinMasterData is in Requested.s23serial.FormOpener.cs.
        private const BoFormObjectEnum BinLocationObject = (BoFormObjectEnum)10000206;

        /// <summary>
        /// Opens what the client shows of a bin's content for an item and a pick order: the bin's master
        /// data (its AbsEntry given), as no file names a screen or menu of the client's bin content list
        /// that takes a bin, an item and a document.
        /// </summary>
        public static Form OpenBinLocContentList(object bin, string itemCode, string documentNumber)
        {
            return ConnectionHolder.Application.OpenForm(BinLocationObject, string.Empty, Convert.ToString(bin));
        }
    }
}
