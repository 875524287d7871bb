// Start example: does the front host's part and no more. It starts the plain host from
// stubs/Resto.Front.Api, so PluginContext is set, creates the plugin as the host does, and disposes it.
using Resto.Front.Api;

namespace HostExample
{
    internal static class Program
    {
        private static void Main()
        {
            PlainHost.Start();
            using (new Resto.Front.Api.ObvoVel.ObvoVel())
            {
            }
        }
    }
}
