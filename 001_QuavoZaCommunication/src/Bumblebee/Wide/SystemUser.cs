/*
 * Data holder that pairs a user id with that user's name in a system.
 */
namespace QuavoZa.Communication.Bumblebee.Wide
{
    public class SystemUser
    {
        public string Id { get; set; }
        public string NameInSystem { get; set; }
    }
}
