/*
 * Wraps the single-character subtype codes of user-defined fields so that codes read as text can
 * be compared and turned into BoFldSubTypes values. Each static property hands out a new instance
 * through the private constructor. Convert(string) maps a stored code to an instance, and
 * Convert(FieldSubType) maps an instance to the SDK enum. Both throw InvalidTypeException for any
 * code outside the twelve constants. Equality compares Value only, so two separately built
 * instances for the same code are equal.
 */
using System;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tools.Comparsion
{
  public class FieldSubType : IEquatable<FieldSubType>
  {
    /// <summary>
    /// These codes must stay distinct from one another, since both Convert methods return on the
    /// first comparison that matches.
    /// </summary>
    private const string _none = "";
    private const string _address = "?";
    private const string _phone = "#";
    private const string _time = "T";
    private const string _rate = "R";
    private const string _sum = "S";
    private const string _price = "P";
    private const string _quantity = "Q";
    private const string _percentage = "%";
    private const string _measurement = "M";
    private const string _link = "B";
    private const string _image = "I";

    /// <summary>
    /// The public setter lets an instance's code change after creation. Convert(FieldSubType) then
    /// maps whatever code is present, or throws.
    /// </summary>
    public string Value { get; set; }

    public static FieldSubType None
    {
      get { return new FieldSubType(_none); }
    }

    public static FieldSubType Address
    {
      get { return new FieldSubType(_address); }
    }

    public static FieldSubType Phone
    {
      get { return new FieldSubType(_phone); }
    }

    public static FieldSubType Time
    {
      get { return new FieldSubType(_time); }
    }

    public static FieldSubType Rate
    {
      get { return new FieldSubType(_rate); }
    }

    public static FieldSubType Sum
    {
      get { return new FieldSubType(_sum); }
    }

    public static FieldSubType Price
    {
      get { return new FieldSubType(_price); }
    }

    public static FieldSubType Quantity
    {
      get { return new FieldSubType(_quantity); }
    }

    public static FieldSubType Percentage
    {
      get { return new FieldSubType(_percentage); }
    }

    public static FieldSubType Measurement
    {
      get { return new FieldSubType(_measurement); }
    }

    public static FieldSubType Link
    {
      get { return new FieldSubType(_link); }
    }

    public static FieldSubType Image
    {
      get { return new FieldSubType(_image); }
    }

    private FieldSubType(string value)
    {
      Value = value;
    }

    /// <summary>
    /// Compares Value against each constant in turn, without trimming, so a padded Value falls
    /// through to the exception. For example, Value "Q" returns st_Quantity.
    /// </summary>
    public static BoFldSubTypes Convert(FieldSubType subType)
    {
      if (subType.Value == _none) return BoFldSubTypes.st_None;
      if (subType.Value == _address) return BoFldSubTypes.st_Address;
      if (subType.Value == _phone) return BoFldSubTypes.st_Phone;
      if (subType.Value == _time) return BoFldSubTypes.st_Time;
      if (subType.Value == _rate) return BoFldSubTypes.st_Rate;
      if (subType.Value == _sum) return BoFldSubTypes.st_Sum;
      if (subType.Value == _price) return BoFldSubTypes.st_Price;
      if (subType.Value == _quantity) return BoFldSubTypes.st_Quantity;
      if (subType.Value == _percentage) return BoFldSubTypes.st_Percentage;
      if (subType.Value == _measurement) return BoFldSubTypes.st_Measurement;
      if (subType.Value == _link) return BoFldSubTypes.st_Link;
      if (subType.Value == _image) return BoFldSubTypes.st_Image;

      throw new InvalidTypeException();
    }

    /// <summary>
    /// Trims the input before each comparison, so a padded code such as "P " still returns Price.
    /// subType must not be null, because Trim is called on it.
    /// </summary>
    public static FieldSubType Convert(string subType)
    {
      if (subType.Trim() == _none) return None;
      if (subType.Trim() == _address) return Address;
      if (subType.Trim() == _phone) return Phone;
      if (subType.Trim() == _time) return Time;
      if (subType.Trim() == _rate) return Rate;
      if (subType.Trim() == _sum) return Sum;
      if (subType.Trim() == _price) return Price;
      if (subType.Trim() == _quantity) return Quantity;
      if (subType.Trim() == _percentage) return Percentage;
      if (subType.Trim() == _measurement) return Measurement;
      if (subType.Trim() == _link) return Link;
      if (subType.Trim() == _image) return Image;

      throw new InvalidTypeException();
    }

    /// <summary>
    /// Equality rests on Value alone. other must be non-null, since its Value is read directly.
    /// </summary>
    public bool Equals(FieldSubType other)
    {
      if (this.Value == other.Value)
        return true;

      return false;
    }

  }
}
