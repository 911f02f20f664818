/*
 * Signals that a field type or subtype code has no mapping.
 */
using System;

namespace CylaLia.ProcessForce.Database.Tools.Comparsion
{
  public class InvalidTypeException : Exception
  {
    public InvalidTypeException()
      : base()
    {
    }
  }
}
