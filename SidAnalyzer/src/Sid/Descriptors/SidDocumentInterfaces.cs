/*
 * Defines the data type descriptor hierarchy through which parameter values, held as TextValue,
 * are parsed, range-checked, compared, formatted and written to or read from a DataStream.
 * IDataTypeDescriptor is the base; formatting, numeric arithmetic, array and bit-field descriptors
 * extend it. Basic and compound descriptors differ only in converting a value to one IConvertible
 * or to an array of them. DescriptorBuilderDelegate produces a descriptor from a one-byte Servlink
 * type id.
 */
namespace Obtanix.Sid.Descriptors
{
    using System;
    using System.Globalization;
    using Obtanix.Utility;

    public interface ICompoundDataTypeDescriptor : IDataTypeDescriptor
    {
        /// <summary>
        /// Compound types yield one primitive per element, where IBasicDataTypeDescriptor yields a
        /// single one.
        /// </summary>
        IConvertible[] ConvertToPrimitive(TextValue value);
    }

    public interface IBasicDataTypeDescriptor : IDataTypeDescriptor
    {
        IConvertible ConvertToPrimitive(TextValue value);
    }

    public delegate IDataTypeDescriptor DescriptorBuilderDelegate(byte servlinkTypeId);
    public interface IDataTypeDescriptor
    {
        RangeLimitDescriptor DefaultMinimumRangeLimit();

        RangeLimitDescriptor DefaultMaximumRangeLimit();

        bool CanParse(TextValue inputValue);

        /// <summary>
        /// Separate from CanParse so incomplete input can be judged before it is finished.
        /// </summary>
        bool IsPartialInputValid(TextValue inputValue);

        bool IsRangeConstrained(RangeLimitDescriptor minimum, RangeLimitDescriptor maximum);

        TextValue CreateValue(string value);

        void WriteValueToStream(TextValue value, DataStream dataStream);

        TextValue ReadValueFromStream(DataStream dataStream);

        void WriteServlinkTypeIdToStream(DataStream dataStream);

        /// <returns>less than zero when value1 is smaller, greater than zero if value1 is larger, otherwise zero</returns>
        int Compare(TextValue value1, TextValue value2);

        int ByteCount { get; }

        bool SupportsTextSearch { get; }
    }

    public interface IFormatDescriptor : IDataTypeDescriptor
    {
        string Format(TextValue value, string numberFormat, IFormatProvider provider);

        string FormatValue(IFormattable value, CultureInfo cultureInfo);
    }

    public interface INumericDescriptor : IFormatDescriptor, IDataTypeDescriptor
    {
        /// <summary>
        /// Increment and Decrement step by a percentage and, like the other arithmetic members,
        /// return formatted text rather than a TextValue.
        /// </summary>
        string Increment(TextValue value, string numberFormat, CultureInfo cultureInfo, uint incrementPercentage);

        string Decrement(TextValue value, string numberFormat, CultureInfo cultureInfo, uint decrementPercentage);

        string Add(TextValue value, string numberFormat, CultureInfo cultureInfo, TextValue addValue);

        string Subtract(TextValue value, string numberFormat, CultureInfo cultureInfo, TextValue subtractValue);

        string Multiply(TextValue value, string numberFormat, CultureInfo cultureInfo, TextValue multiplyValue);

        string Divide(TextValue value, string numberFormat, CultureInfo cultureInfo, TextValue divideValue);

        uint MaximumPercentageChange { get; set; }
    }

    /// <summary>
    /// DataTypeDescriptor covers a single element and Size the element count; DeviceDataType is the
    /// device-side type that UserToDevice and DeviceToUser convert between, the latter formatting
    /// with the given format and culture.
    /// </summary>
    public interface IArrayDescriptor : INumericDescriptor, IFormatDescriptor, IDataTypeDescriptor, ICompoundDataTypeDescriptor
    {
        /// <summary>The descriptor for one item in the array</summary>
        IDataTypeDescriptor DataTypeDescriptor { get; }

        /// <summary>The size (number of items) of the array</summary>
        int Size { get; }

        string[] FormatValues(IFormattable[] values, CultureInfo cultureInfo);

        bool IsMonotonicRestricted { get; set; }

        TextValue UserToDevice(TextValue userValue);

        TextValue DeviceToUser(TextValue deviceValue, string format, CultureInfo cultureInfo);

        IDataTypeDescriptor DeviceDataType { get; }
    }

    /// <summary>
    /// Describes a field inside a base parameter's value: ExtractFieldValue reads the field out and
    /// InsertFieldValue returns a base value with the field replaced, so writing a field is a
    /// read-modify-write of the base value; CreateCopy rebinds the descriptor to another base
    /// parameter.
    /// </summary>
    public interface IBitFieldDataTypeDescriptor : IDataTypeDescriptor
    {
        IBitFieldDataTypeDescriptor CreateCopy(ParameterName baseParameterName);

        string ExtractFieldValue(TextValue baseValue);

        TextValue InsertFieldValue(TextValue fieldValue, TextValue baseValue);

        ParameterName BaseParameterName { get; }

        bool IsValidValue(TextValue inputValue);

        bool IsValidPartialValue(TextValue inputValue);

        /// <summary>
        /// Overload that also checks against explicit minimum and maximum limits.
        /// </summary>
        bool IsValidValue(TextValue inputValue, RangeLimitDescriptor minimum, RangeLimitDescriptor maximum);

    }

    public interface IFunctionDescriptor : IParameterDescriptor
    {
        ParameterDescriptor InvokeParameterDescriptor { get; }
    }

    /// <summary>
    /// ISerializable, so every implementer supplies its own serialization.
    /// </summary>
    public interface IEventAttributeDescriptor : System.Runtime.Serialization.ISerializable
    {
        string Name { get; }

        string Description { get; }

        IDataTypeDescriptor DataTypeDescriptor { get; }
    }
}
