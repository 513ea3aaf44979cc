/*
 * Plain settable data holder that implements IClientInfo with an id, display text, a description
 * and raw image bytes.
 */
namespace QuavoZa.Startup.Bumblebee.Client {
    using QuavoZa.Communication.Bumblebee;

    public class ClientItem : IClientInfo {
        public string Id { get; set; }

        public string Text { get; set; }

        public string Description { get; set; }

        public byte[] ImageData { get; set; }
    }
}
