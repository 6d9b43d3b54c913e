namespace LanbeZo.Helpers
{
    public static class Constants
    {
        /// <summary>
        /// Error codes set on the client side, as the other clients' 7001.
        /// </summary>
        public enum EnumAPIErrorCode
        {
            GetVipCodeAPIError = 7001
        }
    }
}
