/*
 * Builds a target definition from an XML document in one pass at construction: it reads the root's
 * Specification attribute, then every Enumeration into a local name-to-descriptor map, every Group
 * into a group descriptor, and every Parameter into a parameter descriptor whose data type comes
 * from its Type attribute. Enumerations must be read before parameters, because an
 * Enumeration-typed parameter looks its enumeration up by name in that map. Both public
 * constructors only load the XML and pass it to the private one, and the document or stream is not
 * kept afterwards. Members that the file format cannot describe return a fixed null, false or
 * None, or a new empty collection on each call.
 */
namespace Obtanix.Sid
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using Obtanix.Sid.Descriptors;

    /// <summary>
    /// A target definition read from its plain XML file: enumerations, groups and parameters.
    /// Members for what the file does not give answer null, false or empty.
    /// </summary>
    public class SidDocument : ISidDocument
    {
        /// <summary>
        /// Keyed by the parameter's escaped name. Dictionary.Add throws ArgumentException on a
        /// duplicate, so a file that names one parameter twice fails to load.
        /// </summary>
        private readonly Dictionary<string, ParameterDescriptor> _parameterDescriptors = new Dictionary<string, ParameterDescriptor>();
        /// <summary>
        /// Group names must be unique too. A second Group with the same Name throws while the file
        /// loads.
        /// </summary>
        private readonly Dictionary<string, GroupDescriptor> _groupDescriptors = new Dictionary<string, GroupDescriptor>();

        public SidDocument(Stream inStream) : this(XDocument.Load(inStream))
        { }

        public SidDocument(string sidFilePath) : this(XDocument.Load(sidFilePath))
        { }

        private SidDocument(XDocument document)
        {
            // Casting an XAttribute to string gives null where the attribute is absent, so a file
            // without Specification leaves Specification null.
            XElement sid = document.Root;
            Specification = (string)sid.Attribute("Specification");

            // This map is used only while the parameters' data types are created and is not kept.
            // The (int) cast of a missing Value attribute throws, and so does a Value that is not
            // an integer.
            Dictionary<string, EnumerationDescriptor> enumerations = new Dictionary<string, EnumerationDescriptor>();
            foreach (XElement enumeration in sid.Elements("Enumeration"))
                enumerations.Add((string)enumeration.Attribute("Name"), new EnumerationDescriptor(enumeration.Elements("Element")
                    .Select(e => new EnumerationDescriptor.EnumerationElement((int)e.Attribute("Value"), (string)e.Attribute("Text"))).ToList()));

            // Member names are taken as written. Nothing here checks them against the parameters
            // read below.
            foreach (XElement group in sid.Elements("Group"))
                _groupDescriptors.Add((string)group.Attribute("Name"), new GroupDescriptor((string)group.Attribute("Name"),
                    group.Elements("Member").Select(m => new ParameterName((string)m.Attribute("Name"))).ToList()));

            foreach (XElement parameter in sid.Elements("Parameter"))
            {
                IDataTypeDescriptor dataType = CreateDataType(parameter, enumerations);
                string baseName = (string)parameter.Attribute("Base");
                // Setting defaults to true when absent. Minimum and Maximum fall back to the
                // type's default limit: an Int32 parameter with no Minimum gets an inclusive
                // -2147483648, and a string or enumeration parameter gets null. Without Base there
                // is no expression. With Base but no Expression attribute, the expression text is
                // null.
                ParameterDescriptor descriptor = new ParameterDescriptor
                {
                    Name = new ParameterName((string)parameter.Attribute("Name")),
                    IsSetting = (bool?)parameter.Attribute("Setting") ?? true,
                    DataTypeDescriptor = dataType,
                    Minimum = RangeLimit(parameter.Attribute("Minimum")) ?? dataType.DefaultMinimumRangeLimit(),
                    Maximum = RangeLimit(parameter.Attribute("Maximum")) ?? dataType.DefaultMaximumRangeLimit(),
                    InitialValue = parameter.Attribute("Initial") == null ? null : new TextValue((string)parameter.Attribute("Initial")),
                    ExpressionDescriptor = baseName == null ? null : new ExpressionDescriptor(new ParameterName(baseName), (string)parameter.Attribute("Expression"))
                };
                // The name is taken from the descriptor just built, so the key and
                // Name.EscapedName always agree.
                _parameterDescriptors.Add(descriptor.Name.EscapedName, descriptor);
            }
        }

        private static RangeLimitDescriptor RangeLimit(XAttribute limit)
        {
            // Every limit written in the file is inclusive. There is no attribute for an exclusive
            // one.
            return limit == null ? null : new RangeLimitDescriptor(true, new TextValue(limit.Value));
        }

        private static IDataTypeDescriptor CreateDataType(XElement parameter, Dictionary<string, EnumerationDescriptor> enumerations)
        {
            // The match is case-sensitive, so "int32" or a missing Type attribute (null) reaches
            // the default branch and throws.
            string type = (string)parameter.Attribute("Type");
            switch (type)
            {
                case "Single":
                case "Double":
                case "Int32":
                    // The type name equals a TypeCode member name. For example, "Double" parses to
                    // TypeCode.Double, and the descriptor then reads Double.MinValue and
                    // Double.MaxValue for its default limits.
                    return new NumericDescriptor((TypeCode)Enum.Parse(typeof(TypeCode), type));
                case "BitFields":
                    // The order of the Field elements fixes the bits: the first Field is bit 0.
                    return new BitFieldsDescriptor(parameter.Elements("Field").Select(f => new BitFieldDescriptor((string)f.Attribute("Name"))).ToArray());
                case "Enumeration":
                    // An enumeration that was not declared throws KeyNotFoundException. A missing
                    // Enumeration attribute gives a null key, which throws ArgumentNullException.
                    return new EnumeratedIntegerDescriptor(enumerations[(string)parameter.Attribute("Enumeration")]);
                case "String":
                    return new StringDescriptor();
                default:
                    throw new InvalidDataException("Unknown data type \"" + type + "\" of " + (string)parameter.Attribute("Name"));
            }
        }

        public string Specification { get; private set; }

        /// <summary>
        /// Name to ParameterDescriptor, in the file's order.
        /// </summary>
        public IDictionary ParameterDescriptors { get { return _parameterDescriptors; } }

        /// <summary>
        /// Name to GroupDescriptor.
        /// </summary>
        public IDictionary GroupDescriptors { get { return _groupDescriptors; } }

        /// <summary>
        /// True only when the file held at least one Group element.
        /// </summary>
        public bool SupportsGroups { get { return _groupDescriptors.Count > 0; } }

        /// <summary>
        /// The Where is deferred, so each enumeration filters the parameters again and keeps them
        /// in the dictionary's order.
        /// </summary>
        public IEnumerable<IParameterDescriptor> Settings { get { return _parameterDescriptors.Values.Where(p => p.IsSetting); } }

        public ApplicationIdentifier Identifier { get { return null; } }

        public uint? IdentifierAddress { get { return null; } }

        public string ApplicationDescription { get { return null; } }

        public NonVolatileProtocolType NonVolatileProtocol { get { return NonVolatileProtocolType.None; } }

        /// <summary>
        /// A new empty Hashtable on each call, so anything a caller adds to it is not kept.
        /// </summary>
        public IDictionary LookupTableDescriptors { get { return new Hashtable(); } }

        public IDictionary ArrayDescriptors { get { return new Hashtable(); } }

        public SecurityDescriptor SecurityDescriptor { get { return null; } }

        public bool SupportsServlinkSecurity { get { return false; } }

        public bool SupportsXcpSecurity { get { return false; } }

        public IDictionary FunctionDescriptors { get { return new Hashtable(); } }

        public IDictionary EventStatusDescriptors { get { return new Hashtable(); } }

        public IDictionary BitVectorEventDescriptors { get { return new Hashtable(); } }

        public IDictionary LogicManagerDescriptors { get { return new Hashtable(); } }

        public Dictionary<ParameterName, StructureParameterDescriptor> StructureParameterDescriptors { get { return new Dictionary<ParameterName, StructureParameterDescriptor>(); } }

        public IFunctionDescriptor NonVolatileGroupSaveFunction { get { return null; } }

        public FunctionDescriptor NonVolatileGroupPrepareFunction { get { return null; } }

        public bool StrictSpecificationCompatibility { get { return false; } }

        public bool AllowPartialSettingsCreation { get { return false; } }

        public bool AllowSettingsGroupCombinations { get { return false; } }

        public bool EnforceStrictSettingsConversion { get { return false; } }

        public bool AllowSettingsCreationFromDefaultValues { get { return false; } }

        public uint[] NonVolatileGroupIds { get { return new uint[0]; } }

        public bool IsMostSignificantByteFirst { get { return false; } }

        public XcpApplicationProtocolConfiguration XcpApplicationProtocolConfiguration { get { return null; } }

        public FunctionCommandDescriptor LockIOCommand { get { return null; } }

        public bool SupportsShutdownDefinition { get { return false; } }

        /// <summary>
        /// Nothing to release: the XML was read completely in the constructor.
        /// </summary>
        public void Dispose()
        { }
    }
}
