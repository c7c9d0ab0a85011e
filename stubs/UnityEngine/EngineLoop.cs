// Stand-in for the Unity engine: the player loop that the host drives frame by frame, with coroutines, triggers and
// collisions.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		internal System.Action onDone;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object wait;
		internal float resumeAt;
		internal int yieldFrame;
		internal bool done;
	}

	public static class Time
	{
		internal static double clock;
		public static float time { get { return (float)clock; } }
		public static float deltaTime { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }
	}

	// Stand-in only: the host's entry that runs the engine's frames.
	public static class EngineLoop
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<AsyncOperation> loading = new List<AsyncOperation>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		// Runs one frame of the given length: Start, FixedUpdate, triggers and collisions, Update, coroutines, LateUpdate,
		// destroys.
		public static void RunFrame(float seconds)
		{
			Time.frameCount++;
			Time.deltaTime = seconds * Time.timeScale;
			Time.clock += (double)seconds * Time.timeScale;
			foreach (AsyncOperation op in loading.ToArray()) { loading.Remove(op); op.onDone(); op.isDone = true; }
			StartPending();
			// FixedUpdate runs once per frame here, with Time.deltaTime still the frame length,
			// while Unity runs it zero or more times per frame at Time.fixedDeltaTime and reports
			// that step inside it.
			if (Time.deltaTime > 0)
			{
				Broadcast("FixedUpdate");
				CheckTriggers();
			}
			StartPending();
			Broadcast("Update");
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (!co.done && co.yieldFrame < Time.frameCount && Ready(co)) Step(co);
			}
			Broadcast("LateUpdate");
			foreach (Object o in destroyQueue.ToArray()) Object.DestroyImmediate(o);
			destroyQueue.Clear();
		}

		// Clears the scene and the clock for a new run.
		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray()) Object.DestroyImmediate(g);
			objects.Clear();
			destroyQueue.Clear();
			loading.Clear();
			coroutines.Clear();
			touching.Clear();
			Time.clock = 0;
			Time.deltaTime = 0;
			Time.timeScale = 1;
			Resources.assets.Clear();
		}

		static IEnumerable<MonoBehaviour> Live()
		{
			return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().ToArray();
		}

		static void StartPending()
		{
			foreach (MonoBehaviour b in Live())
			{
				if (!b.started && b.awoken && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) { b.started = true; b.Call("Start"); }
			}
		}

		static void Broadcast(string message)
		{
			foreach (MonoBehaviour b in Live())
			{
				if (b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) b.Call(message);
			}
		}

		static bool Ready(Coroutine co)
		{
			if (co.wait is WaitForSeconds) return Time.time >= co.resumeAt;
			if (co.wait is AsyncOperation op) return op.isDone;
			return true;
		}

		internal static void Step(Coroutine co)
		{
			if (!co.routine.MoveNext())
			{
				co.done = true;
				coroutines.Remove(co);
				return;
			}
			co.wait = co.routine.Current;
			co.yieldFrame = Time.frameCount;
			if (co.wait is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
			if (!coroutines.Contains(co)) coroutines.Add(co);
		}

		internal static void StopCoroutines(Component owner)
		{
			foreach (Coroutine co in coroutines.Where(c => c.owner == (object)owner).ToArray()) { co.done = true; coroutines.Remove(co); }
		}

		// A collider overlapping a trigger, where one side has a Rigidbody, gets OnTriggerEnter once on both sides,
		// and OnTriggerExit when they part. Two solid colliders of different rigidbodies that begin to touch get
		// OnCollisionEnter on both sides.
		static void CheckTriggers()
		{
			// Overlap is judged from world bounding boxes rather than collider shapes, and no Stay
			// messages or OnCollisionExit are sent from here, unlike Unity's physics.
			Collider[] all = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Collider>().Where(c => c.enabled).ToArray();
			touching.RemoveWhere(p => !all.Contains(p.Item1) || !all.Contains(p.Item2));
			for (int i = 0; i < all.Length; i++)
			{
				for (int j = i + 1; j < all.Length; j++)
				{
					Collider a = all[i], b = all[j];
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					bool trigger = a.isTrigger || b.isTrigger;
					// Solid pairs need a Rigidbody on both colliders here, while Unity also
					// reports a rigidbody hitting a collider that has none.
					if (ra == rb || (!trigger && (ra == null || rb == null))) continue;
					bool overlap = a.bounds.Intersects(b.bounds);
					if (overlap && touching.Add((a, b)))
					{
						if (trigger) { Send(a, b, "OnTriggerEnter"); Send(b, a, "OnTriggerEnter"); }
						else { Collide(a, b); Collide(b, a); }
					}
					else if (!overlap && touching.Remove((a, b)) && trigger) { Send(a, b, "OnTriggerExit"); Send(b, a, "OnTriggerExit"); }
				}
			}
		}

		// The contact point is the centre of the two boxes' overlap.
		static void Collide(Collider self, Collider other)
		{
			Bounds a = self.bounds, b = other.bounds;
			Vector3 lo = new Vector3(System.Math.Max(a.min.x, b.min.x), System.Math.Max(a.min.y, b.min.y), System.Math.Max(a.min.z, b.min.z));
			Vector3 hi = new Vector3(System.Math.Min(a.max.x, b.max.x), System.Math.Min(a.max.y, b.max.y), System.Math.Min(a.max.z, b.max.z));
			// Unity places contacts on the touching surfaces, not at the centre of the bounds
			// overlap.
			Send(self, new Collision
			{
				relativeVelocity = self.attachedRigidbody.velocity - other.attachedRigidbody.velocity,
				contacts = new[] { new ContactPoint { point = (lo + hi) * 0.5f } },
				gameObject = other.attachedRigidbody.gameObject
			}, "OnCollisionEnter");
		}

		static void Send(Collider self, object other, string message)
		{
			if (!self.gameObject.activeInHierarchy) return;
			self.gameObject.SendMessage(message, other);
			Rigidbody body = self.attachedRigidbody;
			if (body != null && body.gameObject != self.gameObject) body.gameObject.SendMessage(message, other);
		}
	}
}
