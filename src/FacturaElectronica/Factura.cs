/*
 * Holds an authorised electronic invoice as plain properties, with nested types for its kind,
 * advance receipts, further data, expenses and levies. Nothing here computes, sums or checks a
 * value. Sistema fills a Factura from Factura.json through Json.NET, and the tests then hand that
 * object to frmFactura for display.
 */
using System;
using System.Collections.Generic;

namespace FacturaElectronica
{
    /// <summary>
    /// An electronic invoice as authorised with its CAE: its amounts are its own, none is computed.
    /// </summary>
    public class Factura
    {
        public String NroFactura { get; set; }
        public String CAE { get; set; }
        public String FechaFactura { get; set; }
        public String VencimientoCAE { get; set; }
        public String CUITCliente { get; set; }
        public String NombreCliente { get; set; }
        public String Domicilio { get; set; }
        public String Localidad { get; set; }
        public String CondicionIVA { get; set; }
        public String Descripcion { get; set; }
        public String cbu { get; set; }
        /// <summary>
        /// The test decodes the report's barcode picture and expects exactly this text back.
        /// </summary>
        public String CodigoBarra { get; set; }
        public Boolean miPyme { get; set; }
        /// <summary>
        /// The sample test expects this one value in three places: the report's Total label, the
        /// Son Pesos line with its amount in words, and the QR's importe.
        /// </summary>
        public Decimal Total { get; set; }
        public Decimal TotalNoGravado { get; set; }
        public Decimal TotalGravamenes { get; set; }
        public Decimal TotalGravado { get; set; }
        public Decimal TotalIVA { get; set; }
        public Decimal Anticipo { get; set; }
        public Decimal SaldoFavor { get; set; }
        public TipoFactura TipoFactura { get; set; }
        /// <summary>
        /// The lists start empty, so an invoice built in code, or read from JSON that leaves a list
        /// out, still has a list to read or clear, as the test does.
        /// </summary>
        public List<ReciboAdelanto> Recibos { get; set; } = new List<ReciboAdelanto>();
        public List<DatoFactura> DatosFactura { get; set; } = new List<DatoFactura>();
        public List<Gasto> GastosNoGravados { get; set; } = new List<Gasto>();
        public List<Gasto> GastosGravados { get; set; } = new List<Gasto>();
        public List<Gravamen> Gravamenes { get; set; } = new List<Gravamen>();
    }

    public class TipoFactura
    {
        public String Letra { get; set; }
        /// <summary>
        /// A code held as text; after the test sets it to 06, it expects tipoCmp 6 in the QR.
        /// </summary>
        public String Codigo { get; set; }
        public String Nombre { get; set; }
    }

    /// <summary>A receipt for an advance payment that the invoice lists.</summary>
    public class ReciboAdelanto
    {
        public String Numero { get; set; }
        public DateTime Fecha { get; set; }
        public Decimal Valor { get; set; }
    }

    /// <summary>A further datum; the first three characters of Nombre (001 to 007) say which.</summary>
    public class DatoFactura
    {
        public String Nombre { get; set; }
        public String Valor { get; set; }
    }

    public class Gasto
    {
        public String Concepto { get; set; }
        public Decimal ValorConcepto { get; set; }
    }

    public class Gravamen
    {
        public String Descripcion { get; set; }
        public Decimal Valor { get; set; }
    }
}
