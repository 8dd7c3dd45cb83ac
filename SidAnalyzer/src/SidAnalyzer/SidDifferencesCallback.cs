/*
 * Collects conversion checks for target settings as a SID document reports them, and hands them
 * out as a sorted list. ClassifySettings picks the check type from the descriptor. Derived
 * settings get a CalculatedParameterCheck paired with their base descriptor. Other settings get an
 * enumerated, bit-field, string or ranged check, or none. The other callback methods do nothing.
 * SidDifferencesUtils adds a rounding helper for floating-point limits, used when scaling factors
 * are computed, and a bit-test extension.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;
using Obtanix.SettingsConversion;
using Obtanix.SidParameterMapper;

namespace Obtanix.SidAnalyzer
{
    public class SidDifferencesCallback : ISidDifferencesCallbackExtended, ISidDifferencesCallback
    {
        #region Members and Properties

        private SidDocument _sourceSidDoc;
        private SidDocument _targetSidDoc;
        /// <summary>
        /// Holds the checks in the order ClassifySettings adds them, until the first read of
        /// Differences sorts it.
        /// </summary>
        private List<ISidDifference> _differences = new List<ISidDifference>();
        private List<ISidDifference> _removedParamDifferences = new List<ISidDifference>();
        private SettingsConversionMap _mapDocument;

        public SidDifferencesCallback(SidDocument sourceSidDoc, SidDocument targetSidDoc, SettingsConversionMap mapDocument)
        {
            _sourceSidDoc = sourceSidDoc;
            _targetSidDoc = targetSidDoc;
            _mapDocument = mapDocument;
        }

        /// <summary>
        /// Gets the difference descriptors.
        /// </summary>
        public List<ISidDifference> Differences
        {
            get
            {
                // Sorting happens only on the first read; checks added after that stay in arrival
                // order at the end of the list.
                SortCollection();
                return _differences;
            }
        }

        /// <summary>
        /// Indicates whether the collection is already sorted.
        /// </summary>
        private bool isSorted = false;

        /// <summary>
        /// Sorts the difference collection.
        /// </summary>
        private void SortCollection()
        {
            if (!isSorted)
            {
                // The comparison is case-insensitive by parameter name, so "flow" and "Flow"
                // compare equal; the removed-parameter list is sorted separately and appended, so
                // its entries come after all others.
                _differences.Sort(delegate(ISidDifference p1, ISidDifference p2) { return string.Compare(p1.ParameterName, p2.ParameterName, true); });
                _removedParamDifferences.Sort(delegate(ISidDifference p1, ISidDifference p2) { return string.Compare(p1.ParameterName, p2.ParameterName, true); });
                _differences.AddRange(_removedParamDifferences);
                isSorted = true;
            }
        }

        /// <summary>
        /// Indicates some new parameter has been added
        /// </summary>
        /// <param name="referenceParameterDescriptor">The added parameter.</param>
        public void ParameterAdded(IParameterDescriptor referenceParameterDescriptor)
        {
            /***********************************************************************
            * 
            * No code required here, applicable events will be handled by the other
            * callback methods
            * 
            ***********************************************************************/
        }

        /// <summary>
        /// Indicates that a given parameter has changed.
        /// </summary>
        /// <param name="sourceParameterDescriptor">The parameter in the source.</param>
        /// <param name="targetParameterDescriptor">The parameter in the target.</param>
        /// <param name="differences">The kinds of change.</param>
        public void ParameterChanged(IParameterDescriptor sourceParameterDescriptor, IParameterDescriptor targetParameterDescriptor, IEnumerable<ParameterDifferenceTypeExtended> differences)
        {
            /***********************************************************************
            * 
            * No code required here, applicable events will be handled by the other
            * callback methods
            * 
            ***********************************************************************/
        }

        public void ParameterChanged(IParameterDescriptor sourceParameterDescriptor, IParameterDescriptor targetParameterDescriptor, IEnumerable<ParameterDifferenceType> differences)
        {
            /***********************************************************************
            * 
            * No code required here, applicable events will be handled by the other
            * callback methods
            * 
            ***********************************************************************/
        }

        /// <summary>
        /// Indicates that a given parameter has been removed.
        /// </summary>
        /// <param name="otherParameterDescriptor">The removed parameter.</param>
        public void ParameterRemoved(IParameterDescriptor otherParameterDescriptor)
        {
            /***********************************************************************
            * 
            * No code required here, applicable events will be handled by the other
            * callback methods
            * 
            ***********************************************************************/
        }

        /// <summary>
        /// Creates the matching conversion check for a setting of the target.
        /// </summary>
        public void ClassifySettings(IParameterDescriptor referenceParameterDescriptor, IEnumerable<ParameterDifferenceTypeExtended> differences)
        {
            // Either cast yields null when the descriptor is not of that type.
            Obtanix.Sid.Descriptors.ParameterDescriptor descriptor = referenceParameterDescriptor as Obtanix.Sid.Descriptors.ParameterDescriptor;
            Obtanix.Sid.Descriptors.StructureFieldParameterDescriptor fieldDescriptor = referenceParameterDescriptor as Obtanix.Sid.Descriptors.StructureFieldParameterDescriptor;

            // Returns early for a descriptor of either type that is not a setting; a descriptor of
            // neither type passes this test.
            if ((descriptor != null && !descriptor.IsSetting) || (fieldDescriptor != null && !fieldDescriptor.IsSetting))
                return;

            List<ConversionElement> conversions = MapTargetParameter(_mapDocument.SidTarget.ActiveConversions, descriptor);
            // Group names come from the target document, with "No Groups" when the setting belongs
            // to none.
            List<string> groups = SettingsGroupOfParameter(_targetSidDoc.GroupDescriptors, descriptor);

            // Derivation is tested before any data type, so every derived setting either gets a
            // CalculatedParameterCheck or, when its data type implements
            // IBitFieldDataTypeDescriptor, no check at all.
            if (descriptor.IsDerived)
            {
                if (!(descriptor.DataTypeDescriptor is IBitFieldDataTypeDescriptor))
                {
                    // Falls back to the derived descriptor itself when no non-derived parameter
                    // matches its expression.
                    Obtanix.Sid.Descriptors.ParameterDescriptor baseDescriptor = BaseParameterDescriptor(_targetSidDoc.ParameterDescriptors.Values, descriptor);
                    _differences.Add(new CalculatedParameterCheck(_targetSidDoc.Specification, referenceParameterDescriptor, baseDescriptor, groups));
                }
            }
            else if (descriptor.DataTypeDescriptor is EnumeratedIntegerDescriptor)
                _differences.Add(new EnumeratedParameterCheck(_targetSidDoc.Specification, referenceParameterDescriptor, groups));
            else if (descriptor.DataTypeDescriptor is BitFieldsDescriptor)
                _differences.Add(new BitFieldParameterCheck(_targetSidDoc.Specification, referenceParameterDescriptor, groups));
            else if (descriptor.DataTypeDescriptor is StringDescriptor)
                _differences.Add(new StringParameterCheck(_targetSidDoc.Specification, referenceParameterDescriptor, groups));
            else if (descriptor.Minimum != null || descriptor.Maximum != null)
                _differences.Add(new NotCalculatedParameterCheck(_targetSidDoc.Specification, referenceParameterDescriptor, groups));
        }

        /// <summary>
        /// Scans every descriptor and returns the first non-derived one whose escaped name equals
        /// the parameter named by the expression; with a null descriptor, a missing expression or
        /// no match, the given descriptor is returned.
        /// </summary>
        private Obtanix.Sid.Descriptors.ParameterDescriptor BaseParameterDescriptor(ICollection parameterDescriptors, Obtanix.Sid.Descriptors.ParameterDescriptor descriptor)
        {
            if (descriptor != null)
            {
                foreach (Obtanix.Sid.Descriptors.ParameterDescriptor parDesc in parameterDescriptors)
                {
                    if (parDesc.IsDerived == false)
                    {
                        if (descriptor.ExpressionDescriptor != null && descriptor.ExpressionDescriptor.ParameterName != null && descriptor.ExpressionDescriptor.ParameterName.EscapedName == parDesc.Name.EscapedName)
                            return parDesc;
                    }
                }
            }
            return descriptor;
        }

        /// <summary>
        /// Returns each distinct group that lists the parameter by escaped name, in the order the
        /// dictionary yields them, such as ["Pump", "Valve"]; the "No Groups" placeholder is
        /// dropped when the first group is found, so it is returned only when none matches.
        /// </summary>
        private List<string> SettingsGroupOfParameter(IDictionary groupDescriptors, Obtanix.Sid.Descriptors.ParameterDescriptor descriptor)
        {
            List<string> groups = new List<string>();
            groups.Add("No Groups");
            foreach (GroupDescriptor group in groupDescriptors.Values)
            {
                foreach (ParameterName paramName in group.ParameterNames)
                {
                    if (descriptor.Name.EscapedName == paramName.EscapedName)
                    {
                        if (!groups.Contains(group.Name))
                        {
                            groups.Add(group.Name);
                            groups.Remove("No Groups");
                        }
                    }
                }
            }
            return groups;
        }
        /// <summary>
        /// Dictionary keys are unique, so the result holds at most one element: the first
        /// conversion listed under the parameter's escaped name.
        /// </summary>
        private List<ConversionElement> MapTargetParameter(IDictionary<string, List<ConversionElement>> settingsConversions, Obtanix.Sid.Descriptors.ParameterDescriptor descriptor)
        {
            List<ConversionElement> conversionsToMap = new List<ConversionElement>();
            foreach (KeyValuePair<string, List<ConversionElement>> convBySid in settingsConversions)
            {
                if (convBySid.Key == descriptor.Name.EscapedName)
                        conversionsToMap.Add(convBySid.Value[0]);
            }
            return conversionsToMap;
        }

        #endregion

        

    }

    internal static class SidDifferencesUtils
    {
        /// <summary>
        /// Applies only when the data type's ToString text is "single" or "double" in any case; a
        /// minimum is rounded up and a maximum rounded down, keeping digits down to 10^(exp −
        /// precision). With the default precision of 6, a maximum of 123.456789 has exp 2 and
        /// becomes 123.4567, while as a minimum it becomes 123.4568.
        /// </summary>
        public static Obtanix.Sid.Descriptors.RangeLimitDescriptor ValidateRangeLimit(Obtanix.Sid.Descriptors.RangeLimitDescriptor limitDescriptor, ParameterRangeLimitType limitType, Obtanix.Sid.Descriptors.IDataTypeDescriptor dataType, int precision = 6)
        {
            if (dataType.ToString().ToLower() == "single" || dataType.ToString().ToLower() == "double")
            {
                double val;
                // If parsing fails, val stays 0, which rounds to 0.
                Double.TryParse(limitDescriptor.ConstantValue.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out val);
                // exp is the power of ten of the leading digit; magnitudes at or below
                // 10^−precision are fixed at −precision, so Log10 is never taken of 0.
                double exp = Math.Abs(val) <= Math.Pow(10, -1 * precision) ? -1 * precision : Math.Floor(Math.Log10(Math.Abs(val)));

                if (limitType == ParameterRangeLimitType.Minimum)
                {
                    // Both branches scale by the same factor: the first divides by 10^(precision −
                    // exp) when that power is positive, and the second multiplies by 10^(exp −
                    // precision).
                    if (precision >  exp)
                        val = Math.Ceiling(val / Math.Pow(10, exp - precision)) / Math.Pow(10, precision - exp);
                    else
                        val = Math.Ceiling(val / Math.Pow(10, exp - precision)) * Math.Pow(10, exp - precision);
                }
                    
                // Floor moves negative values away from zero, so a maximum of −2.1234567 becomes
                // −2.123457.
                if (limitType == ParameterRangeLimitType.Maximum) //rounds to a values which won't give any problem
                {
                    if (precision > exp)
                        val = Math.Floor(val / Math.Pow(10, exp - precision)) / Math.Pow(10, precision - exp);
                    else
                        val = Math.Floor(val / Math.Pow(10, exp - precision)) * Math.Pow(10, exp - precision);
                }
                
                // Keeps the Inclusive flag and writes the value with the invariant culture; other
                // data types get back the same instance.
                return new Obtanix.Sid.Descriptors.RangeLimitDescriptor(limitDescriptor.Inclusive, new TextValue(val.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            }
            return limitDescriptor;
        }

        public static bool IsBitSet<T>(this T t, int pos)
            where T : struct, IConvertible
        {
            // The shift is done in 64 bits, so positions of 32 or more test the high bits of the long.
            var value = t.ToInt64(System.Globalization.CultureInfo.CurrentCulture);
            // C# masks a long shift count to its low six bits, so position 64 tests bit 0 and
            // position −1 tests bit 63.
            return (value & (1L << pos)) != 0;
        }
    }
}
