/*
 * Checks that a SettingsConversionMap survives each of its three save methods, reloaded both by
 * path and from a stream. It also covers the two ToDictionary forms of MappingElements. Finally,
 * it reads a small SID definition from a path and from a stream, lets SidDifferencesCallback
 * classify its settings, and inspects the resulting descriptors. Each test instance writes into
 * its own temporary folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;
using Obtanix.SidAnalyzer;
using Obtanix.SidParameterMapper;
using Xunit;

namespace Obtanix.Tests
{
    /// <summary>
    /// Conversion maps and target definitions, read and written as the library does it.
    /// </summary>
    public class MapAndDefinitionTests
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, so every test gets a fresh temporary
        /// subdirectory.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

        [Fact]
        public void MapSavedEachWayLoadsAgain()
        {
            // The map loaded without arguments has the target ID "Default_Target_ID", which is
            // asserted after each reload.
            SettingsConversionMap map = SettingsConversionMap.Load();
            // The added source specification is what SelectActiveConversions matches on after
            // loading.
            map.SidTarget.SidSourceSets[0].SidSources.Add(new SidSourceElement("MicroNetSM Version-202"));
            ConversionElement conversion = new ConversionElement(new ActionElement { Type = ActionElementTypes.MapEnumeration });
            conversion.TargetParameter = new MappedParameterElement { Name = "P.Mode" };
            conversion.SourceParameter.Name = "P.OldMode";
            conversion.Default.FromSid = "No";
            conversion.Default.OverrideValue = "Off";
            conversion.Mappings.List.Add(new MappingElement("A", "On"));
            map.SidTarget.SidSourceSets[0].Conversions.Add(conversion);

            // Each file is named after its save method, which is why the binary file is found as
            // "SaveAsBinary.wmap" below.
            foreach (Action<string, SettingsConversionMap> save in new Action<string, SettingsConversionMap>[] { SettingsConversionMap.Save, SettingsConversionMap.SaveAsXml, SettingsConversionMap.SaveAsBinary })
            {
                string file = Path.Combine(_folder, save.Method.Name + ".wmap");
                save(file, map);
                SettingsConversionMap fromFile = SettingsConversionMap.Load(file);
                SettingsConversionMap fromStream;
                using (FileStream stream = File.OpenRead(file))
                    fromStream = SettingsConversionMap.Load(stream);

                foreach (SettingsConversionMap loaded in new[] { fromFile, fromStream })
                {
                    Assert.Equal("Default_Target_ID", loaded.SidTarget.ID);
                    // ActiveConversions is read only after this selection. It is keyed by the
                    // target parameter name.
                    loaded.SidTarget.SelectActiveConversions("MicroNetSM Version-202");
                    ConversionElement read = Assert.Single(loaded.SidTarget.ActiveConversions["P.Mode"]);
                    Assert.Equal(ActionElementTypes.MapEnumeration, read.Action.Type);
                    Assert.Equal("P.OldMode", read.SourceParameter.Name);
                    Assert.Equal("No", read.Default.FromSid);
                    Assert.Equal("Off", read.Default.OverrideValue);
                    Assert.Equal("On", Assert.Single(read.Mappings.List).TargetValue);
                }
            }
            // Checks the first byte of the file written by SaveAsBinary.
            Assert.Equal(0x1f, File.ReadAllBytes(Path.Combine(_folder, "SaveAsBinary.wmap"))[0]);
        }

        [Fact]
        public void MappingElementsToDictionary()
        {
            MappingElements mappings = new MappingElements();
            mappings.List.Add(new MappingElement("a", "b"));
            mappings.List.Add(new MappingElement("say \"hi\"", "d"));
            // The string form keeps list order and escapes embedded quotes with a backslash.
            Assert.Equal("{ {\"a\", \"b\"}, {\"say \\\"hi\\\"\", \"d\"} }", mappings.ToDictionary());

            // There is now a duplicate source "a" and an element with a null source.
            mappings.List.Add(new MappingElement("a", "e"));
            mappings.List.Add(new MappingElement(null, "x"));
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            mappings.ToDictionary(dictionary);
            // The later "a" row wins with "e", and the row with the null source is left out.
            Assert.Equal(new Dictionary<string, string> { ["a"] = "e", ["say \"hi\""] = "d" }, dictionary);
        }

        [Fact]
        public void TargetDefinitionIsReadFromAPathOrAStreamAndItsSettingsClassified()
        {
            string file = Path.Combine(_folder, "test.sid");
            // The definition holds one parameter of each kind, plus P.Speed marked
            // Setting="false".
            File.WriteAllText(file, @"<Sid Specification=""Test Version-1"">
  <Enumeration Name=""Mode""><Element Value=""0"" Text=""Off"" /><Element Value=""1"" Text=""On"" /></Enumeration>
  <Group Name=""G""><Member Name=""P.Mode"" /></Group>
  <Parameter Name=""P.Level"" Type=""Single"" Minimum=""0"" Maximum=""10"" Initial=""1"" />
  <Parameter Name=""P.LevelCalc"" Type=""Single"" Minimum=""0"" Maximum=""100"" Base=""P.Level"" Expression=""x * 10 + 5"" />
  <Parameter Name=""P.Mode"" Type=""Enumeration"" Enumeration=""Mode"" Initial=""Off"" />
  <Parameter Name=""P.Flags"" Type=""BitFields"" Initial=""1""><Field Name=""A"" /><Field Name=""B"" /></Parameter>
  <Parameter Name=""P.Name"" Type=""String"" />
  <Parameter Name=""P.Count"" Type=""Int32"" />
  <Parameter Name=""P.Speed"" Type=""Single"" Setting=""false"" />
</Sid>");
            SidDocumentwSettingsGroup fromStream;
            using (FileStream stream = File.OpenRead(file))
                fromStream = new SidDocumentwSettingsGroup(stream);

            foreach (SidDocumentwSettingsGroup document in new[] { new SidDocumentwSettingsGroup(file), fromStream })
            {
                // The same document serves as both arguments, with a default map.
                SidDifferencesCallback callback = new SidDifferencesCallback(document, document, SettingsConversionMap.Load());
                document.SelectSettings(callback);

                Assert.Equal("Test Version-1", document.Specification);
                // P.Speed, marked as not a setting, gets no check. The remaining parameters appear
                // in name order, each with the check class for its kind.
                Assert.Equal(new[] { "P.Count:NotCalculatedParameterCheck", "P.Flags:BitFieldParameterCheck", "P.Level:NotCalculatedParameterCheck",
                    "P.LevelCalc:CalculatedParameterCheck", "P.Mode:EnumeratedParameterCheck", "P.Name:StringParameterCheck" },
                    callback.Differences.Select(d => d.ParameterName + ":" + d.GetType().Name));

                ParameterDescriptor count = (ParameterDescriptor)document.ParameterDescriptors["P.Count"];
                // An Int32 with no Minimum gets Int32.MinValue as its minimum, and with no Initial
                // its InitialValue is null.
                Assert.Equal("-2147483648", count.Minimum.ConstantValue.ToString());
                Assert.Null(count.InitialValue);
                ParameterDescriptor calc = (ParameterDescriptor)document.ParameterDescriptors["P.LevelCalc"];
                Assert.Equal("P.Level", calc.ExpressionDescriptor.ParameterName.EscapedName);
                // The expression x * 10 + 5 evaluated with x = 2 gives 25.
                Assert.Equal(25, calc.ExpressionDescriptor.Evaluate(new TextValue(2)));
                EnumeratedIntegerDescriptor mode = (EnumeratedIntegerDescriptor)((ParameterDescriptor)document.ParameterDescriptors["P.Mode"]).DataTypeDescriptor;
                // The enumeration turns the value "1" into its text "On".
                Assert.Equal("On", mode.Enumeration.ConvertToPrimitive(new TextValue("1")));
                Assert.Equal("P.Mode", Assert.Single(((GroupDescriptor)document.GroupDescriptors["G"]).ParameterNames).EscapedName);
                BitFieldsDescriptor flags = (BitFieldsDescriptor)((ParameterDescriptor)document.ParameterDescriptors["P.Flags"]).DataTypeDescriptor;
                // Fields are returned in the order they are declared in the XML.
                Assert.Equal(new[] { "A", "B" }, flags.GetFields().Select(f => f.Name));
            }
        }
    }
}
