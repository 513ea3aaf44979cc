/*
 * Names a permission by id and display text. The string constants are fixed permission ids. The
 * two constructors create either an empty instance or one with both values set.
 */
namespace QuavoZa.Communication.Bumblebee.Wide
{
    public class SystemPermission
    {
        public const string ALL = "All";
        public const string USER_DEFAULT_PERMISSIONS = "Default";
        public const string USER_ELEVATED_PERMISSIONS = "Elevated";
        public const string IMPERSONATEDS_PERMISSIONS = "ImpersonatedsPermission";
        public SystemPermission()
        {
        }

        public SystemPermission(string id, string text)
        {
            this.Id = id;
            this.Text = text;
        }

        public string Id { get; set; }
        public string Text { get; set; }
    }
}
