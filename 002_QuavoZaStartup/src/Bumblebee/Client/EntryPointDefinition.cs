/*
 * Names an entry point type and the assembly that holds it.
 */
namespace QuavoZa.Startup.Bumblebee.Client {
    public class EntryPointDefinition {
        public string EntryPointTypeName { get; set; }

        public string EntryPointAssemblyName { get; set; }
    }
}
