namespace Obtanix.Sid.Descriptors
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using Obtanix.Utility;

    /// <summary>
    /// What the data types of a definition file share. The files describe no binary layout and
    /// no input parsing, so the stream and parsing members are not supported.
    /// </summary>
    public abstract class DataTypeDescriptorBase : IDataTypeDescriptor
    {
        /// <summary>
        /// Null: the type has no default limit.
        /// </summary>
        public virtual RangeLimitDescriptor DefaultMinimumRangeLimit()
        {
            return null;
        }

        public virtual RangeLimitDescriptor DefaultMaximumRangeLimit()
        {
            return null;
        }

        public virtual int Compare(TextValue value1, TextValue value2)
        {
            return string.CompareOrdinal(value1.ToString(), value2.ToString());
        }

        public bool IsRangeConstrained(RangeLimitDescriptor minimum, RangeLimitDescriptor maximum)
        {
            return minimum != null || maximum != null;
        }

        public TextValue CreateValue(string value)
        {
            return new TextValue(value);
        }

        public bool SupportsTextSearch { get { return false; } }

        public bool CanParse(TextValue inputValue) { throw new NotSupportedException(); }

        public bool IsPartialInputValid(TextValue inputValue) { throw new NotSupportedException(); }

        public void WriteValueToStream(TextValue value, DataStream dataStream) { throw new NotSupportedException(); }

        public TextValue ReadValueFromStream(DataStream dataStream) { throw new NotSupportedException(); }

        public void WriteServlinkTypeIdToStream(DataStream dataStream) { throw new NotSupportedException(); }

        public int ByteCount { get { throw new NotSupportedException(); } }
    }

    /// <summary>
    /// Single, Double and Int32 values; ToString gives the type name.
    /// </summary>
    public class NumericDescriptor : DataTypeDescriptorBase, IBasicDataTypeDescriptor
    {
        private readonly TypeCode _typeCode;

        public NumericDescriptor(TypeCode typeCode)
        {
            _typeCode = typeCode;
        }

        public override RangeLimitDescriptor DefaultMinimumRangeLimit()
        {
            return TypeLimit("MinValue");
        }

        public override RangeLimitDescriptor DefaultMaximumRangeLimit()
        {
            return TypeLimit("MaxValue");
        }

        public IConvertible ConvertToPrimitive(TextValue value)
        {
            return (IConvertible)System.Convert.ChangeType(value.ToString(), _typeCode, CultureInfo.InvariantCulture);
        }

        public override int Compare(TextValue value1, TextValue value2)
        {
            return value1.AsDouble().CompareTo(value2.AsDouble());
        }

        public override string ToString()
        {
            return _typeCode.ToString();
        }

        private RangeLimitDescriptor TypeLimit(string fieldName)
        {
            IConvertible limit = (IConvertible)Type.GetType("System." + _typeCode).GetField(fieldName).GetValue(null);
            return new RangeLimitDescriptor(true, new TextValue(limit.ToString(CultureInfo.InvariantCulture)));
        }
    }

    /// <summary>
    /// A value whose bits are named fields: field i is bit i of the whole value, an unsigned
    /// integer.
    /// </summary>
    public class BitFieldsDescriptor : NumericDescriptor
    {
        private readonly BitFieldDescriptor[] _fields;

        public BitFieldsDescriptor(BitFieldDescriptor[] fields) : base(TypeCode.UInt32)
        {
            _fields = fields;
        }

        /// <summary>
        /// The fields in bit order.
        /// </summary>
        public BitFieldDescriptor[] GetFields()
        {
            return (BitFieldDescriptor[])_fields.Clone();
        }
    }

    public class BitFieldDescriptor
    {
        public BitFieldDescriptor(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class EnumeratedIntegerDescriptor : DataTypeDescriptorBase
    {
        public EnumeratedIntegerDescriptor(EnumerationDescriptor enumeration)
        {
            Enumeration = enumeration;
        }

        public EnumerationDescriptor Enumeration { get; private set; }
    }

    /// <summary>
    /// An enumeration's elements, each a value and its text.
    /// </summary>
    public class EnumerationDescriptor
    {
        public EnumerationDescriptor(List<EnumerationElement> elements)
        {
            Elements = elements;
        }

        public List<EnumerationElement> Elements { get; private set; }

        /// <summary>
        /// The text of the element that the value names by its text or its value; any other value
        /// comes back unchanged.
        /// </summary>
        public IConvertible ConvertToPrimitive(TextValue value)
        {
            foreach (EnumerationElement element in Elements)
                if (element.ToString() == value.ToString() || element.Value.ToString(CultureInfo.InvariantCulture) == value.ToString())
                    return element.ToString();

            return value.ToString();
        }

        public class EnumerationElement
        {
            private readonly string _text;

            public EnumerationElement(int value, string text)
            {
                Value = value;
                _text = text;
            }

            public int Value { get; private set; }

            public override string ToString()
            {
                return _text;
            }
        }
    }

    public class StringDescriptor : DataTypeDescriptorBase
    { }
}
