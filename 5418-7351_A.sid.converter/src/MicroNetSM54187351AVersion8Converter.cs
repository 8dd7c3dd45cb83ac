using System;
using Obtanix.SettingsConversion;
using Obtanix.SidAnalyzer;
using System.Linq;
using System.Reflection;
using System.IO;

namespace Obtanix
{
    /// <summary>
    /// Converts one source settings set to the target definition, choosing a settings group from
    /// which settings are present.
    /// </summary>
    public class MicroNetSM54187351AVersion8Converter : ISettingsConverter
    {
        private readonly string _sourceSidSpecification;
        private readonly ISettingsAccess2 _settingsAccess;
        private IUserMessages _userMessages;
        private string _settingsGroup = "No Groups";

        public MicroNetSM54187351AVersion8Converter(string sourceSidSpecification, ISettingsAccess2 settingsAccess)
        {
            _sourceSidSpecification = sourceSidSpecification;
            _settingsAccess = settingsAccess;
            // Registers the resolver once per process; a later instance replaces the handler
            // instead of adding another to the process-wide event.
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(FindAssembly);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(FindAssembly);
        }
        /// <summary>
        /// Answers a failed lookup of the library itself with its fixed file; returns null for any
        /// other name or when that file is absent, so resolution fails normally.
        /// </summary>
        public static Assembly FindAssembly(object sender, ResolveEventArgs args)
        {
            string assemblyName = new AssemblyName(args.Name).Name;
            string assemblyPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Obtanix\ToolKit\SettingsConversion\9927-1838E.dll";
            if (assemblyName != "9927-1838E" || File.Exists(assemblyPath) == false)
            {
                return null;
            }
            return Assembly.LoadFrom(assemblyPath);
        }

        public void Convert(IUserMessages userMessages)
        {
            _userMessages = userMessages;

            //Determine Settings Group
            if (_settingsAccess.SourceSettingNames.Contains("_LATControlParms._Par1DivLXTFast_Q23"))
            {
                _settingsGroup = "Software update settings";
            }
            else if (_settingsAccess.SourceSettingNames.Contains("_AnalogInputParams._Mode"))
            {
                _settingsGroup = "Customer DVP Settings";
            }
            else if (_settingsAccess.SourceSettingNames.Contains("_ValveTypeId._IdModuleVersion"))
            {
                _settingsGroup = "DVP Valve Settings";
            }

            // The target definition file name is fixed; the source specification and chosen group
            // select how parameters are mapped.
            ConverterData converterData7351Av8 = new ConverterData("5418-7351 rev A.sid", _sourceSidSpecification, _settingsGroup);
            ConversionManager conversionManager = new ConversionManager(converterData7351Av8, _settingsAccess, _userMessages);
            conversionManager.ConvertParameters();
        }
    }
}
