// Stand-in for the host program: settings files and the settings access handed to a plug-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Obtanix.SettingsConversion
{
    /// <summary>
    /// A settings file: its specification, whether it is partial, and its settings by name.
    /// </summary>
    public class SettingsFile
    {
        public SettingsFile(string specification, bool isPartial)
        {
            Specification = specification;
            IsPartial = isPartial;
            Settings = new Dictionary<string, BasicSetting>();
        }

        public string Specification { get; set; }

        public bool IsPartial { get; private set; }

        public Dictionary<string, BasicSetting> Settings { get; private set; }

        public static SettingsFile Load(string path)
        {
            XElement root = XDocument.Load(path).Root;
            SettingsFile settingsFile = new SettingsFile((string)root.Attribute("Specification"), (bool?)root.Attribute("IsPartial") ?? false);
            foreach (XElement setting in root.Elements("Setting"))
                settingsFile.Settings[(string)setting.Attribute("Name")] = new BasicSetting((string)setting.Attribute("Value"));
            return settingsFile;
        }

        public void Save(string path)
        {
            new XElement("Settings",
                new XAttribute("Specification", Specification),
                new XAttribute("IsPartial", IsPartial ? "true" : "false"),
                Settings.OrderBy(s => s.Key, StringComparer.Ordinal).Select(s => new XElement("Setting",
                    new XAttribute("Name", s.Key),
                    new XAttribute("Value", System.Convert.ToString(s.Value.Value, CultureInfo.InvariantCulture))))).Save(path);
        }
    }

    /// <summary>
    /// Reads the source settings file; the target starts empty.
    /// </summary>
    public class SettingsAccess : ISettingsAccess2
    {
        public SettingsAccess(SettingsFile sourceSettings)
        {
            SourceSettings = sourceSettings;
            TargetSettings = new SettingsFile(null, false);
        }

        public SettingsFile SourceSettings { get; private set; }

        public SettingsFile TargetSettings { get; private set; }

        public ICollection<string> SourceSettingNames { get { return SourceSettings.Settings.Keys; } }

        public BasicSetting SourceBasicSetting(string name)
        {
            return SourceSettings.Settings[name];
        }

        public BasicSetting TargetBasicSetting(string name)
        {
            return TargetSettings.Settings[name];
        }

        public void AddTargetBasicSetting(string name, IConvertible value)
        {
            TargetSettings.Settings[name] = new BasicSetting(value);
        }

        public void RemoveSettingFromTarget(string name)
        {
            TargetSettings.Settings.Remove(name);
        }
    }
}
