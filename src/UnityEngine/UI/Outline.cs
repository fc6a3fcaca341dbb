/*
 * Adds mesh-based outline effects to Unity UI graphics. ModifiedShadow turns the mesh into a
 * pooled triangle vertex list, lets a subclass rewrite it, then rebuilds the mesh. Outline8 places
 * eight offset copies around the graphic, and CircleOutline places rings of copies around an
 * ellipse.
 */
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    /// <summary>
    /// Lists are cleared on release, so callers must drop their reference after Release.
    /// </summary>
    internal static class ListPool<T>
    {
        // Object pool to avoid allocations.
        private static readonly ObjectPool<List<T>> s_ListPool = new ObjectPool<List<T>>(null, l => l.Clear());

        public static List<T> Get()
        {
            return s_ListPool.Get();
        }

        public static void Release(List<T> toRelease)
        {
            s_ListPool.Release(toRelease);
        }
    }

    /// <summary>
    /// 修改了Shadow的网格来计算阴影顶点。
    /// </summary>
    public class ModifiedShadow : Shadow
    {
        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
                return;

            var verts = ListPool<UIVertex>.Get();
            //从VertexHelper读取当前顶点
            vh.GetUIVertexStream(verts);
            //修改顶点
            ModifyVertices(verts);
            // GetUIVertexStream yields three vertices per triangle, so the mesh is cleared and
            // refilled with AddUIVertexTriangleStream.
            vh.Clear();
            //将修改过的顶点流重新存储到VertexHelper中
            vh.AddUIVertexTriangleStream(verts);
            ListPool<UIVertex>.Release(verts);
        }
        /// <summary>
        /// 修改顶点
        /// <para> 用于覆盖顶点</para>
        /// </summary>
        /// <param name="verts"></param>
        public virtual void ModifyVertices(List<UIVertex> verts)
        {
        }
    }

    public class Outline8 : ModifiedShadow
    {
        public override void ModifyVertices(List<UIVertex> verts)
        {
            if (!IsActive())
                return;

            // The n original vertices plus eight shadow copies need 9n slots.
            int capacity = verts.Count * 9;
            if (verts.Capacity < capacity)
                verts.Capacity = capacity;

            int start = verts.Count;
            int count = 0;
            for (int i = -1; i <= 1; ++i)
            {
                for (int j = -1; j <= 1; ++j)
                {
                    if (i == 0 && j == 0)
                        continue;
                    // Shadow.ApplyShadow tints and offsets the range count..end, then appends an
                    // untinted copy of it. The original therefore always sits last and draws on
                    // top.
                    int end = count + start;
                    ApplyShadow(verts, effectColor, count, end, effectDistance.x * i, effectDistance.y * j);
                    count = end;
                }
            }
        }
    }

    public class CircleOutline : ModifiedShadow
    {
        [SerializeField]
        private int m_circleCount = 2;
        public int circleCount
        {
            get { return m_circleCount; }
            set
            {
                // Clamped setters mark the vertices dirty so the mesh is rebuilt.
                m_circleCount = Mathf.Max(value, 1);
                if (graphic != null)
                    graphic.SetVerticesDirty();
            }
        }

        [SerializeField]
        private int m_firstSample = 4;
        public int firstSample
        {
            get { return m_firstSample; }
            set
            {
                m_firstSample = Mathf.Max(value, 2);
                if (graphic != null)
                    graphic.SetVerticesDirty();
            }
        }

        [SerializeField]
        private int m_sampleIncrement = 2;
        public int sampleIncrement
        {
            get { return m_sampleIncrement; }
            set
            {
                m_sampleIncrement = Mathf.Max(value, 1);
                if (graphic != null)
                    graphic.SetVerticesDirty();
            }
        }

        public override void ModifyVertices(List<UIVertex> verts)
        {
            if (!IsActive())
                return;

            // Ring k has firstSample + (k-1)*sampleIncrement copies, so this sums an arithmetic
            // series. With defaults 4, 2 and 2 that gives (8+2)*2/2 = 10, or 4 + 6.
            int sampleCount = (m_firstSample * 2 + (m_sampleIncrement * (m_circleCount - 1))) * m_circleCount / 2;
            int vertexCount = verts.Count * (sampleCount + 1);
            if (verts.Capacity < vertexCount)
                verts.Capacity = vertexCount;

            int start = verts.Count;
            int count = 0;
            int sample = m_firstSample;
            // Ring k is offset by k/circleCount of effectDistance, so the last ring reaches the
            // full distance.
            float offsetX = effectDistance.x / circleCount;
            float offsetY = effectDistance.y / circleCount;

            // 从最外侧计算每一个环
            for (int ringCount = 1; ringCount <= m_circleCount; ringCount++)
            {
                float currentOffsetX = offsetX * ringCount;
                float currentOffsetY = offsetY * ringCount;
                float kPI2 = Mathf.PI * 2 / sample; //每片圆片顶点偏移的弧度
                // Odd rings start half a step round: ring 1 with 4 samples sits at 45°, 135°, 225°
                // and 315°, while ring 2 with 6 samples starts at 0°.
                float v = (ringCount % 2) * kPI2 * 0.5f;

                for (int i = 0; i < sample; i++)
                {
                    int end = count + start;
                    ApplyShadow(verts, effectColor, count, end, currentOffsetX * Mathf.Cos(v), currentOffsetY * Mathf.Sin(v));
                    count = end;
                    v += kPI2;
                }

                sample += m_sampleIncrement;
            }
        }
    }
}
