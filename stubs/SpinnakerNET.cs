// Stand-in for the FLIR Spinnaker .NET SDK (namespace SpinnakerNET): only the two types that
// FlirCamera declares fields of. It is not the vendor's SDK, and FlirCamera calls nothing on them.
namespace SpinnakerNET
{
    public interface IManagedSystem
    {
    }

    public interface IManagedCamera
    {
    }
}
