/*
 * Loads a converter plug-in DLL from the test output folder through Program.LoadLibrary. It then
 * runs one conversion on a SettingsFile built from a dictionary that maps names to text. The
 * target settings come back as invariant-culture strings, together with the message lines, wrapped
 * in Result. Result lets tests read values by name without the Config prefix.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Obtanix.SettingsConversion;

namespace Obtanix.Tests
{
    /// <summary>
    /// Runs a plug-in as the host stand-in loads and runs it, on settings the test gives.
    /// </summary>
    internal static class Host
    {
        /// <summary>
        /// Plug-in file names are resolved against AppContext.BaseDirectory, so the DLLs must sit
        /// in the test output folder.
        /// </summary>
        public const string Plugin001 = "5418-3827_B.sid.converter.dll";
        public const string Plugin002 = "5418-7351_A.sid.converter.dll";
        /// <summary>
        /// Every configuration setting name in the tests starts with this prefix.
        /// </summary>
        public const string Config = "ServiceToolDatabase.ConfigData.";

        public static ISettingsConversionLibrary2 Load(string plugin)
        {
            return Program.LoadLibrary(Path.Combine(AppContext.BaseDirectory, plugin));
        }

        /// <summary>
        /// The plug-in is loaded again on each call. Each value is wrapped in a BasicSetting, and
        /// isPartial is passed to the source file. The target is read from settingsAccess after
        /// Convert returns.
        /// </summary>
        public static Result Convert(string plugin, string specification, IDictionary<string, string> settings, bool isPartial = false)
        {
            SettingsFile source = new SettingsFile(specification, isPartial);
            foreach (KeyValuePair<string, string> setting in settings)
                source.Settings[setting.Key] = new BasicSetting(setting.Value);

            SettingsAccess settingsAccess = new SettingsAccess(source);
            MessageList messages = new MessageList();
            Load(plugin).Convert(specification, settingsAccess, messages);
            // Values are turned into strings with the invariant culture, so a decimal such as 0.05
            // keeps its point and Number can parse it back.
            return new Result(settingsAccess.TargetSettings.Settings.ToDictionary(s => s.Key,
                s => System.Convert.ToString(s.Value.Value, CultureInfo.InvariantCulture)), messages.Lines);
        }

        /// <summary>
        /// The settings that the special conversions of a voted-inputs source read: every
        /// difference detection input unused. The analog redundancy management inputs are judged
        /// in the converted target, so the source need not hold them.
        /// </summary>
        public static Dictionary<string, string> VotedInputsSource(string gearRatio, string teeth)
        {
            Dictionary<string, string> settings = new Dictionary<string, string>
            {
                [Config + "SpeedSenseParams.GearRatio"] = gearRatio,
                [Config + "SpeedSenseParams.NrOfGearTeeth"] = teeth
            };
            // There are 15 blocks with 2 inputs each, which gives 30 "Not Used" entries.
            for (int i = 0; i < 15; i++)
            {
                for (int k = 0; k < 2; k++)
                    settings[Config + "CfgLogicParams.DifferenceDetection[" + i + "].Input[" + k + "]"] = "Not Used";
            }
            return settings;
        }

        public class Result
        {
            public Result(Dictionary<string, string> target, IList<string> messages)
            {
                Target = target;
                Messages = messages;
            }

            public Dictionary<string, string> Target { get; private set; }

            public IList<string> Messages { get; private set; }

            /// <summary>
            /// The Config prefix is added here. A name missing from the target throws
            /// KeyNotFoundException.
            /// </summary>
            public string this[string name] { get { return Target[Config + name]; } }

            public double Number(string name)
            {
                // Parsing uses the invariant culture to match the formatting in Convert.
                return double.Parse(this[name], CultureInfo.InvariantCulture);
            }
        }
    }
}
