/*
 * Holds a team's name, long identifier and integer status as auto-properties.
 */
namespace CommonDTO
{
	public class TeamDTO
    {
        public TeamDTO()
        {
			
        }

        public string Name
        {
            get;
            set;
        }

        public long TeamID
        {
            get;
            set;
        }

        /// <summary>
        /// Is zero when never assigned.
        /// </summary>
        public int Status
        {
            get;
            set;
        }
    }
}
