/*
 * Surface values that wheels read, plus the native handle behind them.
 */
using System;

namespace PelvaLix
{
    public interface IMaterial
    {
        float rollFriction { get; }
        float bumpMin { get; }
        float bumpMax { get; }
        float bumpScale { get; }
        float friction { get; }
        SurfaceType surfaceType { get; }
        IntPtr GetNativePtr();
    }
}
