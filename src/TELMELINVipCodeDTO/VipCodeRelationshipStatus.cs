namespace TELMELINVipCodeDTO
{
    /// <summary>
    /// Values of TeamDTO.Status; a deleted team's codes are invalid.
    /// </summary>
    public enum VipCodeRelationshipStatus
    {
        Deleted = 5
    }
}
