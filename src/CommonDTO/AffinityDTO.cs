/*
 * Plain data holder with an empty constructor, whose seven properties match AgentDetailDTO and
 * LoanOfficerDetailDTO by name and type.
 */
namespace CommonDTO
{
    public class AffinityDTO
    {
        public string Email { get; set; }
        public string FirstName { get; set; }
        public bool IsBrandable { get; set; }
        public string LastName { get; set; }
        public long TeamMemberID { get; set; }
        public string PhotoURL { get; set; }
        public long EntityRoleId { get; set; }

        public AffinityDTO()
        {
        }
    }
}
