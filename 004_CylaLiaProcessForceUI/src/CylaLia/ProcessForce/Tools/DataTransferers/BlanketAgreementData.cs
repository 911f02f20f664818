/*
 * Holds a blanket agreement's number, price and whether that price should be used, defaulting to
 * empty, zero and false, and defines an exception type for an invalid item code.
 */
#region using directives

using System;

#endregion using directives

namespace CylaLia.ProcessForce.Tools.DataTransferers
{
    class BlanketAgreementData
    {
        public string Number { get; set; }
        public double Price { get; set; }
        public bool UseBlanketAgreementPrice { get; set; }

        public BlanketAgreementData()
        {
            this.Number = "";
            this.Price = 0;
            this.UseBlanketAgreementPrice = false;
        }
    }

    public class InvalidItemCodeException : Exception
    {
        public InvalidItemCodeException()
            : base()
        {
        }
    }
}
