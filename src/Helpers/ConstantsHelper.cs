/*
 * Holds one public static, mutable dictionary of four entries that maps fourteen-digit accounting
 * account codes to their VAT account descriptions; any caller can change it.
 */
using System.Collections.Generic;

namespace BrataVan.Helpers
{
    public static class ConstantsHelper
    {
        public static Dictionary<string, string> cuentasIvaContabilidad = new Dictionary<string, string>
        {
            {"11001600100001","IVA Acreditable"},
            {"11001700100001","IVA pendiente de acreditar"},
            {"11001600100002","IVA Acreditable 8% Frontera"},
            {"11001700100002","IVA pendiente de acreditar 8% Frontera"},
        };
    }
}
