// Stand-in for the Windows Mobile device assemblies (Microsoft.WindowsCE.Forms and
// Microsoft.WindowsMobile.DirectX), which exist only on the device. It holds the two classes
// that HRTools.GetMobileAssemblies creates to name their assembly; neither does anything.
namespace Microsoft.WindowsCE.Forms
{
    public class DocumentList
    {
    }
}

namespace Microsoft.WindowsMobile.DirectX.Direct3D
{
    public class Light
    {
    }
}
