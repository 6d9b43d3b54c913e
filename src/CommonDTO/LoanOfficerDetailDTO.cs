/*
 * Mutable data holder with an empty constructor, so unassigned strings stay null, IsBrandable
 * stays false, and TeamMemberID and EntityRoleId stay zero.
 */
namespace CommonDTO
{
    public class LoanOfficerDetailDTO
    {
        public string Email { get; set; }

        public string FirstName { get; set; }

        public bool IsBrandable { get; set; }

        public string LastName { get; set; }

        public long TeamMemberID { get; set; }

        public string PhotoURL { get; set; }

        public long EntityRoleId { get; set; }


        public LoanOfficerDetailDTO()
        {
        }
    }
}
