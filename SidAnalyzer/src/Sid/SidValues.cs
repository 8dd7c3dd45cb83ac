namespace Obtanix.Sid
{
    using System.Globalization;

    /// <summary>
    /// A parameter's name as the definition file writes it.
    /// </summary>
    public class ParameterName
    {
        public ParameterName(string escapedName)
        {
            EscapedName = escapedName;
        }

        public string EscapedName { get; private set; }
    }

    /// <summary>
    /// A value as text; numbers are written and read with the invariant culture.
    /// </summary>
    public class TextValue
    {
        private readonly string _text;

        public TextValue(string text)
        {
            _text = text;
        }

        public TextValue(double value) : this(value.ToString(CultureInfo.InvariantCulture))
        { }

        public int AsInt()
        {
            return int.Parse(_text, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        public double AsDouble()
        {
            return double.Parse(_text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return _text;
        }
    }

    /// <summary>
    /// Named in ISidDocumentProvider and ISidDocument only; the definition files give no identifier.
    /// </summary>
    public class ApplicationIdentifier
    { }

    /// <summary>
    /// Named in ISidDocumentProvider only.
    /// </summary>
    public class SidFileProperties
    { }
}

namespace Obtanix.Utility
{
    /// <summary>
    /// Named in IDataTypeDescriptor's stream members only; the definition files are plain XML.
    /// </summary>
    public class DataStream
    { }
}
