/*
 * Implements each expand-screen setting as a no-op that completes at once with true, so any caller
 * awaiting these methods sees success.
 */
using System.Threading.Tasks;

namespace Velvirex.Framework
{
    public class ExpandSetting : IExpandSetting
    {
        public Task<bool> SetExpandFrontSize()
        {
            return Task.FromResult(true);
        }
        public Task<bool> SetExpandImageQuality()
        {
            return Task.FromResult(true);
        }
        public Task<bool> SetExpandFrameRate()
        {
            return Task.FromResult(true);
        }
        public Task<bool> SetExpandArrangement()
        {
            return Task.FromResult(true);
        }
    }
}
