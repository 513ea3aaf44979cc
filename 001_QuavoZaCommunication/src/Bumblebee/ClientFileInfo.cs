/*
 * Plain data record describing one client file by id, name and length.
 */
namespace QuavoZa.Communication.Bumblebee
{
    public class ClientFileInfo
    {
        public ulong FileId { get; set; }
        public string FileName { get; set; }
        public uint Length { get; set; }
    }
}
