/*
 * Defines the XML shape of a settings conversion map and selects the conversions that apply to one
 * source SID. A map has one target holding source sets. Each set names the source SIDs it covers
 * and lists conversions, each pairing a target parameter with a source parameter, an action, a
 * default and value mappings. SettingsConversionMap loads and saves the map through XmlSerializer,
 * either as text or through the map document reader and writer. After loading,
 * SelectActiveConversions must run before ActiveConversions is read, since that dictionary is not
 * serialized and starts empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml;
using System.Collections;
using System.IO;

namespace Obtanix.SidParameterMapper
{
    [XmlRoot("SettingsConversionMap")]
    [Serializable]
    public class SettingsConversionMap
    {
        /// <summary>
        /// Null after parameterless construction; it is set by XML reading or by the Load overload
        /// without arguments.
        /// </summary>
        public SidTargetElement SidTarget;

        public SettingsConversionMap()
        {
        }

        public static SettingsConversionMap Load(string file)
        {
            MapDocumentReader mapDocReader = new MapDocumentReader(file);
            // Both the file overload and the stream overload end in the private Load, which closes
            // the reader.
            return Load(mapDocReader);
        }

        public static SettingsConversionMap Load(Stream str)
        {
            MapDocumentReader mapDocReader = new MapDocumentReader(str);
            return Load(mapDocReader);
        }

        /// <summary>
        /// Deserializes through the reader's XmlRead and closes that reader afterwards, also when
        /// reading fails, so the stream passed to the stream overload is consumed and not usable
        /// after the call.
        /// </summary>
        private static SettingsConversionMap Load(MapDocumentReader mapDocReader)
        {
            XmlSerializer s = new XmlSerializer(typeof(SettingsConversionMap));
            var reader = mapDocReader.XmlRead;
            try
            {
                return (SettingsConversionMap)s.Deserialize(reader);
            }
            finally
            {
                reader.Close();
            }
        }
        
        /// <summary>
        /// Builds a map in memory: one target with ID "Default_Target_ID" holding a single empty
        /// source set.
        /// </summary>
        public static SettingsConversionMap Load()
        {
            SettingsConversionMap sidParaCnvrMap = new SettingsConversionMap();
            sidParaCnvrMap.SidTarget = new SidTargetElement("Default_Target_ID");
            return sidParaCnvrMap;
        }

        public static void Save(string file, SettingsConversionMap mapData)
        {
            XmlSerializer s = new XmlSerializer(mapData.GetType());
            // File.CreateText overwrites an existing file and writes UTF-8.
            StreamWriter streamWriter = File.CreateText(file);
            s.Serialize(streamWriter, mapData);
            streamWriter.Flush();
            streamWriter.Close();
        }

        public static void SaveAsBinary(string file, SettingsConversionMap mapData)
        {
            // Save and SaveAsXml take the same steps and write plain XML text, while this method
            // writes through the map document writer's XmlWriter.
            XmlWriter xw = new MapDocumentWriter(file).XmlWrite;
            XmlSerializer s = new XmlSerializer(mapData.GetType());
            s.Serialize(xw, mapData);
            xw.Flush();
            xw.Close();
        }

        public static void SaveAsXml(string file, SettingsConversionMap mapData)
        {
            StreamWriter streamWriter = File.CreateText(file);
            XmlSerializer xs = new XmlSerializer(mapData.GetType());
            xs.Serialize(streamWriter, mapData);
            streamWriter.Flush();
            streamWriter.Close();
        }
    }

    [Serializable]
    public class MappingElement
    {
        [XmlAttribute]
        public string SourceValue { get; set; }
        [XmlAttribute]
        public string TargetValue { get; set; }

        /// <summary>
        /// Null unless the object is built by the three-argument constructor or read from XML.
        /// </summary>
        public NotificationElement Notification;

        public MappingElement() { }

        public MappingElement(string sourceValue, string targetValue)
        {
            SourceValue = sourceValue;
            TargetValue = targetValue;
        }

        public MappingElement(string sourceValue, string targetValue, string notificationText)
        {
            Notification = new NotificationElement(notificationText);
            SourceValue = sourceValue;
            TargetValue = targetValue;
        }
    }

    [Serializable]
    public class NotificationElement
    {
        [XmlAttribute]
        public string Enabled;
        [XmlAttribute]
        public string Text;

        /// <summary>
        /// Enabled holds the text "Yes" or "No": a notification made from text alone is enabled,
        /// and the parameterless one is disabled with empty text.
        /// </summary>
        public NotificationElement() : this("No", "") { }
        public NotificationElement(string text): this("Yes", text) { }
        public NotificationElement(string enabled, string text)
        {
            Enabled = enabled;

            Text = text;
        }
    }

    [Serializable]
    public class ConversionElement
    {
        public MappedParameterElement TargetParameter;
        public MappedParameterElement SourceParameter;
        public ActionElement Action;
        public DefaultElement Default;
        public MappingElements Mappings;

        /// <summary>
        /// Neither constructor creates TargetParameter, so it stays null until assigned or read
        /// from XML.
        /// </summary>
        public ConversionElement() : this(new ActionElement()) { }

        public ConversionElement(ActionElement action)
        {
            Action = action;
            SourceParameter = new MappedParameterElement();
            Default = new DefaultElement();
            Mappings = new MappingElements();
        }

        /// <summary>
        /// A conversion counts as identical when both parameter names are equal and, for
        /// MapEnumeration actions only, every mapping maps a value to itself; other actions with
        /// equal names are identical whatever their mappings.
        /// </summary>
        public bool IsIdentical()
        {
            if (TargetParameter.Name == SourceParameter.Name) { 
                if (Action.Type == ActionElementTypes.MapEnumeration && !Mappings.IsIdentical())
                    return false;
            }
            else
                return false;
            return true;
        }
    }

    [Serializable]
    public class MappingElements
    {
        /// <summary>
        /// Serialized as repeated Mapping elements directly inside the Mappings element, without a
        /// wrapper element.
        /// </summary>
        [XmlElement("Mapping")]
        public List<MappingElement> List;

        public MappingElements()
        {
            List = new List<MappingElement>();
        }

        /// <summary>
        /// Produces C# initializer text with embedded quotes escaped: mappings a→b and c→d give {
        /// {"a", "b"}, {"c", "d"} }, and an empty list gives "{  }".
        /// </summary>
        public string ToDictionary()
        {
            string code = "{ ";
            
            foreach (MappingElement element in List)
            {
                code = code + "{\"" + element.SourceValue.Replace("\"", "\\\"") + "\", \"" + element.TargetValue.Replace("\"", "\\\"") + "\"}";
                // Equals is reference equality here, so the separator is left out only after the
                // last element object.
                if (!element.Equals(List.Last()))
                    code = code + ", ";
            }

            code = code + " }";

            return code;
        }

        public void ToDictionary(Dictionary<string, string> dict)
        {

            foreach (MappingElement element in List)
            {
                // Pairs with a null side are skipped, and a repeated source value keeps the last
                // target given.
                if (element.SourceValue != null && element.TargetValue != null)
                    dict[element.SourceValue] = element.TargetValue;
            }
        }

        public bool IsIdentical()
        {
            // An empty list, or one whose pairs all have a null side, counts as identical.
            foreach (MappingElement element in List)
            {
                if (element.SourceValue != null && element.TargetValue != null)
                    if (element.SourceValue != element.TargetValue)
                        return false;
            }

            return true;
        }
    }

    [Serializable]
    public class MappedParameterElement
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Groups { get; set; }

        /// <summary>
        /// "Speed-Max" gives MainName "Speed" and SubName "Max"; "A-B-C" splits at the first dash
        /// into "A" and "B-C"; a name without a dash is its own MainName and has an empty SubName.
        /// </summary>
        [XmlIgnore]
        public string MainName 
        {
            get
            {
                if (Name.Contains("-"))
                    return Name.Substring(0, Name.IndexOf("-"));

                return Name;
            }
        }

        [XmlIgnore]
        public string SubName
        {
            get
            {
                if (Name.Contains("-"))
                    return Name.Substring(Name.IndexOf("-") + 1, Name.Length - (Name.IndexOf("-") + 1));
                else
                    return "";
            }
        }

        public MappedParameterElement() {}

        public MappedParameterElement(string name, string dataType, Obtanix.Sid.AccessType access, string minimum, string maximum, bool hasCalc, string groups, string symbol)
        {
            Name = name;
            Groups = groups;
        }
    }

    [Serializable]
    public class SidSourceElements: List<SidSourceElement>
    {
        public bool ContainsSourceSid(string sourceSidId)
        {
            // IDs are compared exactly, case included.
            foreach (SidSourceElement sidSource in this)
                if (sidSource.ID == sourceSidId)
                    return true;

            return false;
        }
    }

    [Serializable]
    public class SidSourceElement
    {
        [XmlAttribute]
        public string ID;

        public SidSourceElement() { }

        public SidSourceElement(string sourceID):this()
        {
            ID = sourceID;
        }
    }

    [Serializable]
    public class SidSourceSetElements : List<SidSourceSetElement>
    {
        public SidSourceSetElements() { }
    }

    [Serializable]
    public class SidSourceSetElement
    {
        /// <summary>
        /// Serialized as a SidSources element wrapping one SidSource element per entry; Conversions
        /// is wrapped the same way.
        /// </summary>
        [XmlArray("SidSources")]
        [XmlArrayItem("SidSource")]
        public SidSourceElements SidSources;

        [XmlArray("Conversions")]
        [XmlArrayItem("Conversion")]
        public ConversionElements Conversions;

        public SidSourceSetElement()
        {
            SidSources = new SidSourceElements();
            Conversions = new ConversionElements();
        }
    }

    [Serializable]
    public class SidTargetElement
    {
        #region Members and Properties

        [XmlAttribute]
        public string ID;

        [XmlArray("SidSourceSets")]
        [XmlArrayItem("SidSourceSet")]
        public SidSourceSetElements SidSourceSets;

        /// <summary>
        /// Not marked XmlIgnore, so this list is serialized along with the map. The constructor creates
        /// it empty and SelectActiveConversions starts it afresh.
        /// </summary>
        public List<SidSourceSetElement> SelectedSourceSidSets { get; set; }

        /// <summary>
        /// Filled only by SelectActiveConversions; it is neither read from nor written to XML.
        /// </summary>
        [XmlIgnore]
        public IDictionary<string, List<ConversionElement>> ActiveConversions { get; set; }

        #endregion

        #region Constructors

        public SidTargetElement() 
        {
            // Always set, including when XmlSerializer builds the object, so ActiveConversions and
            // SelectedSourceSidSets are never null after construction.
            ActiveConversions = new Dictionary<string, List<ConversionElement>>();
            SelectedSourceSidSets = new List<SidSourceSetElement>();
        }

        /// <summary>
        /// Gives a new map one empty source set to fill in.
        /// </summary>
        public SidTargetElement(string targetID):this()
        {
            ID = targetID;
            SidSourceSets = new SidSourceSetElements();         //new list
            SidSourceSets.Add(new SidSourceSetElement());    //new element

        }

        #endregion

        #region Methods

        /// <summary>
        /// Appends without clearing, so calling it again adds the same sets a second time.
        /// </summary>
        public void SelectSourceSidSets(string sourceSidId)
        {
                // A set is chosen when any of its SidSources has that exact ID, and chosen sets
                // keep their file order.
                foreach (SidSourceSetElement sidSourceSet in SidSourceSets)
                    if (sidSourceSet.SidSources.ContainsSourceSid(sourceSidId))   //the source is found in the SidSources of the set
                        SelectedSourceSidSets.Add(sidSourceSet);
        }

        public void SelectActiveConversions(string sourceSidId)
        {
            // Only the selected set list is reset; ActiveConversions keeps its entries, so calling
            // this twice for the same source adds each conversion twice.
            SelectedSourceSidSets = new List<SidSourceSetElement>();
            SelectSourceSidSets(sourceSidId);

            foreach (SidSourceSetElement sidSourceSet in SelectedSourceSidSets)
            {
                foreach (ConversionElement conversion in sidSourceSet.Conversions)
                {
                    // Identical conversions are left out of ActiveConversions.
                    if (!conversion.IsIdentical())
                    {
                        // Entries are keyed by MainName, so "Speed-Min" and "Speed-Max"
                        // conversions share the list under "Speed", in the order the sets and
                        // conversions are listed.
                        if (!ActiveConversions.ContainsKey(conversion.TargetParameter.MainName))
                            ActiveConversions.Add(conversion.TargetParameter.MainName, new List<ConversionElement>());

                        ActiveConversions[conversion.TargetParameter.MainName].Add(conversion);
                    }
                }
            }
        }
        #endregion

    }
}
