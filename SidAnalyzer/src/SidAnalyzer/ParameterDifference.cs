/*
 * Holds the two specification strings, the parameter descriptor and its settings groups, all set
 * once by the constructor. Derived classes supply Notes, and ParameterName reads the descriptor's
 * escaped name.
 */
using System.Collections.Generic;

using Obtanix.SettingsConversion;
using Obtanix.Sid.Descriptors;
using Obtanix.SidParameterMapper;
using Obtanix.Sid;

namespace Obtanix.SidAnalyzer
{
  public abstract class ParameterDifference : ISidDifference
  {
    public string OriginalSidSpecification { get; }
    public string OtherSidSpecfication { get; }
    /// <summary>
    /// ParameterConversion hides this with a concretely typed property of the same name.
    /// ParameterName reads this base one, and both are set from the same object.
    /// </summary>
    protected IParameterDescriptor ParameterDescriptor { get; set; }
    protected List<string> SettingsGroupsDescriptors { get; private set; }

    protected ParameterDifference(string originalSidSpec, string otherSidSpec, IParameterDescriptor parameterDescriptor,
        List<string> settingsGroupsDescriptors)
    {
      this.OriginalSidSpecification = originalSidSpec;
      this.OtherSidSpecfication = otherSidSpec;
      this.ParameterDescriptor = parameterDescriptor;
      this.SettingsGroupsDescriptors = settingsGroupsDescriptors;
    }

    public abstract List<string> Notes
    {
      get;
    }

    public string ParameterName
    {
      get
      {
        return this.ParameterDescriptor.Name.EscapedName;
      }
    }
  }
}
