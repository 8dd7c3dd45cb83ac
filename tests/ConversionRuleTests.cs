/*
 * Runs settings conversions through the Host helpers and checks the values and the messages that
 * the converter plug-ins produce. Each test builds source settings keyed by the Config prefix and
 * picks a plug-in and a source specification. It then reads the target values and messages back
 * from the returned Result. The tests cover clamping to a range, enumeration mapping, bit fields,
 * calculated settings, group selection, map actions, and the checks that apply only to some
 * sources. Messages are compared as whole lists, so an extra warning fails a test.
 */
using System.Collections.Generic;
using Xunit;
using static Obtanix.Tests.Host;

namespace Obtanix.Tests
{
    /// <summary>
    /// The rules, branches and error paths that the conversion jobs rest on.
    /// </summary>
    public class ConversionRuleTests
    {
        /// <summary>
        /// This specification is used as the source for the Plugin002 tests. The last test expects
        /// a source with this specification to get none of the special conversions that older
        /// sources get.
        /// </summary>
        private const string MathFunctions = "MicroNetSM 5418-7351- Version-7";

        [Fact]
        public void NumericValuesAreClampedWarningOnlyWhereTheSourceLacksTheSetting()
        {
            // GearRatio 150 is clamped down to 100, and NrOfGearTeeth -5 is clamped up to 0.
            // Neither of these gives a warning, because the source holds both settings. TripTime
            // is read into TripDelay, which the source lacks, so only that clamp is reported.
            Result result = Convert(Plugin001, "MicroNetSM 5418-3827A Version-205", new Dictionary<string, string>
            {
                [Config + "SpeedSenseParams.GearRatio"] = "150",
                [Config + "SpeedSenseParams.NrOfGearTeeth"] = "-5",
                [Config + "TripParams.TripTime"] = "200"
            });

            Assert.Equal(100, result.Number("SpeedSenseParams.GearRatio"));
            Assert.Equal(0, result.Number("SpeedSenseParams.NrOfGearTeeth"));
            // The Single limit 123.4567891 is rounded down to 123.4567.
            Assert.Equal(123.4567, result.Number("TripParams.TripDelay"), 4);
            // The single expected message shows that the two in-source clamps stayed silent.
            Assert.Equal(new[] { "Warning: " + Config + "TripParams.TripDelay: Source value modified based on the Target range value from: 200 to: 123.4567" }, result.Messages);
        }

        /// <summary>
        /// Under Plugin001 with a Version-202 source, "Active" and "Hall" are mapped to target
        /// elements with no warning. Under Plugin002, "Hall" is not a target element, so it falls
        /// back to the default "Passive MPU" with a warning. "Active Probe" is already a target
        /// element and passes through unchanged.
        /// </summary>
        [Theory]
        [InlineData(Plugin001, "MicroNetSM Version-202", "Active", "Active Probe", false)]
        [InlineData(Plugin001, "MicroNetSM Version-202", "Hall", "Passive MPU", false)]
        [InlineData(Plugin002, MathFunctions, "Hall", "Passive MPU", true)]
        [InlineData(Plugin002, MathFunctions, "Active Probe", "Active Probe", false)]
        public void EnumeratedValuesAreMappedOrCheckedAgainstTheTargetElements(string plugin, string specification, string value, string expected, bool warned)
        {
            Result result = Convert(plugin, specification, new Dictionary<string, string> { [Config + "SpeedSenseParams.ProbeType"] = value });

            Assert.Equal(expected, result["SpeedSenseParams.ProbeType"]);
            // In this warning the values appear without quotes, even when they contain a space.
            string warning = "Warning: " + Config + "SpeedSenseParams.ProbeType: Source value modified based on the Target default value from: " + value + " to: " + expected;
            // When no warning is expected, the message list must be empty, not merely free of this
            // warning.
            Assert.Equal(warned ? new[] { warning } : new string[0], result.Messages);
        }

        [Fact]
        public void BitFieldsComeFromTheSourceElseFromTheInitialValueBits()
        {
            // The source gives only the Overspeed field. The expected packed value of 5 and the
            // Underspeed and SpeedProbe flags therefore come from the parameter's initial value
            // bits.
            Result result = Convert(Plugin002, MathFunctions, new Dictionary<string, string> { [Config + "TripParams.TripLatch-Overspeed"] = "False" });

            Assert.Equal("5", result["TripParams.TripLatch"]);
            Assert.Equal("False", result["TripParams.TripLatch-Overspeed"]);
            Assert.Equal("False", result["TripParams.TripLatch-Underspeed"]);
            Assert.Equal("True", result["TripParams.TripLatch-SpeedProbe"]);
        }

        [Fact]
        public void CalculatedSettingsFollowTheirConvertedBaseAndGoWhereTheSourceLacksThem()
        {
            // TripLevel 250 is clamped to 200. TripLevelCalc is recomputed from that converted
            // base rather than taken from the source's 1, giving 1.8 × 200 + 32 = 392.
            // OverspeedTrip keeps 3000, but its calculated setting is absent because the source
            // lacks it.
            Result result = Convert(Plugin002, MathFunctions, new Dictionary<string, string>
            {
                [Config + "TemperatureParams.TripLevel"] = "250",
                [Config + "TemperatureParams.TripLevelCalc"] = "1",
                [Config + "SpeedSenseParams.OverspeedTrip"] = "3000"
            });

            Assert.Equal(200, result.Number("TemperatureParams.TripLevel"));
            Assert.Equal(1.8 * 200 + 32, result.Number("TemperatureParams.TripLevelCalc"), 3);
            Assert.Equal(3000, result.Number("SpeedSenseParams.OverspeedTrip"));
            Assert.False(result.Target.ContainsKey(Config + "SpeedSenseParams.OverspeedTripCalc"));
        }

        [Fact]
        public void OnlyTheChosenGroupIsConvertedButAPartialFileKeepsWhatItHolds()
        {
            // The source mixes one _ValveTypeId setting with settings from other groups.
            Dictionary<string, string> settings = new Dictionary<string, string>
            {
                ["_ValveTypeId._IdModuleVersion"] = "3",
                ["_AnalogInputParams._Offset"] = "5",
                [Config + "SpeedSenseParams.GearRatio"] = "2"
            };

            // A full conversion keeps only the _ValveTypeId settings and adds _SerialNumber with
            // an empty value.
            Assert.Equal(new Dictionary<string, string> { ["_ValveTypeId._IdModuleVersion"] = "3", ["_ValveTypeId._SerialNumber"] = "" },
                Convert(Plugin002, MathFunctions, settings).Target);
            // A partial source comes back exactly as given, with every setting kept.
            Assert.Equal(settings, Convert(Plugin002, MathFunctions, settings, isPartial: true).Target);
        }

        [Fact]
        public void MapActionsSetConstantsRenamedValuesAndDefaults()
        {
            // FilterTime 0.2 is replaced by the constant 0.05, and TripTime 2.5 moves to
            // TripDelay. AccelLimit, absent from the source, takes its default of 500.
            // TripLatch-SpeedProbe is forced to False.
            Result result = Convert(Plugin001, "MicroNetSM 5418-3827A Version-205", new Dictionary<string, string>
            {
                [Config + "SpeedSenseParams.FilterTime"] = "0.2",
                [Config + "TripParams.TripTime"] = "2.5",
                [Config + "TripParams.TripLatch-SpeedProbe"] = "True"
            });

            Assert.Equal(0.05, result.Number("SpeedSenseParams.FilterTime"));
            Assert.Equal(2.5, result.Number("TripParams.TripDelay"));
            Assert.Equal(500, result.Number("SpeedSenseParams.AccelLimit"));
            // A map row whose value is not accessible gives the default also where the source holds the setting.
            Assert.Equal(500, Convert(Plugin001, "MicroNetSM Version-202", new Dictionary<string, string>
            {
                [Config + "SpeedSenseParams.AccelLimit"] = "700"
            }).Number("SpeedSenseParams.AccelLimit"));
            Assert.Equal("False", result["TripParams.TripLatch-SpeedProbe"]);
            // Under Plugin002 with a Version-204 source, UnitId is filled from the source's
            // UnitName.
            Assert.Equal("Compressor 2", Convert(Plugin002, "MicroNetSM Version-204", new Dictionary<string, string>
            {
                [Config + "SpeedSenseParams.GearRatio"] = "2",
                [Config + "SpeedSenseParams.NrOfGearTeeth"] = "60",
                [Config + "SiteParams.UnitName"] = "Compressor 2"
            })["SiteParams.UnitId"]);
        }

        [Fact]
        public void DifferenceDetectionWithNoFreeRedundancyManagementBlockIsAnError()
        {
            // Every difference detection input starts as "Not Used", with GearRatio 2 and 60
            // teeth.
            Dictionary<string, string> settings = VotedInputsSource("2", "60");
            // Input 0 of ARM blocks 0 through 14 is filled, so the expected error reports that no
            // analog redundancy management block is left free in the target.
            for (int i = 0; i < 15; i++)
                settings[Config + "CfgLogicParams.ARM[" + i + "].Input[0]"] = "Analog Input 1";
            // One used input puts difference detection block 0 into play. The message numbers it
            // as block 1.
            settings[Config + "CfgLogicParams.DifferenceDetection[0].Input[1]"] = "Analog Input 2";

            // Only the error is expected. The message list holds no other warnings for this
            // source.
            Result result = Convert(Plugin002, "MicroNetSM 5418-6349B Version-67", settings);

            Assert.Equal(new[] { "Error: Difference Detection block 1 cannot be converted. All Analog Redundancy Management blocks assigned in Target" }, result.Messages);
        }

        [Fact]
        public void OlderSourceKeepsTheThresholdWithoutGearRatioAndRenamesAnEventLatchOutput()
        {
            // With a Version-202 source and GearRatio 0, SpeedLossThreshold is expected to be 100.
            Result result = Convert(Plugin002, "MicroNetSM Version-202", new Dictionary<string, string>
            {
                [Config + "SpeedSenseParams.GearRatio"] = "0",
                [Config + "SpeedSenseParams.NrOfGearTeeth"] = "60",
                [Config + "RelayParams.Relay[0].Input"] = "Event Latch 1"
            });

            Assert.Equal(100, result.Number("SpeedSenseParams.SpeedLossThreshold"));
            // "Event Latch 1" is renamed to "Event Latch". In this warning, unlike the enumeration
            // warnings, the values are quoted.
            Assert.Equal("Event Latch", result["RelayParams.Relay[0].Input"]);
            Assert.Equal(new[] { "Warning: " + Config + "RelayParams.Relay[0].Input: Source value modified based on the Target default value from: \"Event Latch 1\" to: \"Event Latch\"" }, result.Messages);
        }

        [Fact]
        public void MathFunctionsSourceGetsNoSpecialConversion()
        {
            // The same kinds of input as the older-source test, but with this specification the
            // threshold of 300 is kept as given.
            Result result = Convert(Plugin002, MathFunctions, new Dictionary<string, string>
            {
                [Config + "SpeedSenseParams.GearRatio"] = "2",
                [Config + "SpeedSenseParams.NrOfGearTeeth"] = "60",
                [Config + "SpeedSenseParams.SpeedLossThreshold"] = "300",
                [Config + "RelayParams.Relay[1].Input"] = "Timer 7"
            });

            Assert.Equal(300, result.Number("SpeedSenseParams.SpeedLossThreshold"));
            // "Timer 7" is not a target element, so it falls back to the default "Not Used" with a
            // warning.
            Assert.Equal("Not Used", result["RelayParams.Relay[1].Input"]);
            Assert.Equal(new[] { "Warning: " + Config + "RelayParams.Relay[1].Input: Source value modified based on the Target default value from: Timer 7 to: Not Used" }, result.Messages);
        }
    }
}
