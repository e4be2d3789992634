using System;
using System.IO;
using Newtonsoft.Json;

namespace FacturaElectronica
{
    /// <summary>
    /// Gives the invoice to show: the file Factura.json next to the executable.
    /// </summary>
    public class Sistema
    {
        private static Sistema instancia;

        public static Sistema getInstancia
        {
            get
            {
                if (instancia == null)
                {
                    instancia = new Sistema();
                }
                return instancia;
            }
        }

        /// <summary>
        /// Reads Factura.json next to the executable; with no such file there is no invoice and it
        /// returns null.
        /// </summary>
        public Factura ObtenerFactura()
        {
            String archivo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Factura.json");
            if (!File.Exists(archivo))
            {
                return null;
            }
            return JsonConvert.DeserializeObject<Factura>(File.ReadAllText(archivo));
        }
    }
}
