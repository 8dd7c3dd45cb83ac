// Stand-in for the host program: the interfaces that the host hands to a conversion plug-in.
using System;
using System.Collections.Generic;

namespace Obtanix.SettingsConversion
{
    /// <summary>
    /// A conversion plug-in: converts settings of the source specifications it accepts into its
    /// own Specification.
    /// </summary>
    public interface ISettingsConversionLibrary2
    {
        string Specification { get; }

        bool CanConvertFrom(string sidSpecification);

        void Convert(string sidSpecification, ISettingsAccess2 settingsAccess, IUserMessages userMessages);
    }

    /// <summary>
    /// The source settings to read and the target settings to write; an unknown name throws
    /// KeyNotFoundException.
    /// </summary>
    public interface ISettingsAccess2
    {
        ICollection<string> SourceSettingNames { get; }

        BasicSetting SourceBasicSetting(string name);

        BasicSetting TargetBasicSetting(string name);

        /// <summary>
        /// Adds the setting, or replaces its value where the target already holds it.
        /// </summary>
        void AddTargetBasicSetting(string name, IConvertible value);

        void RemoveSettingFromTarget(string name);
    }

    public class BasicSetting
    {
        public BasicSetting(IConvertible value)
        {
            Value = value;
        }

        public IConvertible Value { get; set; }
    }

    /// <summary>
    /// SpecialConversionManager casts this interface to ConversionMessages, so other
    /// implementations fail there.
    /// </summary>
    public interface IUserMessages
    {
        void AddError(string error);
        void AddWarning(string warning);
        void AddInformation(string information);        
        bool ContainsMessages { get; }
        int ErrorCount { get; }
        int WarningCount { get; }
        int InformationCount { get; }
        string ErrorsAsString { get; }
    }
}
