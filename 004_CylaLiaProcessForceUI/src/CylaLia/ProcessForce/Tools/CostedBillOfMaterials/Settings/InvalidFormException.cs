/*
 * Exception with no message, thrown when a form is invalid.
 */
using System;

namespace CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Settings
{
    class InvalidFormException : Exception
    {
        public InvalidFormException() : base()
        {
        }
    }
}
