// Plain stand-ins for Unity's animation system, camera and physics: they keep what their callers
// set and answer from it; nothing is animated, rendered or simulated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationClip : Object { }

    public class RuntimeAnimatorController : Object { }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        public RuntimeAnimatorController runtimeAnimatorController;

        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }

        public AnimationClip this[string name]
        {
            get => clips.TryGetValue(name, out var clip) ? clip : null;
            set => clips[name] = value;
        }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        /// <summary>The state last played.</summary>
        public string state;

        public void Play(string stateName, int layer, float normalizedTime) => state = stateName;
    }

    public class Camera : Behaviour
    {
        /// <summary>The first active camera of the scene.</summary>
        public static Camera main => PlayerLoop.Active<Camera>().FirstOrDefault(c => c.enabled);
    }

    /// <summary>A box of the given size around the object's position plus center.</summary>
    public class Collider : Component
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public bool enabled = true;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public static class Physics
    {
        /// <summary>The active colliders whose box the segment from origin along direction, up to
        /// maxDistance, crosses.</summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in PlayerLoop.Active<Collider>())
            {
                if (!c.enabled) continue;
                var min = c.transform.position + c.center - c.size * 0.5f;
                var max = c.transform.position + c.center + c.size * 0.5f;
                float near = 0, far = maxDistance;
                if (Slab(origin.x, direction.x, min.x, max.x, ref near, ref far)
                    && Slab(origin.y, direction.y, min.y, max.y, ref near, ref far)
                    && Slab(origin.z, direction.z, min.z, max.z, ref near, ref far))
                    hits.Add(new RaycastHit { collider = c, distance = near });
            }
            return hits.ToArray();
        }

        static bool Slab(float o, float d, float min, float max, ref float near, ref float far)
        {
            if (Math.Abs(d) < 1e-7f) return o >= min && o <= max;
            float t1 = (min - o) / d, t2 = (max - o) / d;
            near = Math.Max(near, Math.Min(t1, t2));
            far = Math.Min(far, Math.Max(t1, t2));
            return near <= far;
        }
    }
}
