namespace Obtanix.Sid.Descriptors
{
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Text.RegularExpressions;

    /// <summary>
    /// One parameter of a target definition; a parameter with an expression is derived from its
    /// base parameter.
    /// </summary>
    public class ParameterDescriptor : IParameterDescriptor
    {
        public ParameterName Name { get; internal set; }

        public bool IsSetting { get; internal set; }

        public bool IsDerived { get { return ExpressionDescriptor != null; } }

        public IDataTypeDescriptor DataTypeDescriptor { get; internal set; }

        /// <summary>
        /// The file's limit, else the data type's default; null where the type has none.
        /// </summary>
        public RangeLimitDescriptor Minimum { get; internal set; }

        public RangeLimitDescriptor Maximum { get; internal set; }

        /// <summary>
        /// Null where the file gives no initial value.
        /// </summary>
        public TextValue InitialValue { get; internal set; }

        public ExpressionDescriptor ExpressionDescriptor { get; internal set; }

        public bool SupportsTextSearch { get { return DataTypeDescriptor.SupportsTextSearch; } }

        public bool IsHidden { get { return false; } }
    }

    /// <summary>
    /// A field of a structure parameter; the definition files hold no structures.
    /// </summary>
    public class StructureFieldParameterDescriptor
    {
        public bool IsSetting { get; internal set; }
    }

    public class RangeLimitDescriptor
    {
        public RangeLimitDescriptor(bool inclusive, TextValue constantValue)
        {
            Inclusive = inclusive;
            ConstantValue = constantValue;
        }

        public bool Inclusive { get; private set; }

        public TextValue ConstantValue { get; private set; }
    }

    /// <summary>
    /// The expression of a derived parameter in x, the value of its base parameter, for example
    /// "x * 60 / 100".
    /// </summary>
    public class ExpressionDescriptor
    {
        private readonly string _expression;

        public ExpressionDescriptor(ParameterName parameterName, string expression)
        {
            ParameterName = parameterName;
            _expression = expression;
        }

        /// <summary>
        /// The base parameter.
        /// </summary>
        public ParameterName ParameterName { get; private set; }

        public double Evaluate(TextValue x)
        {
            string expression = Regex.Replace(_expression, @"\bx\b", "(" + x.ToString() + ")");
            return System.Convert.ToDouble(new DataTable().Compute(expression, null), CultureInfo.InvariantCulture);
        }
    }

    public class GroupDescriptor
    {
        public GroupDescriptor(string name, List<ParameterName> parameterNames)
        {
            Name = name;
            ParameterNames = parameterNames;
        }

        public string Name { get; private set; }

        public List<ParameterName> ParameterNames { get; private set; }
    }

    /// <summary>
    /// Named in ISidDocument only; the definition files give no security.
    /// </summary>
    public class SecurityDescriptor
    { }

    /// <summary>
    /// Named in ISidDocument only.
    /// </summary>
    public class StructureParameterDescriptor
    { }

    /// <summary>
    /// Named in ISidDocument only.
    /// </summary>
    public class FunctionDescriptor
    { }

    /// <summary>
    /// Named in ISidDocument only.
    /// </summary>
    public class XcpApplicationProtocolConfiguration
    { }

    /// <summary>
    /// Named in ISidDocument only.
    /// </summary>
    public class FunctionCommandDescriptor
    { }
}
