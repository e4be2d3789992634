/*
 * Shows one electronic invoice in a ReportViewer form and lets the user print it. Program sets
 * GlobalVariables.ExecutableName and passes a Factura to the constructor. On Load the form picks
 * an .rdlc file by that executable name, then CargarReporte and generarQR send every field to the
 * report as a string parameter through AgregarParametro. Two images, a Code 128 barcode and a QR
 * code, are written to folders under the application directory and handed to the report as "File:"
 * paths, so external images are enabled before any parameter is set.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Reporting.WinForms;

using FacturaElectronica;
using iTextSharp.text.pdf;
using ZXing;

using Newtonsoft.Json;


namespace FacturaElectronicaBrasaro

{
    public class frmFactura : Form
    {
        /// <summary>
        /// InitializeComponent only builds the controls. The invoice is read later by the Load
        /// handler, so it must be stored here before the form is shown.
        /// </summary>
        public frmFactura(Factura Factura)
        {
            InitializeComponent();
            _Factura = Factura;
        }

        /// <summary>
        /// The invoice being displayed. CargarReporte and generarQR read it, and nothing replaces
        /// it after construction.
        /// </summary>
        Factura _Factura;
        private Microsoft.Reporting.WinForms.ReportViewer reportViewer1;
        private System.Windows.Forms.PictureBox pictImprimir;
        /// <summary>
        /// Hidden in InitializeComponent. It only holds the resized QR bitmap, which is saved to
        /// disk from here.
        /// </summary>
        private System.Windows.Forms.PictureBox PBCodigoQr;
        private System.ComponentModel.IContainer components = null;

        private void Form1_Load(object sender, EventArgs e)
        {
            
            // Example: on a 1080-pixel-high primary screen the form becomes 1026 pixels high. The
            // width keeps the designer value.
            this.Height = (int)(Screen.PrimaryScreen.Bounds.Height * 0.95);
            this.Text = GlobalVariables.ExecutableName + " v." + Application.ProductVersion;
            this.Refresh();
            String path = "";
            // Needed so the report can load the "File:" image paths produced by
            // ObtenerRutaCodigoBarra and generarQR.
            reportViewer1.LocalReport.EnableExternalImages = true;
            // The comparison uses the upper-cased file name, so any letter casing of the same
            // executable name picks the same report. Each listed name maps to one .rdlc file next
            // to the binary.
            switch (GlobalVariables.ExecutableName.ToUpper())
            {
                case "FACTURAELECTRONICABRASARO.EXE":
                    path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FacturaElectronicaBrasaro.rdlc");
                    break;
                case "FACTURAELECTRONICABRASARO2.EXE":
                    path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FacturaElectronicaBrasaro2.rdlc");
                    break;
                case "FACTURAELECTRONICATORRIDORC.EXE":
                    path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FacturaElectronicaTorridorC.rdlc");
                    break;
                case "FACTURAELECTRONICALANSAVIKBRASARO0003.EXE":
                    path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LansaVikBrasaro0003.rdlc");
                    break;
                default:
                    // Any other name leaves no report to fill, so after the message the exception
                    // escapes the Load handler.
                    MessageBox.Show("El ejecutable " + GlobalVariables.ExecutableName + "\nno tiene configurado un reporte de factura valida. " +
                        "\nLa Aplicacion se cerrará", "Error de configuracion", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    throw new Exception();
            }
            // Parameters are added only after this line, because SetParameters applies to the
            // report definition currently loaded.
            reportViewer1.LocalReport.ReportPath = path;
            reportViewer1.RefreshReport();
            // The invoice fields are set first, then the QR image parameter. The second refresh
            // renders the report with both.
            CargarReporte();
            generarQR();
            reportViewer1.RefreshReport();
        }
        /// <summary>
        /// Builds the QR payload from the invoice, renders it, saves it as a PNG and passes its
        /// path to the report as QrImagen.
        /// </summary>
        private void generarQR()
        {
            BarcodeWriter codigoBarra = new BarcodeWriter();
            codigoBarra.Format = BarcodeFormat.QR_CODE;
            
            int nroCMP = 0;
           
            String puntoVenta = "";
            // Example: "0003-00001234" gives puntoVenta "0003" and nroCMP 1234. If the second part
            // is a single character, both keep their defaults of "" and 0.
            String[] partesFactura = _Factura.NroFactura.Split('-');
            if (partesFactura[1].Length > 1) {
                puntoVenta = partesFactura[0];
                nroCMP = Convert.ToInt32(partesFactura[1]);
            }
            
            long codigoAutorizacion = 0;
            // An empty or null CAE sends codAut 0.
            if(!String.IsNullOrEmpty(_Factura.CAE))
            {
                codigoAutorizacion = Convert.ToInt64(_Factura.CAE);
            }

            AFIP_QR AFIP = new AFIP_QR();
            AFIP.Ver = 1;
            AFIP.fecha = Convert.ToDateTime(_Factura.FechaFactura);
            AFIP.cuit = _Factura.CUITCliente;
            AFIP.ptoVta = puntoVenta;
            AFIP.tipoCmp = Convert.ToInt32(_Factura.TipoFactura.Codigo);
            AFIP.nroCmp = nroCMP;
            AFIP.importe = _Factura.Total;
            // Currency, exchange rate, receiver and authorization type are fixed values here, not
            // taken from the invoice.
            AFIP.moneda = "ARS";
            AFIP.ctz = 1;
            AFIP.tipoDocRec = 1;
            AFIP.nroDocRec = 1;
            AFIP.tipoCodAut = "E";
            AFIP.codAut = codigoAutorizacion;


            // The indented JSON is turned into ASCII bytes and then Base64. That text is appended
            // as the p query value of the URL encoded in the QR.
            string JsonFactura = JsonConvert.SerializeObject(AFIP, Newtonsoft.Json.Formatting.Indented);
            
            Byte[] byteFactura = System.Text.Encoding.ASCII.GetBytes(JsonFactura);
            string codigoBase64Factura = System.Convert.ToBase64String(byteFactura);

            Bitmap imagenQr = codigoBarra.Write("https://www.afip.gob.ar/fe/qr/?p=" + codigoBase64Factura);
            // The encoder's bitmap is scaled to 300 by 300 pixels. The unscaled original is
            // disposed because only the copy is kept.
            Bitmap bitmap = new Bitmap(imagenQr, 300, 300);
            imagenQr.Dispose();
            PBCodigoQr.Image= bitmap;
            String rutaArchivo = AppDomain.CurrentDomain.BaseDirectory + @"\ImagenQR\";
            if (!System.IO.Directory.Exists(rutaArchivo))
            {
                System.IO.Directory.CreateDirectory(rutaArchivo);
            }
            // The file name is fixed, so each invoice shown overwrites the previous QR image.
            String archivoQr = rutaArchivo + @"ImagenQR.png";
            PBCodigoQr.Image.Save(archivoQr);

            AgregarParametro("QrImagen", "File:" + archivoQr);
            
        }


        /// <summary>
        /// Sends every invoice field as a formatted string parameter. Money uses "{0:0.00}" with a
        /// leading "$", so 1234.5 becomes "$1234.50" with the current culture's decimal separator.
        /// Any exception is shown and then rethrown, so it ends the Load handler.
        /// </summary>
        private void CargarReporte()
        {
            try
            {
                AgregarParametro("DescripcionFactura2", String.Format("{0}{1}",Environment.NewLine,_Factura.Descripcion));
                AgregarParametro("TipoFacturaLetra", _Factura.TipoFactura.Letra);
                AgregarParametro("TipoFacturaCodigo", String.Format("Código{0}N° {1}", Environment.NewLine, _Factura.TipoFactura.Codigo));

                // Only MiPyme invoices get the CBU, date and acceptance text. Otherwise the miPyme
                // parameter is not set here.
                if (_Factura.miPyme)
                {
                    AgregarParametro("miPyme", String.Format("CBU: {0} {1}Fecha: {2} {3}Se considera aceptada si, al vencimiento del plazo de 30 dias corridos de su recepcion en el domicilio fiscal electronico del comprador o locatario, no se hubiera registrado su rechazo total o aceptacion.", _Factura.cbu, Environment.NewLine, _Factura.FechaFactura, Environment.NewLine));
                }
                AgregarParametro("FechaFactura", _Factura.FechaFactura);
                AgregarParametro("NombreCliente", _Factura.NombreCliente);
                AgregarParametro("DomicilioCliente", String.Format("{0}, {1}", _Factura.Domicilio, _Factura.Localidad));
                AgregarParametro("IVA", _Factura.CondicionIVA);
                AgregarParametro("CUITCliente", _Factura.CUITCliente);

                // The same sum as the "SUBTOTAL NO GRAVADOS" row in the detail below.
                AgregarParametro("SubTotal1", "$" + String.Format("{0:0.00}", _Factura.TotalNoGravado + _Factura.TotalGravamenes));
                AgregarParametro("SubTotal2", "$" + String.Format("{0:0.00}", _Factura.TotalGravado));
                AgregarParametro("TotalIVA", "$" + String.Format("{0:0.00}", _Factura.TotalIVA));
                AgregarParametro("Total", "$" + String.Format("{0:0.00}", _Factura.Total));
                // Always zero.
                AgregarParametro("Impuestos", "$" + String.Format("{0:0.00}", 0));

                String Cabecera = "";
                String CabeceraTitulo = "Recibos:";
                // The first receipt is written without a leading line break. Each later one adds a
                // line break to both Cabecera and CabeceraTitulo, so the title has as many lines
                // as the receipt list, with "Recibos:" on the first. With no receipts Cabecera
                // stays empty.
                foreach (ReciboAdelanto Recibo in _Factura.Recibos)
                {
                    if (Cabecera == "")
                    {
                        Cabecera += String.Format("Nro: {0}. Fecha: {1}/{2}/{3}. ${4}", Recibo.Numero, Recibo.Fecha.Day, Recibo.Fecha.Month, Recibo.Fecha.Year, Recibo.Valor);
                    }
                    else
                    {
                        Cabecera += String.Format("{0}Nro: {1}. Fecha: {2}/{3}/{4}. ${5}", Environment.NewLine, Recibo.Numero, Recibo.Fecha.Day, Recibo.Fecha.Month, Recibo.Fecha.Year, Recibo.Valor);
                        CabeceraTitulo += Environment.NewLine;
                    }
                }
                AgregarParametro("RecibosTitulo", CabeceraTitulo);
                AgregarParametro("RecibosNumero", Cabecera);
                AgregarParametro("Anticipo", "$" + String.Format("{0:0.00}", _Factura.Anticipo));
                AgregarParametro("SaldoFavor", "$" + String.Format("{0:0.00}", _Factura.SaldoFavor));
                AgregarParametro("CodigoBarra", _Factura.CodigoBarra.ToString());
                AgregarParametro("CAE", "CAE: "+_Factura.CAE.ToString());
                AgregarParametro("VencimientoCAE", "Fecha VTO.: " + _Factura.VencimientoCAE);

                // An empty barcode number yields an empty path. Otherwise a barcode image is saved
                // and its "File:" path is passed.
                AgregarParametro("RutaCodigoBarra", ObtenerRutaCodigoBarra(_Factura.CodigoBarra));

                if (_Factura.miPyme)
                {
                    // The MiPyme suffix is appended directly to the type name before the invoice
                    // number.
                    AgregarParametro("TipoFactura", String.Format("{0} N° {1}", _Factura.TipoFactura.Nombre + "Electronica MIPYME", _Factura.NroFactura));
                }
                else
                {
                    AgregarParametro("TipoFactura", String.Format("{0} N° {1}", _Factura.TipoFactura.Nombre, _Factura.NroFactura));
                }

                // Nombres and Valores are built in step, so each line of concepts in Detalle has
                // its amount on the same line of DetalleValores. Every append to one must add the
                // same number of line breaks to the other.
                String Nombres = "";
                String Valores = "";
                Boolean PrimeraVezNombres = true;
                // Entries are matched by the first three characters of the trimmed name: "001
                // Condicion de venta" sets CondicionVenta, and other prefixes are ignored. A
                // trimmed name shorter than three characters makes Substring throw, which reaches
                // the catch below.
                foreach (DatoFactura DatoFacturaX in _Factura.DatosFactura)
                {
                    switch (DatoFacturaX.Nombre.Trim().Substring(0, 3))
                    {

                        case "001":
                            AgregarParametro("CondicionVenta", DatoFacturaX.Valor);
                            break;
                        case "002":
                            AgregarParametro("Remito", DatoFacturaX.Valor);
                            break;
                        case "003":
                            AgregarParametro("VaporAvion", DatoFacturaX.Valor);
                            break;
                        case "004":
                            AgregarParametro("DespachoPermiso", DatoFacturaX.Valor);
                            break;
                        case "005":
                            AgregarParametro("Procedencia", DatoFacturaX.Valor);
                            break;
                        case "006":
                            AgregarParametro("ValorTotal", DatoFacturaX.Valor);
                            break;
                        case "007":
                            AgregarParametro("TipoCambio", "$" + DatoFacturaX.Valor);
                            break;
                        default:
                            break;
                    }

                }

                if (!PrimeraVezNombres)
                {
                    Nombres += Environment.NewLine;
                    Valores += Environment.NewLine;
                }
                // The first concept is assigned rather than appended, so the column has no leading
                // empty line.
                foreach (Gasto GastoX in _Factura.GastosNoGravados)
                {
                    if (PrimeraVezNombres)
                    {
                        Nombres = GastoX.Concepto;
                        Valores = "$" + String.Format("{0:0.00}", GastoX.ValorConcepto);
                        PrimeraVezNombres = false;
                    }
                    else
                    {
                        Nombres += Environment.NewLine + GastoX.Concepto;
                        Valores += String.Format("{0}${1}", Environment.NewLine, String.Format("{0:0.00}", GastoX.ValorConcepto));
                    }
                }
                

                String Concepto = "SUBTOTAL NO GRAVADOS";
                // Right-aligns the label in a 100-character field. "SUBTOTAL NO GRAVADOS" has 20
                // characters, so it gets 80 leading spaces.
                Concepto = Concepto.PadLeft(100);
                Nombres += Environment.NewLine + Concepto;
                Valores += String.Format("{0}${1}", Environment.NewLine, String.Format("{0:0.00}", _Factura.TotalNoGravado + _Factura.TotalGravamenes));
                // The subtotal row is a line too, so the sections below append to it.
                PrimeraVezNombres = false;
                if (!PrimeraVezNombres)
                {
                    Nombres += Environment.NewLine;
                    Valores += Environment.NewLine;
                }


                
                foreach (Gasto GastoX in _Factura.GastosGravados)
                {
                    if (PrimeraVezNombres)
                    {
                        Nombres = GastoX.Concepto;
                        Valores = "$" + String.Format("{0:0.00}", GastoX.ValorConcepto);
                        PrimeraVezNombres = false;
                    }
                    else
                    {
                        Nombres += Environment.NewLine + GastoX.Concepto;
                        Valores += String.Format("{0}${1}", Environment.NewLine, String.Format("{0:0.00}", GastoX.ValorConcepto));
                    }
                }

                
                Concepto = "SUBTOTAL GRAVADOS";
                Concepto = Concepto.PadLeft(100);
                Nombres += Environment.NewLine + Concepto;
                Valores += String.Format("{0}${1}", Environment.NewLine, String.Format("{0:0.00}", _Factura.TotalGravado));

                // -- GRAVAMENES
                if (!PrimeraVezNombres)
                {
                    Nombres += Environment.NewLine;
                    Valores += Environment.NewLine;
                }
                foreach (Gravamen GravamenX in _Factura.Gravamenes)
                {
                    if (PrimeraVezNombres)
                    {
                        Nombres = GravamenX.Descripcion;
                        Valores = "$" + String.Format("{0:0.00}", GravamenX.Valor);
                        PrimeraVezNombres = false;
                    }
                    else
                    {
                        Nombres += Environment.NewLine + GravamenX.Descripcion;
                        Valores += String.Format("{0}${1}", Environment.NewLine, String.Format("{0:0.00}", GravamenX.Valor));
                    }
                }


                // Adds three line breaks, then the total rounded to two decimals, then the total
                // spelled out by Utils on the next line. Valores gets four line breaks so both
                // columns keep the same line count.
                Nombres += String.Format("{0}{1}{2}Son Pesos: ${3}", Environment.NewLine, Environment.NewLine, Environment.NewLine,Math.Round(_Factura.Total,2));
                Concepto = FacturaElectronica.Utils.getInstancia.Convert(_Factura.Total).ToUpper();
                Nombres += Environment.NewLine + Concepto;
                Valores += Environment.NewLine + Environment.NewLine + Environment.NewLine + Environment.NewLine;
                AgregarParametro("Detalle",Nombres);

                AgregarParametro("DetalleValores", Valores);

                reportViewer1.RefreshReport();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Returns a "File:" path to a Code 128 image of Numero for the report, or an empty string
        /// when Numero is empty.
        /// </summary>
        public String ObtenerRutaCodigoBarra(string Numero)
        {
            if (Numero != "")
            {
                Barcode128 Codigo = new Barcode128();
                Codigo.Code = Numero;
                System.Drawing.Image ImagenCodigo = Codigo.CreateDrawingImage(Color.Black, Color.White);
                String rutaArchivo = AppDomain.CurrentDomain.BaseDirectory + @"\CodigosBarra\";
                if (!System.IO.Directory.Exists(rutaArchivo))
                {
                    System.IO.Directory.CreateDirectory(rutaArchivo);
                }
                // The file is named after the number, so showing the same number again overwrites
                // its own file in CodigosBarra.
                String archivo = String.Format(@"{0}{1}.jpg", rutaArchivo, Numero);
                ImagenCodigo.Save(archivo);
                ImagenCodigo.Dispose();
                return "File:" + archivo;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Sets one single-value parameter per call. Any exception from SetParameters is discarded,
        /// so a name or value the loaded report rejects leaves that field unchanged without any
        /// message.
        /// </summary>
        private void AgregarParametro(String NombreParametro, String Valor)
        {
            try
            {
                ReportParameter ParametroX = new ReportParameter();
                ParametroX.Name = NombreParametro;
                ParametroX.Values.Add(Valor);

                ReportParameter[] Parametros = { ParametroX };
                reportViewer1.LocalReport.SetParameters(Parametros);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens the ReportViewer print dialog for the rendered invoice.
        /// </summary>
        private void pictImprimir_Click(object sender, EventArgs e)
        {
            reportViewer1.PrintDialog();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The viewer is anchored on all sides so it grows with the form,
        /// pictImprimir acts as the print button, and Load is wired to Form1_Load.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmFactura));
            this.reportViewer1 = new Microsoft.Reporting.WinForms.ReportViewer();
            this.pictImprimir = new System.Windows.Forms.PictureBox();
            this.PBCodigoQr = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictImprimir)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PBCodigoQr)).BeginInit();
            this.SuspendLayout();
            // 
            // reportViewer1
            // 
            this.reportViewer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.reportViewer1.Location = new System.Drawing.Point(2, 93);
            this.reportViewer1.Name = "reportViewer1";
            this.reportViewer1.Size = new System.Drawing.Size(764, 496);
            this.reportViewer1.TabIndex = 0;
            // 
            // pictImprimir
            // 
            this.pictImprimir.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictImprimir.Image = ((System.Drawing.Image)(resources.GetObject("pictImprimir.Image")));
            this.pictImprimir.Location = new System.Drawing.Point(12, 12);
            this.pictImprimir.Name = "pictImprimir";
            this.pictImprimir.Size = new System.Drawing.Size(79, 75);
            this.pictImprimir.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictImprimir.TabIndex = 1;
            this.pictImprimir.TabStop = false;
            this.pictImprimir.Click += new System.EventHandler(this.pictImprimir_Click);
            // 
            // PBCodigoQr
            // 
            this.PBCodigoQr.Location = new System.Drawing.Point(464, 13);
            this.PBCodigoQr.Name = "PBCodigoQr";
            this.PBCodigoQr.Size = new System.Drawing.Size(100, 50);
            this.PBCodigoQr.TabIndex = 2;
            this.PBCodigoQr.TabStop = false;
            this.PBCodigoQr.Visible = false;
            // 
            // frmFactura
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(765, 589);
            this.Controls.Add(this.PBCodigoQr);
            this.Controls.Add(this.pictImprimir);
            this.Controls.Add(this.reportViewer1);
            this.Name = "frmFactura";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Factura";
            this.Load += new System.EventHandler(this.Form1_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictImprimir)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PBCodigoQr)).EndInit();
            this.ResumeLayout(false);

        }
    }

    /// <summary>
    /// Set once by Program.Main before the form is created. Form1_Load reads it to choose the
    /// report and the window title.
    /// </summary>
    public static class GlobalVariables
    {
        public static string ExecutableName { get; set; }
    }

}
