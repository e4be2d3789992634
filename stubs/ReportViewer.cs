// Stand-in for Microsoft.Reporting.WinForms.ReportViewer (the ReportViewer package is not served
// here, and a report renderer is not rebuilt): it shows the body of the local .rdlc, each text box
// as a label and each external image as a picture, at its place, and prints what it shows.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Microsoft.Reporting.WinForms
{
    public class ReportViewer : Panel
    {
        public ReportViewer()
        {
            AutoScroll = true;
            BackColor = Color.White;
        }

        public LocalReport LocalReport { get; } = new LocalReport();

        /// <summary>
        /// The real viewer renders the whole report with its styles and layout; this stub only
        /// places the body's text boxes and images as plain controls.
        /// </summary>
        public void RefreshReport()
        {
            while (Controls.Count > 0)
            {
                Controls[0].Dispose();
            }
            XNamespace rdl = LocalReport.Definition.Root.Name.Namespace;
            foreach (XElement item in LocalReport.Definition.Descendants(rdl + "Body").Descendants()
                .Where(element => element.Name == rdl + "Textbox" || element.Name == rdl + "Image"))
            {
                Control control;
                if (item.Name == rdl + "Textbox")
                {
                    control = new Label
                    {
                        Text = string.Join(Environment.NewLine, item.Descendants(rdl + "Paragraph").Select(paragraph =>
                            string.Concat(paragraph.Descendants(rdl + "Value").Select(run => Evaluate((string)run))))),
                    };
                }
                else
                {
                    PictureBox picture = new PictureBox { SizeMode = PictureBoxSizeMode.Zoom };
                    string file = Regex.Replace(Evaluate((string)item.Element(rdl + "Value")), "^File:", "");
                    if (LocalReport.EnableExternalImages && File.Exists(file))
                    {
                        picture.Image = Image.FromStream(new MemoryStream(File.ReadAllBytes(file)));
                    }
                    control = picture;
                }
                control.Name = (string)item.Attribute("Name");
                control.SetBounds(Pixels(item.Element(rdl + "Left")) + AutoScrollPosition.X, Pixels(item.Element(rdl + "Top")) + AutoScrollPosition.Y,
                    Pixels(item.Element(rdl + "Width")), Pixels(item.Element(rdl + "Height")));
                Controls.Add(control);
            }
        }

        /// <summary>Asks for a printer and, on OK, prints each label's text and each image at its place.</summary>
        public DialogResult PrintDialog()
        {
            // The real viewer prints the rendered report's pages; this stub draws its current
            // controls onto a single page.
            using (PrintDocument document = new PrintDocument())
            using (PrintDialog dialog = new PrintDialog { Document = document })
            {
                document.PrintPage += (sender, e) =>
                {
                    // The page is drawn in points; the controls are at 96 pixels an inch.
                    e.Graphics.PageUnit = GraphicsUnit.Point;
                    e.Graphics.ScaleTransform(72f / 96, 72f / 96);
                    foreach (Control control in Controls)
                    {
                        Rectangle place = control.Bounds;
                        place.Offset(-AutoScrollPosition.X, -AutoScrollPosition.Y);
                        PictureBox picture = control as PictureBox;
                        if (picture == null)
                        {
                            e.Graphics.DrawString(control.Text, control.Font, Brushes.Black, place);
                        }
                        else if (picture.Image != null)
                        {
                            e.Graphics.DrawImage(picture.Image, place);
                        }
                    }
                };
                DialogResult result = dialog.ShowDialog();
                if (result == DialogResult.OK)
                {
                    document.Print();
                }
                return result;
            }
        }

        private string Evaluate(string value)
        {
            // Only a value that is exactly one parameter reference is replaced; any other
            // expression shows as its own text, whereas the real viewer evaluates it.
            return Regex.Replace(value ?? "", @"^=Parameters!(\w+)\.Value$", match =>
                LocalReport.Values.TryGetValue(match.Groups[1].Value, out string parameter) ? parameter : match.Value);
        }

        private static readonly Dictionary<string, double> PerInch = new Dictionary<string, double>
        {
            { "in", 1 }, { "cm", 2.54 }, { "mm", 25.4 }, { "pt", 72 }, { "pc", 6 }
        };

        /// <summary>An RDL size (such as 1.5in, 2cm, 10mm or 12pt) in pixels at 96 an inch.</summary>
        private static int Pixels(XElement size)
        {
            Match match = Regex.Match((string)size ?? "0in", @"^\s*([\d.]+)\s*(in|cm|mm|pt|pc)\s*$");
            double number = double.Parse(match.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
            return (int)Math.Round(number / PerInch[match.Groups[2].Value] * 96);
        }
    }
}
