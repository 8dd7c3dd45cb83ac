/*
 * Converts a string parameter. It copies the source value unchanged when there is no map row;
 * otherwise it takes the value from the first map row or the default, with no range check. The
 * parameter is removed from the target when it falls outside the current settings group.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Obtanix.SettingsConversion;
using Obtanix.Sid.Descriptors;
using Obtanix.SidParameterMapper;
using Obtanix.Sid;

namespace Obtanix.SidAnalyzer
{
  public class StringParameterCheck : ParameterConversion
  {
    public StringParameterCheck(String targetSidSpec, IParameterDescriptor parameterDescriptor,
      List<string> targetParamSettingsGroups) : base("", targetSidSpec, parameterDescriptor, targetParamSettingsGroups)
    { }

    public override void Convert(ISettingsAccess2 settingsAccess, IUserMessages userMessages,
      ConverterData converterData, List<ConversionElement> mapData)
    {
      base.Convert(settingsAccess, userMessages, converterData, mapData);

      // This empty string is kept when neither a map row nor an initial value supplies a value.
      IConvertible valueToBeSet = "";
      string parameterName = this.ParameterDescriptor.Name.EscapedName;

      ConversionElement parameterMapData = null;
      if(IsInMapFile())
        parameterMapData = this.MapData[0];

      switch(CheckParameterExistenceState())
      {
        case ParameterExistenceState.InSource:
          if(parameterMapData == null)
          {
            // Without a map row, the source value is copied unchanged.
            valueToBeSet = this.SettingsAccess.SourceBasicSetting(parameterName).Value;
            this.SettingsAccess.AddTargetBasicSetting(parameterName, valueToBeSet);
          }
          else
          {
            if(IsMappedValueAccessible(parameterMapData))
              ValueFromMap(ref valueToBeSet, parameterMapData);
            else
              SetDefaultValue(ref valueToBeSet, parameterMapData);

            this.SettingsAccess.AddTargetBasicSetting(parameterName, valueToBeSet);
          }
          break;

        case ParameterExistenceState.NotInSource:
          // With no map row, IsMappedValueAccessible returns false, so the default applies.
          if(IsMappedValueAccessible(parameterMapData))
            ValueFromMap(ref valueToBeSet, parameterMapData);
          else
            SetDefaultValue(ref valueToBeSet, parameterMapData);

          this.SettingsAccess.AddTargetBasicSetting(parameterName, valueToBeSet);
          break;

        case ParameterExistenceState.OutsideCurrentSettingsGroup:
          // Parameters outside the current settings group are dropped from the target.
          this.SettingsAccess.RemoveSettingFromTarget(parameterName);
          break;
      }
    }
  }
}
