// Stand-in for Unity's SpriteRenderer, TrailRenderer, ParticleSystem, Animator and AnimationClip: the state the game sets, nothing drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Vector2 size = Vector2.one;
    }

    public class TrailRenderer : Component
    {
        public float startWidth = 1f;
    }

    public class ParticleSystem : Component
    {
        int emitted;

        /// <summary>
        /// Only adds to a private counter, so no particles are spawned or simulated, unlike Unity's
        /// Emit.
        /// </summary>
        public void Emit(int count)
        {
            emitted += count;
        }
    }

    public class AnimationClip : Object
    {
        public float length;
    }

    public class Animator : Behaviour
    {
        HashSet<string> triggers = new HashSet<string>();

        public void SetTrigger(string name)
        {
            triggers.Add(name);
        }
    }
}
