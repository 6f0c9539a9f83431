using System.Globalization;
using BrataVan.Helpers;

namespace Logic.Managers.Util
{
    /// <summary>Tipo de cambio del dólar publicado en el DOF (HtmlWebHelper); 0 si no se obtuvo.</summary>
    public class UTIL_ThirdPartyApiManager
    {
        public async Task<double> GetExchangeRateAsync()
        {
            var text = await Task.Run(HtmlWebHelper.GetExchangeRate);
            return double.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out var rate) ? rate : 0;
        }
    }
}
