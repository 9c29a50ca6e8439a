// Stand-in for the Unity engine: Rect.
using System;

namespace UnityEngine
{
    /// <summary>A rectangle by position and size, as Unity's Rect.</summary>
    [Serializable]
    public struct Rect
    {
        float m_XMin;
        float m_YMin;
        float m_Width;
        float m_Height;

        public Rect(float left, float top, float width, float height)
        {
            m_XMin = left;
            m_YMin = top;
            m_Width = width;
            m_Height = height;
        }

        /// <summary>The left edge; setting it moves the rectangle, keeping its width.</summary>
        public float x
        {
            get { return m_XMin; }
            set { m_XMin = value; }
        }

        public float y { get { return m_YMin; } }

        public float xMin { get { return m_XMin; } }

        public float yMin { get { return m_YMin; } }

        public float xMax { get { return m_Width + m_XMin; } }

        public float yMax { get { return m_Height + m_YMin; } }
    }
}
