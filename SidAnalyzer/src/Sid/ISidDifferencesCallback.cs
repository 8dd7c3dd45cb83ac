/*
 * Declares the progress delegate and the callback through which a comparison of two SID documents
 * reports each parameter removed, added or changed, with changes tagged by
 * ParameterDifferenceType.
 */
namespace Obtanix.Sid
{
    using System.Collections.Generic;

    public delegate bool ProgressDelegate(uint totalEntries, int count);

    public enum ParameterDifferenceType
    {
        AccessType,
        DataType,
        Expression,
        RangeLimit,
        Security
    }

    public interface ISidDifferencesCallback
    {
        /// <summary>
        /// Removed parameters come from the other document, added ones from the reference document.
        /// </summary>
        void ParameterRemoved(IParameterDescriptor otherParameterDescriptor);

        void ParameterAdded(IParameterDescriptor referenceParameterDescriptor);

        void ParameterChanged(IParameterDescriptor referenceParameterDescriptor, IParameterDescriptor otherParameterDescriptor, IEnumerable<ParameterDifferenceType> differences);
                        
    }
}
