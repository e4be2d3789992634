using System;

namespace FacturaElectronica
{
    /// <summary>
    /// The data of AFIP's QR code for an electronic invoice, serialised to JSON as it stands.
    /// </summary>
    public class AFIP_QR
    {
        public int Ver { get; set; }
        public DateTime fecha { get; set; }
        public String cuit { get; set; }
        public String ptoVta { get; set; }
        public int tipoCmp { get; set; }
        public int nroCmp { get; set; }
        public Decimal importe { get; set; }
        public String moneda { get; set; }
        public Decimal ctz { get; set; }
        public int tipoDocRec { get; set; }
        public long nroDocRec { get; set; }
        public String tipoCodAut { get; set; }
        public long codAut { get; set; }
    }
}
