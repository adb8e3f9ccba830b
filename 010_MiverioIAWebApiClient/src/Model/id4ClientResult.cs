namespace Miverio.IA.WebApiClient.Model
{
    /// <summary>
    /// Token endpoint reply of the identity server, read field by field as sent.
    /// </summary>
    public class id4ClientResult
    {
        public string access_token { get; set; }
        public string id_token { get; set; }
        public string refresh_token { get; set; }
    }
}
