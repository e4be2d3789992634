/*
 * Turns a peso amount into Spanish words. Convert rounds to cents, splits off the whole pesos and
 * the cents, and hands the pesos to Letras. Letras recurses: millions and thousands become a
 * count, spoken by Letras itself, plus their word, followed by the remainder. Below a thousand it
 * looks up hundreds, tens and units in the three tables. Unir joins the parts and drops empty
 * ones, and Apocope shortens a final uno before mil and millones.
 */
using System;

namespace FacturaElectronica
{
    public class Utils
    {
        private static Utils instancia;

        /// <summary>
        /// Indexed directly by values 0 to 29, since Spanish writes 16 to 29 as single words; entry
        /// 0 is empty, so a round hundred adds nothing.
        /// </summary>
        private static readonly String[] Unidades = { "", "uno", "dos", "tres", "cuatro", "cinco", "seis", "siete", "ocho", "nueve",
            "diez", "once", "doce", "trece", "catorce", "quince", "dieciséis", "diecisiete", "dieciocho", "diecinueve",
            "veinte", "veintiuno", "veintidós", "veintitrés", "veinticuatro", "veinticinco", "veintiséis", "veintisiete", "veintiocho", "veintinueve" };

        /// <summary>
        /// Indexed by the tens digit and used only from 30 up, which is why entries 0 to 2 are
        /// empty.
        /// </summary>
        private static readonly String[] Decenas = { "", "", "", "treinta", "cuarenta", "cincuenta", "sesenta", "setenta", "ochenta", "noventa" };

        private static readonly String[] Centenas = { "", "ciento", "doscientos", "trescientos", "cuatrocientos", "quinientos",
            "seiscientos", "setecientos", "ochocientos", "novecientos" };

        public static Utils getInstancia
        {
            get
            {
                if (instancia == null)
                {
                    instancia = new Utils();
                }
                return instancia;
            }
        }

        /// <summary>
        /// The amount in Spanish words: the whole pesos, then the cents as "con NN/100", for example
        /// 1234.57 gives "mil doscientos treinta y cuatro con 57/100".
        /// </summary>
        public String Convert(Decimal importe)
        {
            // With no mode given, Math.Round rounds a half to even; 2500000.999 becomes
            // 2500001.00, so it reads as dos millones quinientos mil uno con 00/100.
            importe = Math.Round(importe, 2);
            long pesos = (long)Math.Truncate(importe);
            int centavos = (int)((importe - pesos) * 100);
            // Letras(0) gives an empty string, so zero pesos need cero here.
            return (pesos == 0 ? "cero" : Letras(pesos)) + String.Format(" con {0:00}/100", centavos);
        }

        private static String Letras(long numero)
        {
            if (numero >= 1000000)
            {
                long millones = numero / 1000000;
                // For 21001001, the 21 millions give veintiuno, shortened to veintiún, and the
                // remainder 1001 is read as mil uno.
                return Unir(millones == 1 ? "un millón" : Apocope(Letras(millones)) + " millones", numero % 1000000);
            }
            if (numero >= 1000)
            {
                long miles = numero / 1000;
                // A single thousand is mil, not un mil; 101000 gives ciento uno, shortened to
                // ciento un mil.
                return Unir(miles == 1 ? "mil" : Apocope(Letras(miles)) + " mil", numero % 1000);
            }
            // Only exactly 100 is cien, while 101 to 199 take ciento from Centenas; 100000 thus
            // reads cien mil.
            if (numero == 100)
            {
                return "cien";
            }
            int resto = (int)(numero % 100);
            // For 579, the remainder 79 gives setenta y nueve, and Centenas[5], quinientos, goes
            // in front.
            String decenas = resto < 30 ? Unidades[resto]
                : Decenas[resto / 10] + (resto % 10 > 0 ? " y " + Unidades[resto % 10] : "");
            return Unir(Centenas[numero / 100], decenas);
        }

        private static String Unir(String izquierda, long resto)
        {
            // A zero remainder adds nothing, so 1000 is just mil.
            return resto == 0 ? izquierda : Unir(izquierda, Letras(resto));
        }

        private static String Unir(String izquierda, String derecha)
        {
            return (izquierda + " " + derecha).Trim();
        }

        /// <summary>"uno" becomes "un" (and "veintiuno" "veintiún") before mil and millones.</summary>
        private static String Apocope(String letras)
        {
            if (letras.EndsWith("veintiuno"))
            {
                // Cuts the last three letters, uno, and adds the accented ún, so veintiuno becomes
                // veintiún.
                return letras.Substring(0, letras.Length - 3) + "ún";
            }
            // Also catches a tens ending such as treinta y uno, giving treinta y un.
            return letras.EndsWith("uno") ? letras.Substring(0, letras.Length - 1) : letras;
        }
    }
}
