/*
 * Advertises which earlier specification strings can be converted into the one target
 * specification, and dispatches each conversion request. The constructor fills a table from source
 * specification to handler. CanConvertFrom and Convert look up that table by exact, case-sensitive
 * key. Every registered entry routes to a single handler, which builds one shared converter object
 * on first use.
 */
using System;
using System.Collections.Generic;
using Obtanix.SettingsConversion;

namespace Obtanix
{
    public class ConversionClassLibrary : ISettingsConversionLibrary2
    {
        private const string TargetSpecification = "MicroNetSM 5418-7351A Version-8";
        private MicroNetSM54187351AVersion8Converter _MicroNetSM54187351AVersion8Converter;
        /// <summary>
        /// Keys are exact source specification strings; a key missing from here makes
        /// CanConvertFrom return false and Convert throw.
        /// </summary>
        private Dictionary<string, Action<string, ISettingsAccess2, IUserMessages>> _conversionClasses = new Dictionary<string, Action<string, ISettingsAccess2, IUserMessages>>();

        public ConversionClassLibrary()
        {
            // Add throws on a repeated key, so each specification may be registered only once; all
            // ten entries share one handler.
            _conversionClasses.Add("MicroNetSM 5418-7351- Version-7", ExecuteMicroNetSM54187351AVersion8Converter);
            _conversionClasses.Add("MicroNetSM 5418-6349B Version-67", ExecuteMicroNetSM54187351AVersion8Converter);
            _conversionClasses.Add("MicroNetSM 5418-6349A Version-66", ExecuteMicroNetSM54187351AVersion8Converter);
            _conversionClasses.Add("MicroNetSM 5418-6349NEW Version-65", ExecuteMicroNetSM54187351AVersion8Converter);
            _conversionClasses.Add("MicroNetSM 5418-3827B Version-206", ExecuteMicroNetSM54187351AVersion8Converter);
            _conversionClasses.Add("MicroNetSM 5418-3827A Version-205", ExecuteMicroNetSM54187351AVersion8Converter);
            _conversionClasses.Add("ProTechMSM Dev for Voted Inputs version Version-65", ExecuteMicroNetSM54187351AVersion8Converter);
            _conversionClasses.Add("ProTechMSM Dev for Voted Inputs version Version-64", ExecuteMicroNetSM54187351AVersion8Converter);
            _conversionClasses.Add("MicroNetSM Version-204", ExecuteMicroNetSM54187351AVersion8Converter);
            _conversionClasses.Add("MicroNetSM Version-202", ExecuteMicroNetSM54187351AVersion8Converter);
        }

        public string Specification { get { return TargetSpecification; } }

        public bool CanConvertFrom(string sidSpecification)
        {
            return _conversionClasses.ContainsKey(sidSpecification);
        }

        public void Convert(string sidSpecification, ISettingsAccess2 settingsAccess, IUserMessages userMessages)
        {
            // Callers should check CanConvertFrom first; an unlisted specification ends in a bare
            // Exception with no message.
            if (!_conversionClasses.ContainsKey(sidSpecification))
                throw new Exception();

            _conversionClasses[sidSpecification].Invoke(sidSpecification, settingsAccess, userMessages);
        }

        private void ExecuteMicroNetSM54187351AVersion8Converter(string sidSpecification, ISettingsAccess2 settingsAccess, IUserMessages userMessages)
        {
            // The converter is built only on the first call; later calls reuse it, keeping the
            // specification and settings access passed then.
            if (_MicroNetSM54187351AVersion8Converter == null)
                _MicroNetSM54187351AVersion8Converter = new MicroNetSM54187351AVersion8Converter(sidSpecification, settingsAccess);

            _MicroNetSM54187351AVersion8Converter.Convert(userMessages);
        }
    }
}
