// Stands in for the 2D line package: a renderer that keeps its points; Apply hands them to the (absent) renderer.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Line2D
{
    [Serializable]
    public class Line2DPoint
    {
        public Vector3 pos;
        public float width = 1f;
        public Color color = Color.white;
    }

    public class Line2DRenderer : MonoBehaviour
    {
        public List<Line2DPoint> points = new List<Line2DPoint>();
        public bool useWorldSpace = true;
        public int appliedPointCount { get; private set; }
        public void Init() => appliedPointCount = 0;
        public void Apply() => appliedPointCount = points.Count;
    }
}
