/*
 * Extends the comparison vocabulary with difference kinds for settings groups and range checks, a
 * document able to compare settings groups, and a callback that also classifies settings.
 * ISidDifference records one parameter's difference between two specifications along with
 * free-text notes.
 */
using System.Collections.Generic;
using Obtanix.Sid;

namespace Obtanix.SidAnalyzer
{
    /// <summary>
    /// Repeats ParameterDifferenceType's five members in the same order, so values 0 to 4 match,
    /// then adds SettingsGroup and RangeToCheck.
    /// </summary>
    public enum ParameterDifferenceTypeExtended
    {
        AccessType,
        DataType,
        Expression,
        RangeLimit,
        Security,
        SettingsGroup,
        RangeToCheck,
    }

    public interface ISidDocumentwSettingsGroups : ISidDocument
    {                
        void CompareSettingsGroups(SidDocument otherSidDocument, ISidDifferencesCallback differencesCallback);
    }

    public interface ISidDifferencesCallbackExtended : ISidDifferencesCallback
    {
        /// <summary>
        /// Overloads the inherited ParameterChanged, differing only in the enum type of the
        /// differences.
        /// </summary>
        void ParameterChanged(IParameterDescriptor referenceParameterDescriptor, IParameterDescriptor otherParameterDescriptor, IEnumerable<ParameterDifferenceTypeExtended> differences);

        void ClassifySettings(IParameterDescriptor referenceParameterDescriptor, IEnumerable<ParameterDifferenceTypeExtended> differences);

    }

    public interface ISidDifference
    {
        string OriginalSidSpecification { get; }
        string OtherSidSpecfication { get; }
        List<string> Notes { get; }
        string ParameterName { get; }
    }

    public enum ParameterExistenceState
    {
        OutsideCurrentSettingsGroup,
        InSource,
        NotInSource,
        BaseInSource,
        BaseNotInSource,
    }

    public enum ParameterRangeLimitType
    {
        Minimum,
        Maximum
    }
}
