/*
 * Converts a numeric parameter. The value comes from the source, the first map row or the default,
 * is clamped to the descriptor's minimum and maximum, and is written to the target as a double.
 * BitFieldParameterCheck also uses this class for the whole value of a bit-field parameter.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

using Obtanix.Sid;
using Obtanix.Sid.Descriptors;
using Obtanix.SettingsConversion;
using Obtanix.SidParameterMapper;

namespace Obtanix.SidAnalyzer
{
  class NotCalculatedParameterCheck : ParameterConversion
  {
    public NotCalculatedParameterCheck(string targetSidSpec, IParameterDescriptor parameterDescriptor,
      List<string> targetParamSettingsGroups) : base("", targetSidSpec, parameterDescriptor, targetParamSettingsGroups)
    { }

    public override void Convert(ISettingsAccess2 settingsAccess, IUserMessages userMessages, ConverterData converterData,
      List<ConversionElement> mapData)
    {
      base.Convert(settingsAccess, userMessages, converterData, mapData);

      // This 0 is kept only when no map row, source value or initial value applies.
      IConvertible valueToBeSet = 0;
      String parameterName = this.ParameterDescriptor.Name.EscapedName;

      ConversionElement parameterMapData = null;
      // Only the first map row is consulted.
      if(IsInMapFile())
        parameterMapData = this.MapData[0];

      ParameterExistenceState paramExistenceState = CheckParameterExistenceState();
      // A mapped source value is only read through the map, which falls back to the default when its
      // value is not accessible; without a map row the raw source value is used.
      if(paramExistenceState == ParameterExistenceState.InSource)
      {
        if(parameterMapData == null)
          valueToBeSet = this.SettingsAccess.SourceBasicSetting(parameterName).Value;
      }
      switch(paramExistenceState)
      {
        case ParameterExistenceState.InSource:
          if(IsMappedValueAccessible(parameterMapData))
            ValueFromMap(ref valueToBeSet, parameterMapData);
          else if(parameterMapData != null)
            SetDefaultValue(ref valueToBeSet, parameterMapData);

          // On this path clamping happens silently, and only the NotInSource path warns.
          IsValueRangeChecked(ref valueToBeSet, this.ParameterDescriptor);

          // The value is stored as a double whatever the data type, so a text value must parse as
          // a number under invariant culture.
          this.SettingsAccess.AddTargetBasicSetting(parameterName, valueToBeSet.ToDouble(CultureInfo.InvariantCulture));
          break;

        case ParameterExistenceState.NotInSource:
          if(IsMappedValueAccessible(parameterMapData))
            ValueFromMap(ref valueToBeSet, parameterMapData);
          else
            SetDefaultValue(ref valueToBeSet, parameterMapData);

          // The value from before clamping is kept for the warning text.
          IConvertible checkValue = valueToBeSet;
          if(IsValueRangeChecked(ref valueToBeSet, this.ParameterDescriptor))
            userMessages.AddWarning(parameterName + ": Source value modified based on the Target range value " +
                  "from: " + checkValue.ToString() + " to: " + valueToBeSet.ToString());

          this.SettingsAccess.AddTargetBasicSetting(parameterName, valueToBeSet.ToDouble(CultureInfo.InvariantCulture));
          break;

        case ParameterExistenceState.OutsideCurrentSettingsGroup:
          // The parameter is removed from the target when it falls outside the current settings
          // group.
          this.SettingsAccess.RemoveSettingFromTarget(parameterName);
          break;
      }
    }
  }
}
