namespace EvraVex
{
    /// <summary>
    /// Declared in EvraVex, not CommonDTO, so users need that namespace imported.
    /// </summary>
    public class SmartLinkDTO
    {
        public string BranchIO_link_URL { get; set; }
        /// <summary>
        /// Nullable flags keep "unset" apart from an explicit false.
        /// </summary>
        public bool? PhoneRequired { get; set; }
        public bool? RegistrationRequired { get; set; }
        public long SmartLinkId { get; set; }
        public long? VipCodeId { get; set; }

        public SmartLinkDTO()
        {
        }
    }
}
