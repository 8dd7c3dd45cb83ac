/*
 * Converts stored settings from older MicroNetSM source specifications to the 5418-3827B
 * Version-206 target. ConversionClassLibrary maps each accepted source specification string to a
 * handler; Convert looks that handler up and runs it. The handler builds one
 * MicroNetSM54183827BVersion206Converter on first use and passes it the user messages. That
 * converter picks a settings group label from which setting names the source holds, then hands the
 * work to a ConversionManager. Its constructor also registers a resolver that loads one named
 * library from the common application data folder.
 */
namespace Obtanix
{
	public class ConversionClassLibrary : Obtanix.SettingsConversion.ISettingsConversionLibrary2
	{
		private const string TargetSpecification = "MicroNetSM 5418-3827B Version-206";
		private MicroNetSM54183827BVersion206Converter _MicroNetSM54183827BVersion206Converter;
		/// <summary>
		/// Keys are source specifications. All three keys point to the same handler, so supported
		/// sources differ only in the specification string passed on. Dictionary.Add throws on a
		/// duplicate key, so repeating a key in the constructor fails construction.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, System.Action<string, Obtanix.SettingsConversion.ISettingsAccess2, Obtanix.SettingsConversion.IUserMessages>> _conversionClasses = new System.Collections.Generic.Dictionary<string, System.Action<string, Obtanix.SettingsConversion.ISettingsAccess2, Obtanix.SettingsConversion.IUserMessages>>();

		public ConversionClassLibrary()
		{
			_conversionClasses.Add("MicroNetSM 5418-3827A Version-205", new System.Action<string, Obtanix.SettingsConversion.ISettingsAccess2, Obtanix.SettingsConversion.IUserMessages>(ExecuteMicroNetSM54183827BVersion206Converter));
			_conversionClasses.Add("MicroNetSM Version-204", new System.Action<string, Obtanix.SettingsConversion.ISettingsAccess2, Obtanix.SettingsConversion.IUserMessages>(ExecuteMicroNetSM54183827BVersion206Converter));
			_conversionClasses.Add("MicroNetSM Version-202", new System.Action<string, Obtanix.SettingsConversion.ISettingsAccess2, Obtanix.SettingsConversion.IUserMessages>(ExecuteMicroNetSM54183827BVersion206Converter));
		}

		public string Specification => TargetSpecification;

		public bool CanConvertFrom(string sidSpecification)
		{
			// Exact, case-sensitive match under the dictionary's default string comparer.
			return _conversionClasses.ContainsKey(sidSpecification);
		}

		public void Convert(string sidSpecification, Obtanix.SettingsConversion.ISettingsAccess2 settingsAccess, Obtanix.SettingsConversion.IUserMessages userMessages)
		{
			// An unknown specification raises a plain exception with no message, so callers should
			// check CanConvertFrom first.
			if (!_conversionClasses.ContainsKey(sidSpecification))
				throw new System.Exception();

			_conversionClasses[sidSpecification](sidSpecification, settingsAccess, userMessages);
		}

		private void ExecuteMicroNetSM54183827BVersion206Converter(string sidSpecification, Obtanix.SettingsConversion.ISettingsAccess2 settingsAccess, Obtanix.SettingsConversion.IUserMessages userMessages)
		{
			// The converter is created only on the first call, with that call's specification and
			// settings access. Later calls reuse it, so their sidSpecification and settingsAccess
			// are not passed to it.
			if (_MicroNetSM54183827BVersion206Converter == null)
			{
				_MicroNetSM54183827BVersion206Converter = new MicroNetSM54183827BVersion206Converter(sidSpecification, settingsAccess);
			}

			_MicroNetSM54183827BVersion206Converter.Convert(userMessages);
		}
	}

	public class MicroNetSM54183827BVersion206Converter : ISettingsConverter
	{
		private readonly string _sourceSidSpecification;
		private readonly Obtanix.SettingsConversion.ISettingsAccess2 _settingsAccess;
		private Obtanix.SettingsConversion.IUserMessages _userMessages;
		private string _settingsGroup = "No Groups";

		public MicroNetSM54183827BVersion206Converter(string sourceSidSpecification, Obtanix.SettingsConversion.ISettingsAccess2 settingsAccess)
		{
			_sourceSidSpecification = sourceSidSpecification;
			_settingsAccess = settingsAccess;

			// gracefully load assemblies, even if in a different folder; registered once per process
			System.AppDomain.CurrentDomain.AssemblyResolve -= (FindAssembly);
			System.AppDomain.CurrentDomain.AssemblyResolve += (FindAssembly);
		}

		public static System.Reflection.Assembly FindAssembly(object sender, System.ResolveEventArgs args)
		{
			// Only a request for the library itself is answered with its file.
			string newAssemblyName = new System.Reflection.AssemblyName(args.Name).Name;
			// Returning null for any other name, or when the file is absent, lets the runtime fall
			// back to its normal load failure.
			string assemblyPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + @"\Obtanix\ToolKit\SettingsConversion\9927-1838E.dll";

			if (newAssemblyName != "9927-1838E" || !System.IO.File.Exists(assemblyPath))
				return null;

			return System.Reflection.Assembly.LoadFrom(assemblyPath);
		}


		public void Convert(Obtanix.SettingsConversion.IUserMessages userMessages)
		{
			_userMessages = userMessages;
			// Checks run in order and the first match wins. For example, a source holding both
			// _AnalogInputParams._Mode and _ValveTypeId._IdModuleVersion gets "Customer DVP
			// Settings".
			if (_settingsAccess.SourceSettingNames.Contains("_LATControlParms._Par1DivLXTFast_Q23"))
				_settingsGroup = "Software update settings";
			else if (_settingsAccess.SourceSettingNames.Contains("_AnalogInputParams._Mode"))
				_settingsGroup = "Customer DVP Settings";
			else if (_settingsAccess.SourceSettingNames.Contains("_ValveTypeId._IdModuleVersion"))
				_settingsGroup = "DVP Valve Settings";

			// _settingsGroup is a field, so on a reused converter it keeps the previous label when
			// no marker name matches. It reads "No Groups" only before any match.
			Obtanix.SidAnalyzer.ConverterData converterData = new Obtanix.SidAnalyzer.ConverterData("5418-3827 B.sid", _sourceSidSpecification, _settingsGroup);

			Obtanix.SidAnalyzer.ConversionManager conversionManager = new Obtanix.SidAnalyzer.ConversionManager(converterData, _settingsAccess, _userMessages);
			conversionManager.ConvertParameters();
		}
	}
	
	public interface ISettingsConverter
	{
	    void Convert(Obtanix.SettingsConversion.IUserMessages userMessages);
	}
}
