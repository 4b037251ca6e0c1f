using System;
using UnityEngine;

[Serializable]
public class LatencyBuffers
{
    // Latency range (x min, y max) this buffer applies to, and the delay it adds.
    public Vector2 _latencyThreshold;
    public float _bufferValue;
}
