namespace Velvirex.Helper.TCCP.Mirror
{
    /// <summary>
    /// Receives the H.264 stream split by H264DecodeUtils: parameter sets first, then frames.
    /// </summary>
    public interface OnRawDataCategoryListener
    {
        void onSpsPps(byte[] sps, byte[] pps);

        void onVideo(byte[] video, int type);
    }
}
