/*
 * Wraps a SID document loaded from a stream or a path and can pass each of its parameter
 * descriptors to a callback for classification, each tagged with the single difference type
 * RangeToCheck.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Obtanix.Sid;

namespace Obtanix.SidAnalyzer
{
  public class SidDocumentwSettingsGroup : SidDocument, ISidDocumentwSettingsGroups
  {
    public SidDocumentwSettingsGroup(Stream inStream) : base(inStream)
    { }

    public SidDocumentwSettingsGroup(String sidFilePath) : base(sidFilePath)
    { }

    public void CompareSettingsGroups(SidDocument otherSidDocument, ISidDifferencesCallbackExtended differencesCallback)
    {
    }

    public void CompareSettingsGroups(SidDocument otherSidDocument, ISidDifferencesCallback differencesCallback)
    { }

    public void SelectSettings(ISidDifferencesCallbackExtended differencesCallback)
    {
      // The same one-entry list is passed for every parameter.
      List<ParameterDifferenceTypeExtended> settingsDifferenceFound = new List<ParameterDifferenceTypeExtended>();
      settingsDifferenceFound.Add(ParameterDifferenceTypeExtended.RangeToCheck);

      // ParameterDescriptors is enumerated as DictionaryEntry items, and each Value is cast to the
      // concrete descriptor type.
      foreach(System.Collections.DictionaryEntry de in ParameterDescriptors)
        differencesCallback.ClassifySettings((Obtanix.Sid.Descriptors.ParameterDescriptor)de.Value, settingsDifferenceFound);
    }
  }
}
