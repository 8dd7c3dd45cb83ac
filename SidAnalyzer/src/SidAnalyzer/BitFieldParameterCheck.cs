/*
 * Converts one bit-field parameter into target settings in two stages. First the whole parameter
 * goes through NotCalculatedParameterCheck as a numeric value, using the map row whose target
 * sub-name is empty. Then each field returned by GetFields becomes its own boolean target setting
 * named "<escaped name>-<field>". Convert must run first because it stores the settings access,
 * converter data and map rows that every helper reads. Each field's value comes from its raw
 * source setting, its own map row or its default bit. A field is removed from the target when it
 * falls outside the current settings group.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Obtanix.SettingsConversion;
using Obtanix.Sid.Descriptors;
using Obtanix.SidParameterMapper;
using Obtanix.Sid;

namespace Obtanix.SidAnalyzer
{
  class BitFieldParameterCheck : ParameterConversion
  {
    public BitFieldParameterCheck(string targetSidSpec, IParameterDescriptor parameterDescriptor,
      List<string> targetParamSettingsGroups) : base("", targetSidSpec, parameterDescriptor, targetParamSettingsGroups)
    { }

    private ParameterExistenceState CheckParameterExistenceState(string bitFieldName)
    {
      if(!IsInCurrentSettingsGroup())
        return ParameterExistenceState.OutsideCurrentSettingsGroup;
      else if(ExistInSource(this.ParameterDescriptor.Name.EscapedName + "-" + bitFieldName))
        return ParameterExistenceState.InSource;

      return ParameterExistenceState.NotInSource;
    }

    /// <summary>
    /// Unless the map row overrides it, the field's default is its bit in the parameter's initial
    /// value, taking the bit index from the field's position in GetFields.
    /// </summary>
    private void SetDefaultValue(ref IConvertible valueToBeSet, string bitFieldName,
        ConversionElement parameterMapData)
    {
      if(parameterMapData != null && parameterMapData.Default.FromSid == "No")
        valueToBeSet = parameterMapData.Default.OverrideValue;
      else
      {
        // With no initial value, valueToBeSet keeps what the caller passed in, which is 0 from
        // ConvertBit and so gives false.
        if(this.ParameterDescriptor.InitialValue != null)
        {
          int initialValue = this.ParameterDescriptor.InitialValue.AsInt();

          // Expects the parameter's data type to be a bit-fields descriptor.
          BitFieldDescriptor[] bitfields = (this.ParameterDescriptor.DataTypeDescriptor
              as BitFieldsDescriptor).GetFields();
          int bitPosition = -1;
          foreach(BitFieldDescriptor bitField in bitfields)
          {
            if(bitField.Name == bitFieldName)
            {
              // The field's index in GetFields order is the bit index handed to IsBitSet. For
              // example, with fields A, B, C and initial value 5, field C is checked with
              // IsBitSet(5, 2). When no name matches, bitPosition stays -1 and is passed on as is.
              bitPosition = Array.IndexOf(bitfields, bitField);
              break;
            }
          }
          valueToBeSet = SidDifferencesUtils.IsBitSet<int>(initialValue, bitPosition);
        }
      }
    }

    public override void Convert(ISettingsAccess2 settingsAccess, IUserMessages userMessages, ConverterData converterData,
      List<ConversionElement> mapData)
    {
      // The base call must come first because it stores settingsAccess, converterData and mapData
      // for the helpers below.
      base.Convert(settingsAccess, userMessages, converterData, mapData);
      // The empty sub-name selects the whole-parameter row. When none exists the list holds one
      // null entry, so the check below finds no map row and falls back to the source value or the
      // default.
      List<ConversionElement> mapDataNotCalculated = new List<ConversionElement> {GetBitFieldMapData("")};

      // The whole parameter is written under its own escaped name as a clamped double before the
      // per-field settings are written.
      NotCalculatedParameterCheck paramNotCalculated =
        new NotCalculatedParameterCheck(this.OtherSidSpecfication, this.ParameterDescriptor,
        this.SettingsGroupsDescriptors);
      paramNotCalculated.Convert(settingsAccess, userMessages, converterData, mapDataNotCalculated);

      BitFieldDescriptor[] bitfields = (this.ParameterDescriptor.DataTypeDescriptor
          as BitFieldsDescriptor).GetFields();
      foreach(BitFieldDescriptor bitField in bitfields)
      {
        // Null when no map row names this field.
        ConversionElement bitFieldMapData = GetBitFieldMapData(bitField.Name);
        ConvertBit(bitField.Name, bitFieldMapData);
      }
    }

    private void ConvertBit(string bitFieldName, ConversionElement bitFieldMapData)
    {
      IConvertible valueToBeSet = 0;
      string parameterName = this.ParameterDescriptor.Name.EscapedName + "-" + bitFieldName;
      ParameterExistenceState paramExistenceState = CheckParameterExistenceState(bitFieldName);

      switch(paramExistenceState)
      {
        case ParameterExistenceState.InSource:
          // Without a map row, the source field's value is copied unchanged.
          if(bitFieldMapData == null)
            valueToBeSet = this.SettingsAccess.SourceBasicSetting(parameterName).Value;
          else
          {
            if(IsMappedValueAccessible(bitFieldMapData))
              ValueFromMap(ref valueToBeSet, bitFieldMapData);
            else
              SetDefaultValue(ref valueToBeSet, bitFieldName, bitFieldMapData);
          }
          // If adding fails, the value of the existing target setting is overwritten instead.
          try
          {
            // Under invariant culture, a numeric value becomes true when it is nonzero, and a
            // string must parse as "True" or "False".
            this.SettingsAccess.AddTargetBasicSetting(parameterName, valueToBeSet.ToBoolean(CultureInfo.InvariantCulture));
          }
          catch(Exception)
          {
            this.SettingsAccess.TargetBasicSetting(parameterName).Value =
              valueToBeSet.ToBoolean(CultureInfo.InvariantCulture);
          }
          break;

        case ParameterExistenceState.NotInSource:
          if(IsMappedValueAccessible(bitFieldMapData))
            ValueFromMap(ref valueToBeSet, bitFieldMapData);
          else
            SetDefaultValue(ref valueToBeSet, bitFieldName, bitFieldMapData);

          // Unlike the InSource case, this add has no fallback when it fails.
          this.SettingsAccess.AddTargetBasicSetting(parameterName, valueToBeSet.ToBoolean(CultureInfo.InvariantCulture));
          break;

        case ParameterExistenceState.OutsideCurrentSettingsGroup:
          // Fields outside the current settings group are dropped from the target.
          this.SettingsAccess.RemoveSettingFromTarget(parameterName);
          break;
      }
    }

    /// <summary>
    /// Returns the first map row whose target sub-name equals the name; an empty name finds the
    /// whole-parameter row. Returns null when MapData is null or no row matches.
    /// </summary>
    private ConversionElement GetBitFieldMapData(string bitFieldName)
    {
      if(this.MapData != null)
      {
        foreach(ConversionElement mappingData in this.MapData)
          if(mappingData.TargetParameter.SubName == bitFieldName)
            return mappingData;
      }

      return null;
    }
  }
}
