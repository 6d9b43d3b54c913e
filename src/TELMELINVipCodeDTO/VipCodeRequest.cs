/*
 * JSON request body carrying the VIP code string for the lookup.
 */
using System;

namespace TELMELINVipCodeDTO
{
    public class VipCodeRequest
    {
        public String VipCodeStr { get; set; }
    }
}
