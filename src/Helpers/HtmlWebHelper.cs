/*
 * Fetches the exchange-rate indicator page for today's date, parses the HTML with HtmlAgilityPack
 * and returns the figure that follows the DOLAR label. Every outcome comes back as a string. A
 * failure gives a readable message instead of a rate, so callers must check the text itself, not
 * its type. The HTTP calls block the calling thread until they finish.
 */
using System;
using System.Globalization;
using System.Net.Http;
using HtmlAgilityPack;

namespace BrataVan.Helpers
{
    public static class HtmlWebHelper
    {
        public static string GetExchangeRate()
        {
            // The start and end of the queried range are both today's date, so the page lists a
            // single day.
            DateTime day = DateTime.Now.Date;
            DateTime prevDay = day;
            // The site takes dates as dd/MM/yyyy, whatever the machine's regional settings.
            string URL = $"https://dof.gob.mx/indicadores_detalle.php?cod_tipo_indicador=158&dfecha={day.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture)}&hfecha={prevDay.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture)}#gsc.tab=0";

            using (var client = new HttpClient())
            {
                try
                {
                    // The blocking .Result wraps any network failure in an AggregateException, and
                    // the catch below turns it into a message string.
                    var response = client.GetAsync(URL).Result;
                    if (response.IsSuccessStatusCode)
                    {
                        var content = response.Content.ReadAsStringAsync().Result;

                        // Parse the HTML response
                        var htmlDoc = new HtmlAgilityPack.HtmlDocument();
                        htmlDoc.LoadHtml(content);

                        // Find the specific node (e.g., for 'DOLAR')
                                var node = htmlDoc.DocumentNode.SelectSingleNode("//p[span[text()='DOLAR']]");

                        if (node != null)
                        {
                            // Extract the exchange rate
                            string exchangeRateInfo = node.InnerText.Trim();

                            // Clean up unnecessary data, like trimming the "DOLAR" part or removing extra whitespaces
                                    int startIndex = exchangeRateInfo.IndexOf("DOLAR") + "DOLAR".Length;
                                    // Example: for inner text "DOLAR\n  17.1234\n  extra", the
                                    // text after DOLAR is split into lines and the first non-empty
                                    // one, "17.1234", is returned. If nothing follows DOLAR, the
                                    // index [0] throws and the catch returns an "Error:" message.
                                    string exchangeRateText = exchangeRateInfo.Substring(startIndex).Trim();

                                    // Ensure only the exchange rate value is picked up
                                    string cleanedExchangeRateText = exchangeRateText.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries)[0].Trim();

                                    return cleanedExchangeRateText;
                                }
                        else
                        {
                            return "No se encontró el tipo de cambio para DOLAR.";
                        }
                    }
                    else
                    {
                        return $"Error: No se pudo acceder a la página. Status code: {response.StatusCode}";
                    }
                }
                catch (Exception ex)
                {
                    // Error results start with "Error:", which is how callers can tell them apart
                    // from a rate.
                    return $"Error: {ex.Message}";
                }
            }
        }
    }
}
