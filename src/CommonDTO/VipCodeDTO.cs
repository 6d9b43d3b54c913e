/*
 * Holds a code's id and text, plus two nullable flags.
 */
namespace CommonDTO
{
    public class VipCodeDTO
    {
        /// <summary>
        /// Null here means unset, which is distinct from false.
        /// </summary>
        public bool? PhoneRequired { get; set; }
        public bool? RegistrationRequired { get; set; }
        public long VipCodeId { get; set; }
        public string VipCodeStr { get; set; }

        public VipCodeDTO()
        {
        }
    }
}
