/*
 * Converts a derived (calculated) setting by first converting the base setting it is computed
 * from, then writing the derived value into the target as a straight line through that base value.
 * The expression is sampled at 0 and at 1 to give an offset and a multiplier. Each is passed
 * through SidDifferencesUtils.ValidateRangeLimit as a maximum. The stored value is multiplier
 * times the converted base value plus offset. The base conversion has to finish first, because the
 * derived value is computed from the base value read back from the target settings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;
using Obtanix.SettingsConversion;
using Obtanix.SidParameterMapper;

namespace Obtanix.SidAnalyzer
{
    /// <summary>
    /// Created by SidDifferencesCallback.ClassifySettings for derived settings whose data type does
    /// not implement IBitFieldDataTypeDescriptor.
    /// </summary>
    internal class CalculatedParameterCheck : ParameterConversion
    {
        #region Members and Properties
        private ParameterDescriptor BaseParameterDescriptor { get; set; }
        #endregion


        #region Construstctors

        public CalculatedParameterCheck(string targetSidSpec, IParameterDescriptor parameterDescriptor, IParameterDescriptor baseParameterDescriptor, List<string> targetParamSettingsGroups)
            : base("", targetSidSpec, parameterDescriptor, targetParamSettingsGroups)
        {
            // The cast needs the concrete ParameterDescriptor type; any other IParameterDescriptor
            // implementation makes it throw InvalidCastException.
            BaseParameterDescriptor = (ParameterDescriptor)baseParameterDescriptor;
        }
        #endregion

        #region Methods

        /// <summary>
        /// The offset is f(0) and the multiplier is f(1) − f(0), so an expression 2x + 3 gives
        /// offset 3 and multiplier 2.
        /// </summary>
        private void CalculateScalingFactors(IParameterDescriptor parameterDescriptor, ref Obtanix.Sid.Descriptors.RangeLimitDescriptor scalingMultiplier, ref Obtanix.Sid.Descriptors.RangeLimitDescriptor scalingOffset)
        {
            #region CalculateScalingOffset

            double y0 = ParameterDescriptor.ExpressionDescriptor.Evaluate(new TextValue(0));

            scalingOffset = new Obtanix.Sid.Descriptors.RangeLimitDescriptor(ParameterDescriptor.Maximum.Inclusive, new TextValue(y0.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            // For single or double data types this rounds down, keeping digits to six places below
            // the leading digit, so 0.1234567891 becomes 0.1234567; other types pass through
            // unchanged.
            scalingOffset = SidDifferencesUtils.ValidateRangeLimit(scalingOffset, ParameterRangeLimitType.Maximum, ParameterDescriptor.DataTypeDescriptor);  //rounds to a precise limit


            #endregion

            #region CalculateScalingMultiplier

            double y1 = ParameterDescriptor.ExpressionDescriptor.Evaluate(new TextValue(1));

            double m = y1 - y0;
            scalingMultiplier = new Obtanix.Sid.Descriptors.RangeLimitDescriptor(ParameterDescriptor.Maximum.Inclusive, new TextValue(m.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            scalingMultiplier = SidDifferencesUtils.ValidateRangeLimit(scalingMultiplier, ParameterRangeLimitType.Maximum, ParameterDescriptor.DataTypeDescriptor);  //rounds to a precise limit


            #endregion
        }

        #region Convert Sub

        public override void Convert(ISettingsAccess2 settingsAccess, IUserMessages userMessages, ConverterData converterData, List<ConversionElement> mapData)
        {
            base.Convert(settingsAccess, userMessages, converterData, mapData);
            string targetName = ParameterDescriptor.Name.EscapedName;
            string sourceName = BaseParameterDescriptor.Name.EscapedName;

            IConvertible targetCalculatedValue;

            NotCalculatedParameterCheck ncp;  //for non calculated parameter, base class function is used
            RangeLimitDescriptor scalingMultiplier, scalingOffset;

            ParameterExistenceState paramExistenceState = CheckParameterExistenceState();
            // A derived setting that is absent from the source, or outside the settings group, is
            // removed, and its base is not converted here.
            if (paramExistenceState == ParameterExistenceState.InSource)
            { }
            else
            {
                SettingsAccess.RemoveSettingFromTarget(targetName);
                return;
            }

            // The base must be converted before its value is read from the target settings below.
            ncp = new NotCalculatedParameterCheck(OtherSidSpecfication, BaseParameterDescriptor, new List<string> { converterData.SettingsGroup });
            ncp.Convert(settingsAccess, userMessages, converterData, mapData); //to convert the parent base parameter

            // These are only placeholders, because ref arguments must be assigned before the call;
            // CalculateScalingFactors replaces both.
            scalingMultiplier = new Obtanix.Sid.Descriptors.RangeLimitDescriptor(true, new TextValue("1"));
            scalingOffset = new Obtanix.Sid.Descriptors.RangeLimitDescriptor(true, new TextValue("0"));
            CalculateScalingFactors(ParameterDescriptor, ref scalingMultiplier, ref scalingOffset);

            // With multiplier 2, offset 3 and a converted base value of 10, this yields 23; the
            // base value text is parsed with the invariant culture.
            targetCalculatedValue = scalingMultiplier.ConstantValue.AsDouble() * SettingsAccess.TargetBasicSetting(sourceName).Value.ToDouble(System.Globalization.CultureInfo.InvariantCulture) + scalingOffset.ConstantValue.AsDouble();
            // Passed by ref, so the range check can replace the value before it is stored.
            IsValueRangeChecked(ref targetCalculatedValue, ParameterDescriptor);
            SettingsAccess.AddTargetBasicSetting(targetName, targetCalculatedValue.ToDouble(System.Globalization.CultureInfo.InvariantCulture));


        }
        #endregion
        #endregion
    }
}
