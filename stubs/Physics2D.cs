// Stand-in for Unity's 2D physics: bodies, joints and forces keep their values and nothing is simulated;
// colliders give shapes for the point query and for the contacts that StandIn.Host reports.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine {
    public static class LayerMask {
        public static int NameToLayer(string layerName) { return Array.IndexOf(Host.Layers, layerName); }
    }

    public class Rigidbody2D : Component {
        public bool simulated = true;
        public float angularVelocity;
        /// <summary>The forces added since the last physics step.</summary>
        public Vector2 totalForce;

        /// <summary>
        /// The transform's position, not a center of mass worked out from the attached colliders as
        /// in Unity, so an off-centre shape gives a different point here.
        /// </summary>
        public Vector2 worldCenterOfMass { get { return this.transform.position; } }
        public void AddForce(Vector2 force) { this.totalForce += force; }
    }

    public class Joint2D : Behaviour { }

    public class SpringJoint2D : Joint2D {
        public Rigidbody2D connectedBody;
        public float dampingRatio, frequency;
    }

    public abstract class Collider2D : Behaviour {
        public bool isTrigger;

        /// <summary>
        /// Looks only on this object; Unity also finds a Rigidbody2D on a parent.
        /// </summary>
        public Rigidbody2D attachedRigidbody { get { return this.GetComponent<Rigidbody2D>(); } }

        /// <summary>The collider's outline in world space.</summary>
        internal abstract Outline Shape();
    }

    /// <summary>World points (one for a circle), the radius around them, and whether they close a polygon.</summary>
    internal readonly struct Outline {
        private readonly Vector2[] points;
        private readonly float radius;
        private readonly bool closed;

        public Outline(Vector2[] points, float radius, bool closed) {
            this.points = points;
            this.radius = radius;
            this.closed = closed;
        }

        public bool Overlaps(Outline other) {
            if ((this.closed && Inside(this.points, other.points[0])) || (other.closed && Inside(other.points, this.points[0]))) {
                return true;
            }
            float reach = this.radius + other.radius;
            return Segments(this.points, this.closed).Any(a => Segments(other.points, other.closed).Any(b => Distance(a, b) <= reach));
        }

        private static IEnumerable<(Vector2, Vector2)> Segments(Vector2[] points, bool closed) {
            if (points.Length == 1) {
                yield return (points[0], points[0]);
            }
            for (int i = 0; i + 1 < points.Length; i++) {
                yield return (points[i], points[i + 1]);
            }
            if (closed) {
                yield return (points[points.Length - 1], points[0]);
            }
        }

        private static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }

        private static float Distance((Vector2, Vector2) a, (Vector2, Vector2) b) {
            (Vector2 a1, Vector2 a2) = a;
            (Vector2 b1, Vector2 b2) = b;
            if (Cross(a2 - a1, b1 - a1) * Cross(a2 - a1, b2 - a1) < 0 && Cross(b2 - b1, a1 - b1) * Cross(b2 - b1, a2 - b1) < 0) {
                return 0;
            }
            return Math.Min(Math.Min(Distance(a1, b), Distance(a2, b)), Math.Min(Distance(b1, a), Distance(b2, a)));
        }

        private static float Distance(Vector2 p, (Vector2, Vector2) segment) {
            (Vector2 a, Vector2 b) = segment;
            Vector2 ab = b - a;
            float lengthSquared = Vector2.Dot(ab, ab);
            float t = lengthSquared == 0 ? 0 : Math.Clamp(Vector2.Dot(p - a, ab) / lengthSquared, 0, 1);
            return (p - (a + ab * t)).magnitude;
        }

        private static bool Inside(Vector2[] polygon, Vector2 p) {
            bool inside = false;
            for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++) {
                Vector2 pi = polygon[i], pj = polygon[j];
                if ((pi.y > p.y) != (pj.y > p.y) && p.x < (pj.x - pi.x) * (p.y - pi.y) / (pj.y - pi.y) + pi.x) {
                    inside = !inside;
                }
            }
            return inside;
        }
    }

    public class CircleCollider2D : Collider2D {
        public float radius = 0.5f;

        internal override Outline Shape() {
            // The radius is used as set, ignoring the transform's scale, which Unity applies by
            // the larger of its x and y.
            return new Outline(new Vector2[] { this.transform.position }, this.radius, false);
        }
    }

    public class BoxCollider2D : Collider2D {
        public Vector2 size = new Vector2(1, 1);

        internal override Outline Shape() {
            float x = this.size.x / 2, y = this.size.y / 2;
            return new Outline(new[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) }
                .Select(corner => (Vector2)this.transform.TransformPoint(corner)).ToArray(), 0, true);
        }
    }

    public class EdgeCollider2D : Collider2D {
        /// <summary>Local points of the edge.</summary>
        public Vector2[] points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };

        internal override Outline Shape() {
            return new Outline(this.points.Select(point => (Vector2)this.transform.TransformPoint(point)).ToArray(), 0, false);
        }
    }

    public class Collision2D {
        public Collision2D(Collider2D collider) { this.collider = collider; }

        /// <summary>The other object's collider.</summary>
        public Collider2D collider { get; }
        public GameObject gameObject { get { return this.collider.gameObject; } }
    }

    public struct RaycastHit2D {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D {
        /// <summary>
        /// Only the zero direction that the game uses: the collider on the masked layers under the origin point.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) {
            if (direction.magnitude != 0) {
                throw new NotSupportedException("The stand-in answers only a zero-direction raycast.");
            }
            return new RaycastHit2D {
                collider = Host.Colliders().FirstOrDefault(c => (layerMask & 1 << c.gameObject.layer) != 0 && c.Shape().Overlaps(new Outline(new[] { origin }, 0, false)))
            };
        }
    }
}
