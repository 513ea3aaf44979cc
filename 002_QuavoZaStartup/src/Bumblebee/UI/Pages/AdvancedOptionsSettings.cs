/*
 * Plain property bag for advanced login settings (language, culture id, system user id, permission
 * id), with no behaviour.
 */
using QuavoZa.Communication;

namespace QuavoZa.Startup.Bumblebee.UI.Pages
{
    public class AdvancedOptionsSettings
    {
        public LanguageEnum Language { get; set; }
        public int CultureId { get; set; }
        public string SystemUserId { get; set; }

        public string PermissionId { get; set; }
    }
}
