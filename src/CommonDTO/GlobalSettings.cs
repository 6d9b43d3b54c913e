/*
 * Exposes a static readonly base URL string that is fixed once the type initializes.
 */
namespace CommonDTO
{
    public class GlobalSettings
    {
        public static readonly string CirclePhotoBase_URL = "https://photos.example/Circled/EntityRoleID/";
        
        public GlobalSettings()
        {
            
        }
        
    }
}
