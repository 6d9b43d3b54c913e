namespace EvraVex
{
    public class SmartLinkRequest
    {
        /// <summary>
        /// 0 means no id was given, so Alias is used.
        /// </summary>
        public long SmartLinkId { get; set; }
        //optional field. if smartlinkId is not provided, this field is required
        public string Alias { get; set; }
    }
}
