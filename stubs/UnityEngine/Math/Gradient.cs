// Stand-in for UnityEngine.Gradient, GradientColorKey, GradientAlphaKey and GradientMode: colour and alpha keys, evaluated for real.
using System;

namespace UnityEngine
{
    public enum GradientMode
    {
        Blend = 0,
        Fixed = 1
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    [Serializable]
    public class Gradient
    {
        GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientMode mode { get; set; }

        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])m_ColorKeys.Clone(); }
            set
            {
                m_ColorKeys = (GradientColorKey[])value.Clone();
                Array.Sort(m_ColorKeys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
            set
            {
                m_AlphaKeys = (GradientAlphaKey[])value.Clone();
                Array.Sort(m_AlphaKeys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            int n = m_ColorKeys.Length;
            if (n > 0)
            {
                int i = 0;
                while (i < n - 1 && time > m_ColorKeys[i + 1].time) i++;
                if (time <= m_ColorKeys[0].time || i == n - 1) c = m_ColorKeys[time <= m_ColorKeys[0].time ? 0 : n - 1].color;
                else if (mode == GradientMode.Fixed) c = m_ColorKeys[i + 1].color;
                else c = Color.Lerp(m_ColorKeys[i].color, m_ColorKeys[i + 1].color, Mathf.InverseLerp(m_ColorKeys[i].time, m_ColorKeys[i + 1].time, time));
            }
            float a = 1f;
            n = m_AlphaKeys.Length;
            if (n > 0)
            {
                int i = 0;
                while (i < n - 1 && time > m_AlphaKeys[i + 1].time) i++;
                if (time <= m_AlphaKeys[0].time || i == n - 1) a = m_AlphaKeys[time <= m_AlphaKeys[0].time ? 0 : n - 1].alpha;
                else if (mode == GradientMode.Fixed) a = m_AlphaKeys[i + 1].alpha;
                else a = Mathf.Lerp(m_AlphaKeys[i].alpha, m_AlphaKeys[i + 1].alpha, Mathf.InverseLerp(m_AlphaKeys[i].time, m_AlphaKeys[i + 1].time, time));
            }
            c.a = a;
            return c;
        }
    }
}
