/*
 * Reports an API number, an assembly string and the WebApiInBreak flag.
 */
namespace TempoMobile.WebClient.PCL.Models
{
    public class WebApiVersion
    {
        public int Api { get; set; }

        public string Assembly { get; set; }

        public bool WebApiInBreak { get; set; }
    }
}
