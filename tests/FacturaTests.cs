/*
 * Checks the invoice program end to end through the report viewer. The first test copies the
 * sample JSON into Factura.json, loads it through Sistema, shows frmFactura and reads the viewer's
 * labels and pictures by their report item names, decoding the barcode and the QR with ZXing. It
 * then edits the same Factura in place and shows it again as a type B invoice. The other tests
 * check the missing-file case and check Utils.Convert on amounts chosen around each rule of the
 * Spanish wording.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using FacturaElectronica;
using Newtonsoft.Json.Linq;
using Xunit;
using ZXing;

namespace FacturaElectronicaBrasaro.Tests
{
    // The tests share Factura.json in the base directory, so they stay in one class: xunit runs it in sequence.
    public class FacturaTests
    {
        /// <summary>
        /// This is the same path that Sistema.ObtenerFactura reads, so writing or deleting the file
        /// here decides what the program loads.
        /// </summary>
        private static readonly string Archivo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Factura.json");

        [Fact]
        public void ShowsTheInvoiceWithItsWordsBarcodeAndQr()
        {
            // Overwrite is on, so a file left by an earlier run does not make the copy throw.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Factura.ejemplo.json"), Archivo, true);
            try
            {
                Factura factura = Sistema.getInstancia.ObtenerFactura();
                GlobalVariables.ExecutableName = Path.GetFileName(typeof(frmFactura).Assembly.Location);
                using (frmFactura form = new frmFactura(factura))
                {
                    form.Show();
                    Control viewer = form.Controls["reportViewer1"];
                    // Controls are found by the Name of their .rdlc item, which RefreshReport
                    // gives to each one.
                    Assert.Equal("Total: $1184.77", viewer.Controls["Total"].Text);
                    string detalle = viewer.Controls["Detalle"].Text;
                    // Detalle joins the text box's paragraphs with line breaks, so each row is
                    // checked as a substring.
                    foreach (string linea in new[] { "Tasa de puerto", "SUBTOTAL NO GRAVADOS", "Honorarios de agencia", "SUBTOTAL GRAVADOS",
                        "Percepcion IVA", "Son Pesos: $1184.77", "MIL CIENTO OCHENTA Y CUATRO CON 77/100" })
                    {
                        Assert.Contains(linea, detalle);
                    }
                    Assert.Contains("$434.57", viewer.Controls["DetalleValores"].Text);

                    // The picture was loaded from the file that the report's image item points at,
                    // so decoding it checks the whole path from CodigoBarra to the shown image.
                    Assert.Equal(factura.CodigoBarra, new BarcodeReader().Decode((Bitmap)((PictureBox)viewer.Controls["ImagenCodigoBarra"]).Image).Text);
                    JObject datos = DatosQr(viewer);
                    Assert.Equal(12345, (int)datos["nroCmp"]);
                    // The sample's amount must reach the QR as the same value that the Total label
                    // shows.
                    Assert.Equal(1184.77m, (decimal)datos["importe"]);
                    Assert.Equal(1, (int)datos["tipoCmp"]);
                }

                // A type B invoice with no non-taxed expenses, then with no expenses at all: both subtotal rows stay.
                factura.TipoFactura.Codigo = "06";
                // Clearing this list leaves only taxed expenses for the first pass of the loop.
                factura.GastosNoGravados.Clear();
                // The passes build on each other because they edit one Factura: the second pass
                // has neither expense list, and a new form is built each time to show the edits.
                foreach (bool sinGastos in new[] { false, true })
                {
                    if (sinGastos)
                    {
                        factura.GastosGravados.Clear();
                    }
                    using (frmFactura form = new frmFactura(factura))
                    {
                        form.Show();
                        Control viewer = form.Controls["reportViewer1"];
                        string detalle = viewer.Controls["Detalle"].Text;
                        Assert.Contains("SUBTOTAL NO GRAVADOS", detalle);
                        Assert.Contains("SUBTOTAL GRAVADOS", detalle);
                        Assert.Contains("Percepcion IVA", detalle);
                        // The amount stays in the values column in both passes, even with the
                        // expense lists emptied.
                        Assert.Contains("$434.57", viewer.Controls["DetalleValores"].Text);
                        // The Codigo 06 set above must come through as 6.
                        Assert.Equal(6, (int)DatosQr(viewer)["tipoCmp"]);
                    }
                }
            }
            finally
            {
                // Deleting in finally means that a failing assertion still leaves no Factura.json
                // behind.
                File.Delete(Archivo);
            }
        }

        private static JObject DatosQr(Control viewer)
        {
            // Decodes the QR picture, checks the fixed address prefix, then reads the Base64 text
            // after it as ASCII JSON.
            string qr = new BarcodeReader().Decode((Bitmap)((PictureBox)viewer.Controls["ImagenQr"]).Image).Text;
            const string Direccion = "https://www.afip.gob.ar/fe/qr/?p=";
            Assert.StartsWith(Direccion, qr);
            return JObject.Parse(Encoding.ASCII.GetString(Convert.FromBase64String(qr.Substring(Direccion.Length))));
        }

        [Fact]
        public void NoInvoiceFileGivesNoInvoice()
        {
            // File.Delete does nothing for a missing file, so this works whichever test ran
            // before.
            File.Delete(Archivo);
            Assert.Null(Sistema.getInstancia.ObtenerFactura());
        }

        [Fact]
        public void ConvertsAmountsToSpanishWords()
        {
            // Each case targets one rule: 0.05 needs cero, 16 and 21 are single words, 100 against
            // 101 tests cien and ciento, 21000 and 21001001 test the shortening before mil and
            // millones, and 2500000.999 tests rounding into whole pesos.
            var casos = new[]
            {
                Tuple.Create(1234.57m, "mil doscientos treinta y cuatro con 57/100"),
                Tuple.Create(0.05m, "cero con 05/100"),
                Tuple.Create(16m, "dieciséis con 00/100"),
                Tuple.Create(21m, "veintiuno con 00/100"),
                Tuple.Create(31m, "treinta y uno con 00/100"),
                Tuple.Create(100m, "cien con 00/100"),
                Tuple.Create(101m, "ciento uno con 00/100"),
                Tuple.Create(579m, "quinientos setenta y nueve con 00/100"),
                Tuple.Create(700.10m, "setecientos con 10/100"),
                Tuple.Create(999m, "novecientos noventa y nueve con 00/100"),
                Tuple.Create(1000m, "mil con 00/100"),
                Tuple.Create(21000m, "veintiún mil con 00/100"),
                Tuple.Create(101000m, "ciento un mil con 00/100"),
                Tuple.Create(1000000m, "un millón con 00/100"),
                Tuple.Create(21001001m, "veintiún millones mil uno con 00/100"),
                Tuple.Create(2500000.999m, "dos millones quinientos mil uno con 00/100"),
            };
            foreach (var caso in casos)
            {
                Assert.Equal(caso.Item2, Utils.getInstancia.Convert(caso.Item1));
            }
        }
    }
}
