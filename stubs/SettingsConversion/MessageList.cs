// Stand-in for the host program: the host's own list of the messages a conversion reports.
using System.Collections.Generic;
using System.Linq;

namespace Obtanix.SettingsConversion
{
    /// <summary>
    /// Keeps every message in the order it came, as "Error: …", "Warning: …" or "Information: …".
    /// </summary>
    public class MessageList : IUserMessages
    {
        private const string Error = "Error: ";
        private const string Warning = "Warning: ";
        private const string Information = "Information: ";

        private readonly List<string> _lines = new List<string>();

        public IList<string> Lines { get { return _lines; } }

        public void AddError(string error) { _lines.Add(Error + error); }

        public void AddWarning(string warning) { _lines.Add(Warning + warning); }

        public void AddInformation(string information) { _lines.Add(Information + information); }

        public bool ContainsMessages { get { return _lines.Count > 0; } }

        public int ErrorCount { get { return Count(Error); } }

        public int WarningCount { get { return Count(Warning); } }

        public int InformationCount { get { return Count(Information); } }

        public string ErrorsAsString
        {
            get { return string.Join("\n", _lines.Where(l => l.StartsWith(Error)).Select(l => l.Substring(Error.Length))); }
        }

        private int Count(string prefix)
        {
            return _lines.Count(l => l.StartsWith(prefix));
        }
    }
}
