/*
 * Converts an enumerated-integer parameter into the target. The value comes from the source
 * setting, the first map row, or the default. On the InSource path the value is then checked
 * against the enumeration's elements and replaced by the default, with a warning, when it is not
 * one of them. ValueFromMap is overridden so that constant and mapped enumeration text are turned
 * into the enumeration's primitive value. Convert must be called before the helpers because it
 * stores the state they read.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;

using Obtanix.SettingsConversion;
using Obtanix.Sid.Descriptors;
using Obtanix.SidParameterMapper;
using Obtanix.Sid;

namespace Obtanix.SidAnalyzer
{
  public class EnumeratedParameterCheck : ParameterConversion
  {
    public EnumeratedParameterCheck(string targetSidSpec, IParameterDescriptor parameterDescriptor,
      List<string> targetParamSettingsGroups) : base("", targetSidSpec, parameterDescriptor, targetParamSettingsGroups)
    { }

    public override void Convert(ISettingsAccess2 settingsAccess, IUserMessages userMessages,
      ConverterData converterData, List<ConversionElement> mapData)
    {
      base.Convert(settingsAccess, userMessages, converterData, mapData);

      // This 0 is kept only when neither the map nor an initial value supplies anything.
      IConvertible valueToBeSet = 0;
      string parameterName = this.ParameterDescriptor.Name.EscapedName;

      ConversionElement parameterMapData = null;
      // Only the first map row is used.
      if(IsInMapFile())
        parameterMapData = this.MapData[0];

      ParameterExistenceState paramExistenceState = CheckParameterExistenceState();
      switch(paramExistenceState)
      {
        case ParameterExistenceState.InSource:
          // The raw source value is read first, and a map row, when present, replaces it.
          valueToBeSet = this.SettingsAccess.SourceBasicSetting(parameterName).Value;

          if(parameterMapData != null)
          {
            if(IsMappedValueAccessible(parameterMapData))
              ValueFromMap(ref valueToBeSet, parameterMapData);
            else
              SetDefaultValue(ref valueToBeSet, parameterMapData);
          }

          // The value from before the check is kept so the warning can show both the old and the
          // new value.
          IConvertible checkValue = valueToBeSet;
          // Only this path checks enumeration membership; NotInSource writes the mapped or default
          // value without checking it.
          if(IsValueRangeChecked(ref valueToBeSet, parameterMapData))
            userMessages.AddWarning(parameterName + ": Source value modified based on the Target default value " +
                  "from: " + checkValue.ToString() + " to: " + valueToBeSet.ToString());

          this.SettingsAccess.AddTargetBasicSetting(parameterName, valueToBeSet);
          break;

        case ParameterExistenceState.NotInSource:
          // With no map row, IsMappedValueAccessible returns false, so the default is used.
          if(IsMappedValueAccessible(parameterMapData))
            ValueFromMap(ref valueToBeSet, parameterMapData);
          else
            SetDefaultValue(ref valueToBeSet, parameterMapData);

          this.SettingsAccess.AddTargetBasicSetting(parameterName, valueToBeSet);
          break;

        case ParameterExistenceState.OutsideCurrentSettingsGroup:
          this.SettingsAccess.RemoveSettingFromTarget(parameterName);
          break;
      }
    }

    protected override void ValueFromMap(ref IConvertible valueToBeSet, ConversionElement parameterMapData)
    {
      switch(parameterMapData.Action.Type)
      {
        case ActionElementTypes.Constant:
        {
          string constantValue = parameterMapData.Action.ConstantValue;
          // The constant is element text, which the enumeration turns into its primitive value.
          valueToBeSet = (this.ParameterDescriptor.DataTypeDescriptor as EnumeratedIntegerDescriptor).Enumeration.ConvertToPrimitive(new TextValue(constantValue));
        }
        break;

        case ActionElementTypes.MapValue:
          // Copies the named source setting's value without any enumeration conversion.
          valueToBeSet = SettingsAccess.SourceBasicSetting(parameterMapData.SourceParameter.Name).Value;
        break;

        case ActionElementTypes.MapEnumeration:
        {
          IConvertible sourceValueToBeMapped = this.SettingsAccess.SourceBasicSetting(parameterMapData.SourceParameter.Name).Value;
          bool mapValueFound = false;
          foreach(MappingElement mappingValue in parameterMapData.Mappings.List)
          {
            // Values are compared as strings, and the first match wins, whereas the base version
            // keeps the last match.
            if(mappingValue.SourceValue == sourceValueToBeMapped.ToString())
            {
              valueToBeSet = (this.ParameterDescriptor.DataTypeDescriptor as EnumeratedIntegerDescriptor).Enumeration.ConvertToPrimitive(new TextValue(mappingValue.TargetValue));
              mapValueFound = true;
              break;
            }
          }

          // A source value with no matching entry falls back to the default.
          if(!mapValueFound)
            SetDefaultValue(ref valueToBeSet, parameterMapData);
        }
        break;
      }
    }

    protected override bool IsValueRangeChecked(ref IConvertible valueToBeSet, ConversionElement parameterMapData)
    {
      // Compares the ToString text of each element with the value's text; the first equal pair
      // accepts the value.
      foreach(EnumerationDescriptor.EnumerationElement enumElement in (this.ParameterDescriptor.DataTypeDescriptor as EnumeratedIntegerDescriptor).Enumeration.Elements)
        if(enumElement.ToString() == valueToBeSet.ToString())
          return false;

      // A value outside the set is replaced by the default, and the default itself is not checked
      // again. Returning true makes the caller log a warning.
      SetDefaultValue(ref valueToBeSet, parameterMapData);
      return true;
    }
  }
}
