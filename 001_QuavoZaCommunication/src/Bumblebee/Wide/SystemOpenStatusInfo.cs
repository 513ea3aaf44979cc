/*
 * System online states, with UnknownStatus as zero, and the link or text display modes for terms
 * of service.
 */
namespace QuavoZa.Communication.Bumblebee.Wide
{
    public enum SystemOnlineStatusEnum
    {
        UnknownStatus = 0,
        Online,
        MaintenanceMode,
        UnknownSystem,
        NotPublished
    }

    public enum TermsOfServiceViewEnum
    {
        Link = 1,
        Text = 2
    }
}
