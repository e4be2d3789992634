/*
 * Records the running executable's file name, which frmFactura uses to pick its report, then gets
 * the invoice from the Sistema singleton and shows the form. Errors in either step are shown in a
 * message box and rethrown.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Reflection;

using FacturaElectronica;


namespace FacturaElectronicaBrasaro
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            try
            {
                GlobalVariables.ExecutableName = Path.GetFileName(Assembly.GetExecutingAssembly().Location);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                throw;
            }

            try
            {
                
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Factura Factura = FacturaElectronica.Sistema.getInstancia.ObtenerFactura();

                // A null invoice ends the program without opening any window.
                if (Factura != null)
                {
                    Application.Run(new frmFactura(Factura));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                throw;
            }
        }
    }
}
