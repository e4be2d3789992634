// Stand-in for Microsoft.Reporting.WinForms.LocalReport (the ReportViewer package is not served
// here): holds the .rdlc at ReportPath and the values of the parameters it declares.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Reporting.WinForms
{
    public class LocalReport
    {
        private string reportPath;

        internal XDocument Definition { get; private set; }

        internal Dictionary<string, string> Values { get; } = new Dictionary<string, string>();

        public bool EnableExternalImages { get; set; }

        /// <summary>Loads the report and starts each parameter it declares at its default value.</summary>
        public string ReportPath
        {
            get { return reportPath; }
            set
            {
                reportPath = value;
                Definition = XDocument.Load(value);
                Values.Clear();
                XNamespace rdl = Definition.Root.Name.Namespace;
                foreach (XElement parameter in Definition.Descendants(rdl + "ReportParameter"))
                {
                    Values[(string)parameter.Attribute("Name")] = (string)parameter.Descendants(rdl + "Value").FirstOrDefault() ?? "";
                }
            }
        }

        /// <summary>Keeps the values; a name that the report does not declare throws.</summary>
        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            foreach (ReportParameter parameter in parameters)
            {
                if (!Values.ContainsKey(parameter.Name ?? ""))
                {
                    throw new ArgumentException("The report " + reportPath + " declares no parameter " + parameter.Name);
                }
                Values[parameter.Name] = string.Join(", ", parameter.Values.Cast<string>());
            }
        }
    }
}
