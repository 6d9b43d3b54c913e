/*
 * Mutable data holder for a person's name, email, photo link and two long identifiers, with no
 * validation or computed values.
 */
namespace CommonDTO
{
    public class AgentDetailDTO
    {
        public string Email { get; set; }
        public string FirstName { get; set; }
        public bool IsBrandable { get; set; }
        public string LastName { get; set; }
        public long TeamMemberID { get; set; }
        public string PhotoURL { get; set; }
        public long EntityRoleId { get; set; }

        public AgentDetailDTO()
        {
        }
    }
}
