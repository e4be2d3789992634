// Stand-in for Microsoft.Reporting.WinForms.ReportParameter (the ReportViewer package is not
// served here): a parameter's name and its values.
using System.Collections.Specialized;

namespace Microsoft.Reporting.WinForms
{
    public class ReportParameter
    {
        public string Name { get; set; }

        public StringCollection Values { get; } = new StringCollection();
    }
}
