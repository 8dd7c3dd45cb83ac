/*
 * Serves as the base for converting one parameter from source settings into target settings.
 * Convert stores the settings access, converter data and map rows, and derived classes call it
 * first. They then use CheckParameterExistenceState to choose between copying the source value,
 * taking it from a map row or the default, and removing the target setting. The minimum and
 * maximum limits are validated once in the constructor. Two range checks use them: one clamps to
 * the limits, the other replaces an out-of-range value with the default.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;

using Obtanix.SettingsConversion;
using Obtanix.Sid.Descriptors;
using Obtanix.SidParameterMapper;
using Obtanix.Sid;

namespace Obtanix.SidAnalyzer
{
  public abstract class ParameterConversion : ParameterDifference
  {
    /// <summary>
    /// Hides the base property with the concrete descriptor type; the constructor sets both from
    /// the same argument.
    /// </summary>
    protected new Obtanix.Sid.Descriptors.ParameterDescriptor ParameterDescriptor { get; set; }
    protected ISettingsAccess2 SettingsAccess { get; set; }
    protected ConverterData SettingsFileData { get; set; }
    protected List<ConversionElement> MapData { get; set; }

    /// <summary>
    /// Validated limits, computed once per instance in the constructor.
    /// </summary>
    Obtanix.Sid.Descriptors.RangeLimitDescriptor _parameterMaxValue;
    Obtanix.Sid.Descriptors.RangeLimitDescriptor _parameterMinValue;

    public ParameterConversion(string originalSidSpec, string otherSidSpec, IParameterDescriptor parameterDescriptor,
        List<string> settingsGroupsDescriptors) :
      base(originalSidSpec, otherSidSpec, parameterDescriptor, settingsGroupsDescriptors)
    {
      this.ParameterDescriptor = (Obtanix.Sid.Descriptors.ParameterDescriptor)parameterDescriptor;

      _parameterMinValue = SidDifferencesUtils.ValidateRangeLimit(this.ParameterDescriptor.Minimum,
        ParameterRangeLimitType.Minimum, this.ParameterDescriptor.DataTypeDescriptor, 6);
      _parameterMaxValue = SidDifferencesUtils.ValidateRangeLimit(this.ParameterDescriptor.Maximum,
        ParameterRangeLimitType.Maximum, this.ParameterDescriptor.DataTypeDescriptor, 6);
    }

    /// <summary>
    /// Conversions report no notes.
    /// </summary>
    public override List<string> Notes
    { 
      get
      {
        return null;
      }
    }

    protected bool IsInCurrentSettingsGroup()
    {
      // Needs Convert to have run, since SettingsFileData is set there.
      return SettingsGroupsDescriptors.Contains(this.SettingsFileData.SettingsGroup);
    }

    protected virtual bool ExistInSource(string parameterName)
    {
      return this.SettingsAccess.SourceSettingNames.Contains(parameterName);
    }

    protected bool IsInMapFile()
    {
      if(this.MapData != null)
      {
        if(this.MapData.Count > 0)
          return true;
      }
      return false;
    }

    /// <summary>
    /// The outcomes are as follows. Outside the group in a full file gives
    /// OutsideCurrentSettingsGroup. Present in the source gives InSource. Missing from a partial
    /// file gives OutsideCurrentSettingsGroup, so callers remove the setting instead of defaulting
    /// it. Missing from a full file gives NotInSource.
    /// </summary>
    protected virtual ParameterExistenceState CheckParameterExistenceState()
    {
      if(!IsInCurrentSettingsGroup() & !this.SettingsFileData.IsSourceSetingsFilePartial)
        return ParameterExistenceState.OutsideCurrentSettingsGroup;
      else if(ExistInSource(this.ParameterDescriptor.Name.EscapedName))
        return ParameterExistenceState.InSource;
      else
      {
        if(this.SettingsFileData.IsSourceSetingsFilePartial)
          return ParameterExistenceState.OutsideCurrentSettingsGroup;
        else
          return ParameterExistenceState.NotInSource;
      }
    }

    public virtual void Convert(ISettingsAccess2 settingsAccess, IUserMessages userMessages, ConverterData converterData,
      List<ConversionElement> mapData)
    {
      // Must be called before any other helper, because derived classes reuse this stored state.
      this.SettingsAccess = settingsAccess;
      this.SettingsFileData = converterData;
      this.MapData = mapData;
    }

    protected bool IsMappedValueAccessible(ConversionElement parameterMapData)
    {
      if(parameterMapData != null)
      {
        // A null source name becomes "" so that Contains is given a non-null argument.
        string sourceParameterName = "";
        if(parameterMapData.SourceParameter.Name != null)
          sourceParameterName =  parameterMapData.SourceParameter.Name;

        // A row counts as accessible when its source setting exists or its action is a constant; a
        // null row never does.
        if(this.SettingsAccess.SourceSettingNames.Contains(sourceParameterName))
          return true;

        if(parameterMapData.Action.Type == ActionElementTypes.Constant)
          return true;
      }

      return false;
    }

    protected virtual void ValueFromMap(ref IConvertible valueToBeSet, ConversionElement parameterMapData)
    {
      switch(parameterMapData.Action.Type)
      {
        case ActionElementTypes.Constant:
          valueToBeSet = parameterMapData.Action.ConstantValue;
        break;

        case ActionElementTypes.MapValue:
          valueToBeSet = SettingsAccess.SourceBasicSetting(parameterMapData.SourceParameter.Name).Value;
        break;

        case ActionElementTypes.MapEnumeration:
        {
          IConvertible sourceValueToBeMapped = this.SettingsAccess.SourceBasicSetting(parameterMapData.SourceParameter.Name).Value;
          // The loop keeps scanning, so the last matching mapping wins; with no match,
          // valueToBeSet stays unchanged.
          foreach(MappingElement mappingValue in parameterMapData.Mappings.List)
          {
            if(mappingValue.SourceValue == sourceValueToBeMapped.ToString())
              valueToBeSet = mappingValue.TargetValue;
          }
        }
        break;
      }
    }

    /// <summary>
    /// Uses the override value when FromSid is exactly "No", otherwise the initial value as a
    /// string, and otherwise leaves the value unchanged.
    /// </summary>
    protected void SetDefaultValue(ref IConvertible valueToBeSet, ConversionElement parameterMapData)
    {
      if(parameterMapData != null && parameterMapData.Default.FromSid == "No")
        valueToBeSet = parameterMapData.Default.OverrideValue;
      else
      {
        if(this.ParameterDescriptor.InitialValue != null)
          valueToBeSet = ParameterDescriptor.InitialValue.ToString();
      }
    }

    /// <summary>
    /// Clamps by text comparison through the data type's Compare. With min 0 and max 10, a value of
    /// 12 becomes the primitive of "10" and the method returns true, while 5 is left unchanged and
    /// it returns false.
    /// </summary>
    protected bool IsValueRangeChecked(ref IConvertible valueToBeSet, Obtanix.Sid.Descriptors.ParameterDescriptor parameterDescriptor )
    {
      Obtanix.Sid.Descriptors.IBasicDataTypeDescriptor dataTypeDescriptor =
        (Obtanix.Sid.Descriptors.IBasicDataTypeDescriptor)parameterDescriptor.DataTypeDescriptor;

      TextValue valueToBeSetText = new TextValue(valueToBeSet.ToString(CultureInfo.InvariantCulture));
      TextValue minText = new TextValue(dataTypeDescriptor.ConvertToPrimitive(_parameterMinValue.
        ConstantValue).ToString(CultureInfo.InvariantCulture));
      TextValue maxText = new TextValue(dataTypeDescriptor.ConvertToPrimitive(_parameterMaxValue.
        ConstantValue).ToString(CultureInfo.InvariantCulture));

      if(dataTypeDescriptor.Compare(valueToBeSetText, minText) < 0 || dataTypeDescriptor.Compare(valueToBeSetText, maxText) > 0)
      {
        //Adjust the value based on the range limit check

        if(dataTypeDescriptor.Compare(valueToBeSetText, minText) < 0)
          valueToBeSet = dataTypeDescriptor.ConvertToPrimitive(minText);
        else if(dataTypeDescriptor.Compare(valueToBeSetText, maxText) > 0)
          valueToBeSet = dataTypeDescriptor.ConvertToPrimitive(maxText);

        return true;
      }
      return false;
    }

    /// <summary>
    /// Replaces an out-of-range value with the default instead of clamping it. With a range of
    /// 0..10, a value of 12 takes the default, which is not checked again.
    /// </summary>
    protected virtual bool IsValueRangeChecked(ref IConvertible valueToBeSet, ConversionElement parameterMapData)
    {
      double minValue = _parameterMinValue.ConstantValue.AsDouble();
      double maxValue = _parameterMaxValue.ConstantValue.AsDouble();

      if(valueToBeSet.ToDouble(CultureInfo.InvariantCulture) < minValue ||
          valueToBeSet.ToDouble(CultureInfo.InvariantCulture) > maxValue)
      {
        SetDefaultValue(ref valueToBeSet, parameterMapData);
        return true;
      }

      return false;
    }
  }
}
