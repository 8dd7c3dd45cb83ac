/*
 * Each test builds a source settings dictionary, converts it with Plugin001 or Plugin002 through
 * the Convert helper, and checks the target values and the ordered message lines. The message
 * lines carry MessageList's "Error: ", "Warning: " and "Information: " prefixes. Source names here
 * are written with the Config prefix, while the results are read by names without it. The last
 * test checks refusal twice: once through CanConvertFrom directly, and once through Program.Main,
 * which must return 1 and leave no target file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obtanix.SettingsConversion;
using Xunit;
using static Obtanix.Tests.Host;

namespace Obtanix.Tests
{
    /// <summary>
    /// One test a job of DESIGN.md, through the plug-ins as the host stand-in runs them.
    /// </summary>
    public class ConversionJobTests
    {
        /// <summary>
        /// Each row sets one group marker on top of the two seeded settings. The target must then
        /// hold exactly that marker with its source value, plus one other member of the same group
        /// with its default.
        /// </summary>
        [Theory]
        [InlineData("MicroNetSM 5418-3827A Version-205", "_LATControlParms._Par1DivLXTFast_Q23", "2048", "_LATControlParms._Par2GainFast", "10")]
        [InlineData("MicroNetSM Version-204", "_AnalogInputParams._Mode", "0-5 V", "_AnalogInputParams._Offset", "0")]
        [InlineData("MicroNetSM Version-202", "_ValveTypeId._IdModuleVersion", "3", "_ValveTypeId._SerialNumber", "")]
        public void Plugin001_ConvertsEachSourceIntoTheGroupOfItsMarker(string specification, string marker, string value, string otherMember, string otherDefault)
        {
            // The valve marker is checked last, so the other markers win over it.
            Dictionary<string, string> settings = new Dictionary<string, string>
            {
                ["_ValveTypeId._IdModuleVersion"] = "9",
                [Config + "SpeedSenseParams.GearRatio"] = "2"
            };
            // In the third row the marker is the seeded valve setting itself, so "3" overwrites
            // "9" and the expected target value is "3".
            settings[marker] = value;

            Result result = Convert(Plugin001, specification, settings);

            // Dictionary equality compares the whole content. The seeded GearRatio and any other
            // setting that reaches the target fail the test.
            Assert.Equal(new Dictionary<string, string> { [marker] = value, [otherMember] = otherDefault }, result.Target);
            Assert.Empty(result.Messages);
        }

        /// <summary>
        /// All ten source specifications must be accepted by Plugin002 and give the same target
        /// values with no messages.
        /// </summary>
        [Theory]
        [InlineData("MicroNetSM 5418-7351- Version-7")]
        [InlineData("MicroNetSM 5418-6349B Version-67")]
        [InlineData("MicroNetSM 5418-6349A Version-66")]
        [InlineData("MicroNetSM 5418-6349NEW Version-65")]
        [InlineData("MicroNetSM 5418-3827B Version-206")]
        [InlineData("MicroNetSM 5418-3827A Version-205")]
        [InlineData("ProTechMSM Dev for Voted Inputs version Version-65")]
        [InlineData("ProTechMSM Dev for Voted Inputs version Version-64")]
        [InlineData("MicroNetSM Version-204")]
        [InlineData("MicroNetSM Version-202")]
        public void Plugin002_ConvertsFromEachSource(string specification)
        {
            Dictionary<string, string> settings = VotedInputsSource("2", "60");
            settings[Config + "SpeedSenseParams.OverspeedTrip"] = "40000";
            settings[Config + "SpeedSenseParams.OverspeedTripCalc"] = "1";
            settings[Config + "SpeedSenseParams.ProbeType"] = "Active Probe";
            settings[Config + "TripParams.TripLatch-Overspeed"] = "False";
            settings[Config + "SiteParams.UnitName"] = "Compressor 2";
            settings[Config + "SiteParams.UnitId"] = "Compressor 2";
            // This source setting must not reach the target for any of the ten specifications, as
            // the assertion below checks.
            settings["_AnalogInputParams._Offset"] = "5";

            Result result = Convert(Plugin002, specification, settings);

            // Number reads the value as a number. The 500 is compared to three decimal places, so
            // a derived value that differs only by rounding still passes.
            Assert.Equal(30000, result.Number("SpeedSenseParams.OverspeedTrip"));
            Assert.Equal(500, result.Number("SpeedSenseParams.OverspeedTripCalc"), 3);
            Assert.Equal("Active Probe", result["SpeedSenseParams.ProbeType"]);
            Assert.Equal("False", result["TripParams.TripLatch-Overspeed"]);
            Assert.Equal("5", result["TripParams.TripLatch"]);
            Assert.Equal("Compressor 2", result["SiteParams.UnitId"]);
            Assert.Equal("Median", result["CfgLogicParams.ARM[4].BaseFunc"]);
            Assert.False(result.Target.ContainsKey("_AnalogInputParams._Offset"));
            Assert.False(result.Target.ContainsKey("ServiceToolDatabase.Monitor.ActualSpeed"));
            Assert.Empty(result.Messages);
        }

        [Fact]
        public void Plugin002_SpecialConversionsOfSourcesOlderThanVotedInputs()
        {
            // These settings use the names of sources older than the voted-inputs ones: the
            // per-latch EventLatchParams[0] entries and the Analog Comparator and Timer inputs.
            Dictionary<string, string> settings = new Dictionary<string, string>
            {
                [Config + "SpeedSenseParams.GearRatio"] = "2",
                [Config + "SpeedSenseParams.NrOfGearTeeth"] = "60",
                [Config + "CfgLogicParams.AnalogCompare[0].Input"] = "Not Connected",
                [Config + "CfgLogicParams.AnalogCompare[1].Input"] = "Analog Input 2",
                [Config + "EventLatchParams[0].Input[0]"] = "Timer 7",
                [Config + "EventLatchParams[0].Input[1]"] = "Analog Comparator 2",
                [Config + "EventLatchParams[0].ResetInput"] = "Trip",
                [Config + "RelayParams.Relay[0].Input"] = "Analog Comparator 1",
                [Config + "RelayParams.Relay[1].Input"] = "Timer 7"
            };

            Result result = Convert(Plugin002, "MicroNetSM 5418-3827A Version-205", settings);

            // An analog compare with a "Not Connected" input gets "Not Connected" levels. A
            // connected one, like AnalogCompare[1], gets "Not Used" for OffLevel.
            Assert.Equal("Not Connected", result["CfgLogicParams.AnalogCompare[0].OffLevel"]);
            Assert.Equal("Not Connected", result["CfgLogicParams.AnalogCompare[0].OnLevel"]);
            Assert.Equal("Not Used", result["CfgLogicParams.AnalogCompare[1].OffLevel"]);
            Assert.Equal(50, result.Number("SpeedSenseParams.SpeedLossThreshold"));
            // Source index [0] of EventLatchParams is dropped in the target name. "Timer 7"
            // becomes "Not Connected" and "Analog Comparator 2" becomes "Analog Compare 2", and
            // neither latch input adds a message.
            Assert.Equal("Not Connected", result["EventLatchParams.Input[0]"]);
            Assert.Equal("Analog Compare 2", result["EventLatchParams.Input[1]"]);
            Assert.Equal("Trip", result["EventLatchParams.ResetInput"]);
            Assert.Equal("Analog Compare 1", result["RelayParams.Relay[0].Input"]);
            Assert.Equal("Not Connected", result["RelayParams.Relay[1].Input"]);
            // The definition's own warnings for both relays are gone.
            Assert.Equal(new[]
            {
                "Warning: " + Config + "RelayParams.Relay[0].Input: Source value modified based on the Target value from: \"Analog Comparator 1\" to: \"Analog Compare 1\"",
                "Error: " + Config + "RelayParams.Relay[1].Input: Source value: \"Timer 7\" is not available in Target and must be corrected",
                "Information: " + Config + "RelayParams.Relay[1].Input: Source block \"Timer 7\" is not available in Target and was removed"
            }, result.Messages);
        }

        /// <summary>
        /// Checks that a voted-inputs source's Difference Detection block is turned into an Analog
        /// Redundancy Management block and that references to it follow.
        /// </summary>
        [Fact]
        public void Plugin002_SpecialConversionsOfVotedInputsSources()
        {
            Dictionary<string, string> settings = VotedInputsSource("3", "50");
            settings[Config + "CfgLogicParams.ARM[0].Input[0]"] = "Analog Input 3";
            // DifferenceDetection[2] becomes ARM[1], the block numbered 3 becoming 2 in text.
            // ARM[0], already used by the input set above, stays as it was.
            settings[Config + "CfgLogicParams.DifferenceDetection[2].Input[0]"] = "Analog Input 1";
            settings[Config + "CfgLogicParams.DifferenceDetection[2].Input[1]"] = "Analog Input 2";
            settings[Config + "CfgLogicParams.DifferenceDetection[2].DifferenceAlarmLimit"] = "7";
            settings[Config + "CfgLogicParams.DifferenceDetection[2].DifferenceAlarmTime"] = "0.5";
            // A used Continue Input cannot be mapped. The expected result is a "Not Connected"
            // StartInput and an error asking for the value to be set.
            settings[Config + "AutoSequenceTestParams.ContinueInput"] = "Digital Input 1";
            settings[Config + "RelayParams.Relay[0].Input"] = "Difference Detection 3";

            Result result = Convert(Plugin002, "ProTechMSM Dev for Voted Inputs version Version-64", settings);

            Assert.Equal("Analog Input 3", result["CfgLogicParams.ARM[0].Input[0]"]);
            Assert.Equal("Analog Input 1", result["CfgLogicParams.ARM[1].Input[0]"]);
            Assert.Equal("Analog Input 2", result["CfgLogicParams.ARM[1].Input[1]"]);
            Assert.Equal("Not Used", result["CfgLogicParams.ARM[1].Input[2]"]);
            Assert.Equal("7", result["CfgLogicParams.ARM[1].DifferenceLimit"]);
            Assert.Equal("0.5", result["CfgLogicParams.ARM[1].DifferenceTime"]);
            Assert.Equal("HSS", result["CfgLogicParams.ARM[1].FallbackFunc"]);
            // The relay's source value "Difference Detection 3" names block index 2, which now
            // lives in ARM[1], so the relay reads "Analog RM 2 Difference Detected". The warning
            // in the expected messages still names the Target default "Not Used".
            Assert.Equal("Analog RM 2 Difference Detected", result["RelayParams.Relay[0].Input"]);
            Assert.Equal(80, result.Number("SpeedSenseParams.SpeedLossThreshold"));
            Assert.Equal("Not Connected", result["AutoSequenceTestParams.StartInput"]);
            Assert.Equal(new[]
            {
                "Warning: " + Config + "RelayParams.Relay[0].Input: Source value modified based on the Target default value from: Difference Detection 3 to: Not Used",
                "Error: " + Config + "AutoSequenceTestParams.StartInput: Target value set to: \"Not Connected\". Set the correct value. The Continue Input from Source cannot be mapped to a new value if it is used",
                "Information: Difference Detection block 3 converted to Analog Redundancy Management block 2"
            }, result.Messages);
        }

        [Fact]
        public void UnlistedSourceSpecificationIsRefused()
        {
            // Plugin001 refuses 6349B, which Plugin002 accepts in the test above.
            Assert.False(Load(Plugin001).CanConvertFrom("MicroNetSM 5418-6349B Version-67"));
            // Plugin002 accepts "MicroNetSM Version-202" above, so this refusal shows that the
            // match distinguishes case.
            Assert.False(Load(Plugin002).CanConvertFrom("microNetSM Version-202"));

            string folder = Directory.CreateTempSubdirectory().FullName;
            string source = Path.Combine(folder, "source.settings");
            string target = Path.Combine(folder, "target.settings");
            // A 3827B source is not among the specifications that Plugin001 accepts in the first
            // test, and an empty settings file is enough to reach the check.
            File.WriteAllText(source, "<Settings Specification=\"MicroNetSM 5418-3827B Version-206\" IsPartial=\"false\" />");

            // Main takes the plug-in path relative to the test output folder. Return value 1 is
            // the path where CanConvertFrom fails, before any conversion runs.
            Assert.Equal(1, Program.Main(new[] { Path.Combine(System.AppContext.BaseDirectory, Plugin001), source, target }));
            // Main returns before Save, so a refused conversion writes no target file.
            Assert.False(File.Exists(target));
        }
    }
}
