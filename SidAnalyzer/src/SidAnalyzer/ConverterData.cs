/*
 * Carries the target SID file name, the source SID specification and the settings group for one
 * conversion run, plus a partial-source flag that ConversionManager sets from the source settings.
 */
namespace Obtanix.SidAnalyzer
{
    public class ConverterData
    {
        private string _targetSidFileName;
        private string _sourceSidSpecification;
        private string _settingsGroup;

        /// <summary>
        /// Indicates whether the source settings file is partial
        /// </summary>
        public bool IsSourceSetingsFilePartial { get; set; }
        public ConverterData(string targetSidFileName, string sourceSidSpecification, string settingsGroup)
        {
            _targetSidFileName = targetSidFileName;
            _sourceSidSpecification = sourceSidSpecification;
            _settingsGroup = settingsGroup;
            // Starts false; the ConversionManager constructor overwrites it.
            IsSourceSetingsFilePartial = false;
        }

        public string TargetSidFileName { get { return _targetSidFileName; } }
        public string SourceSidSpecification { get { return _sourceSidSpecification; } }
        public string SettingsGroup { get { return _settingsGroup; } }
    }
}
