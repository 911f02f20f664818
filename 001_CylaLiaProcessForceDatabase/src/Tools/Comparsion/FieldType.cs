/*
 * Wraps the one-letter type codes of user-defined fields and converts them to and from
 * BoFieldTypes, mirroring FieldSubType for five data types. Each static property returns a new
 * instance, and Equals compares the code text only.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tools.Comparsion
{
  public class FieldType : IEquatable<FieldType>
  {
    private const string _alphanumeric = "A";
    private const string _memo = "M";
    private const string _numeric = "N";
    private const string _date = "D";
    private const string _float = "B";

    public string Value { get; set; }

    public static FieldType Alphanumeric
    {
      get { return new FieldType(_alphanumeric); }
    }

    public static FieldType Memo
    {
      get { return new FieldType(_memo); }
    }

    public static FieldType Numeric
    {
      get { return new FieldType(_numeric); }
    }

    public static FieldType Date
    {
      get { return new FieldType(_date); }
    }

    public static FieldType Float
    {
      get { return new FieldType(_float); }
    }

    private FieldType(string value)
    {
      Value = value;
    }

    /// <summary>
    /// An unrecognised Value throws InvalidTypeException. For example, "B" maps to db_Float and "N"
    /// maps to db_Numeric.
    /// </summary>
    public static BoFieldTypes Convert(FieldType type)
    {
      if (type.Value == _alphanumeric) return BoFieldTypes.db_Alpha;
      if (type.Value == _memo) return BoFieldTypes.db_Memo;
      if (type.Value == _numeric) return BoFieldTypes.db_Numeric;
      if (type.Value == _date) return BoFieldTypes.db_Date;
      if (type.Value == _float) return BoFieldTypes.db_Float;

      throw new InvalidTypeException();
    }

    /// <summary>
    /// The string must match a code exactly. Unlike FieldSubType.Convert, no trimming is done, so
    /// "A " throws InvalidTypeException, and null ends in the same exception.
    /// </summary>
    public static FieldType Convert(string type)
    {
      if (type == _alphanumeric) return Alphanumeric;
      if (type == _memo) return Memo;
      if (type == _numeric) return Numeric;
      if (type == _date) return Date;
      if (type == _float) return Float;

      throw new InvalidTypeException();
    }

    public bool Equals(FieldType other)
    {
      if (this.Value == other.Value)
        return true;

      return false;
    }

  }
}
