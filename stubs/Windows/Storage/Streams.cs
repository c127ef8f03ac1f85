// Stand-in for Windows.Storage.Streams (WinRT buffers): the WinRT host is not here.
namespace Windows.Storage.Streams
{
    public interface IBuffer
    {
        uint Capacity { get; }
        uint Length { get; set; }
    }
}
