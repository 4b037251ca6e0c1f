// Stand-in for UnityEngine.Audio's AudioMixer (engine, not rebuilt): the mixer keeps the exposed parameter values set on it.
using System.Collections.Generic;
namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        Dictionary<string, float> _values = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { _values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => _values.TryGetValue(name, out value);
    }
}
