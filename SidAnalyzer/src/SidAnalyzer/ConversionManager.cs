/*
 * Runs one whole settings conversion toward a target SID. The constructor records the converter
 * data and uses reflection on the settings access object to find out whether the source settings
 * file is partial. ConvertParameters loads the target SID and its conversion map from embedded
 * resources and collects conversion checks for the target settings. It then runs each check with
 * the map entries for its name, applies the special conversions, and finally copies the collected
 * messages to the caller's message sink.
 */
using System;
using System.Linq;
using System.Text;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;
using Obtanix.SettingsConversion;
using Obtanix.SidParameterMapper;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Obtanix.SidAnalyzer
{
    public class ConversionManager
    {
        #region Members
        private string _targetMapFileName;
        protected ConverterData SettingsFileData { get; set; }
        #endregion

        #region Properties

        protected ISettingsAccess2 SettingsAccess { get; set; }

        protected IUserMessages UserMessages { get; set; }

        protected IUserMessages ConversionMessages { get; set; }

        #endregion

        public ConversionManager(ConverterData converterData, ISettingsAccess2 settingsAccess, IUserMessages userMessages)
        {
            SettingsFileData = converterData;
            // String.Replace swaps every occurrence, so "Pump.sid" gives "Pump.wmap".
            _targetMapFileName = SettingsFileData.TargetSidFileName.Replace(".sid", ".wmap");
            SettingsAccess = settingsAccess;
            UserMessages = userMessages;

            // This must follow the SettingsAccess assignment, since IsSettingsFilePartial reads
            // that property by reflection.
            SettingsFileData.IsSourceSetingsFilePartial = IsSettingsFilePartial();
        }

        protected bool IsSettingsFilePartial()
        {
            object settingsAccess = GetInstanceProp(this.GetType(), this, "SettingsAccess");
            object sourceSettings = GetInstanceProp(settingsAccess.GetType(), settingsAccess, "SourceSettings"); //SettingsAccess.SourceSettings

            return (bool)GetInstanceProp(sourceSettings.GetType(), sourceSettings, "IsPartial");
        }

        private static object GetInstanceProp(Type type, object instance, string propertyName)
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            PropertyInfo[] properties = type.GetProperties(flags);
            // Matching is by substring, so the first property whose name contains the text is
            // taken; if none does, property is null and GetValue throws NullReferenceException.
            PropertyInfo property = properties.FirstOrDefault(field => field.Name.Contains(propertyName));

            return property.GetValue(instance);
        }

        public void ConvertParameters()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            using Stream sidStream = assembly.GetManifestResourceStream("SidAnalyzer.SidFiles." + SettingsFileData.TargetSidFileName);
            SidDocumentwSettingsGroup targetSidDoc = new SidDocumentwSettingsGroup(sidStream);

            Stream mapStream = assembly.GetManifestResourceStream("SidAnalyzer.MapFiles." + _targetMapFileName);
            SettingsConversionMap settingsConversions = SettingsConversionMap.Load(mapStream);
            // SelectActiveConversions starts the selected set list afresh and selects the sets
            // again itself, so what this call adds is replaced.
            settingsConversions.SidTarget.SelectSourceSidSets(SettingsFileData.SourceSidSpecification);
            settingsConversions.SidTarget.SelectActiveConversions(SettingsFileData.SourceSidSpecification); //filter only present parameters

            SidDifferencesCallback differences = new SidDifferencesCallback(targetSidDoc, targetSidDoc, settingsConversions);
            targetSidDoc.SelectSettings(differences);

            
            ConversionMessages = new ConversionMessages();

            // The first read of Differences sorts the checks by parameter name.
            foreach (ParameterConversion settingDif in differences.Differences)
            {
                List<ConversionElement> settingConversion = null;
                string paramConvName = settingDif.ParameterName;
                // Names are cut at the first "Calc", so "FlowCalc" is looked up as "Flow"; a name
                // with no active conversion passes null to Convert.
                if(paramConvName.Contains("Calc"))
                    paramConvName = paramConvName.Substring(0, paramConvName.IndexOf("Calc"));
                if (settingsConversions.SidTarget.ActiveConversions.ContainsKey(paramConvName))
                {
                    settingConversion = settingsConversions.SidTarget.ActiveConversions[paramConvName];
                }

                settingDif.Convert(SettingsAccess, ConversionMessages, SettingsFileData, settingConversion);
            }

            // Runs after every check has converted, using the same sorted difference list and
            // message collection.
            SpecialConversionManager scm = new SpecialConversionManager(SettingsFileData, differences.Differences, settingsConversions, SettingsAccess, ConversionMessages);
            scm.Process();

            ((ConversionMessages)ConversionMessages).Copy(UserMessages);
        }


    }
}
